/*
 * Landscape test screen: Start switches to landscape-left, and the back button restores portrait
 * before loading the Dev scene.
 */
using Fx;
using UnityEngine;

namespace Tree.Dev
{
    public class LandscapeView : MonoBehaviour
    {
        public tk2dUIItem backButton;

        void Start()
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        
        /// <summary>
        /// Subscribed on enable and removed on disable so handlers never stack.
        /// </summary>
        void OnEnable()
        {
            backButton.OnClick += Back;
        }

        void OnDisable()
        {
            backButton.OnClick -= Back;
        }

        static void Back()
        {
            Screen.orientation = ScreenOrientation.Portrait;
            Fader.Instance.LoadScene("Dev");
        }
    }
}
