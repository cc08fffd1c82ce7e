/*
 * Dresses an umbrella at start with one of two matching front and back sprite pairs, chosen at
 * random, so both sides always show the same design.
 */
using UnityEngine;

namespace BLK_2Weather
{
    public class UmbrellaController : MonoBehaviour
    {
        public tk2dBaseSprite front;
        public tk2dBaseSprite back;

        // Use this for initialization
        void Start()
        {
            var rnd = Random.Range(0f, 1f);
            if (rnd > 0.5)
            {
                front.SetSprite("Umbrella1");
                back.SetSprite("Umbrella1_Backside");
            }
            else
            {
                front.SetSprite("Umbrella2");
                back.SetSprite("Umbrella2_Backside");
            }
        }
    }
}
