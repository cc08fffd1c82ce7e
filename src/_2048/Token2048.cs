/*
 * Holds one 2048 tile's value and shows it as text and as a sprite chosen by that value.
 */
using _3000Packman;
using Gamelogic.Grids;
using TMPro;
using UnityEngine;

namespace _2048
{
    public class Token2048 : MonoBehaviour
    {
        public TextMeshPro textMesh;
        public tk2dSprite sprite;

        [System.NonSerialized]
        public RectPoint point;

        int value = 1;

        public int Value
        {
            get { return value; }
            set
            {
                this.value = value;
            }
        }

        private void Start()
        {
            UpdateView();
        }

        /// <summary>
        /// Reports the new value to Grid2048 before refreshing the view.
        /// </summary>
        public void IncValue()
        {
            Value = Value + 1;
            Grid2048.OnIncValueEvent(Value);
            UpdateView();
        }

        private void UpdateView()
        {
            textMesh.text = Value.ToString();
            // Sprite names are clamped to "1".."8", so a value of 11 shows sprite "8".
            sprite.SetSprite(Mathf.Clamp(Value, 1, 8).ToString());
        }
    }
}
