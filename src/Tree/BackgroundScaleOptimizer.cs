/*
 * Scales the sprite up by 0.5625 divided by width/height when the screen is narrower than that
 * ratio.
 */
using UnityEngine;

namespace Tree
{
    public class BackgroundScaleOptimizer : MonoBehaviour
    {
        private void Start()
        {
            var s = 0.5625f / ((float)Screen.width / Screen.height);

            if (s > 1f)
            {
                GetComponent<tk2dBaseSprite>().scale *= s;
            }
        }
    }
}
