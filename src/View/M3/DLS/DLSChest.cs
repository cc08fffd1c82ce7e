/*
 * Holds the tk2d sprite and shadow of a chest, assigned in the inspector.
 */
using UnityEngine;

namespace View.M3.DLS
{
    public class DLSChest : MonoBehaviour
    {
        public tk2dBaseSprite Sprite;
        public tk2dBaseSprite Shadow;
    }
}
