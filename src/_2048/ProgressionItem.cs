/*
 * A step in the 2048 progression that listens for value increases from Grid2048 while enabled.
 * When a raised value reaches this item's Value, it hides the fg cover and shows the fairy dust;
 * this happens only once, because SetActive returns early after fg is hidden.
 */
using Items.Common;
using TMPro;
using UnityEngine;

namespace _2048 {
    public class ProgressionItem : ItemController {
        public GameObject fg;

        public tk2dSprite sprite;
        public TextMeshPro amountText;
        public Transform rewardSprite;

        /// <summary>
        /// Shared by all items; it holds the largest value raised so far, starting at 2.
        /// </summary>
        public static int HighestValue = 2;
        public ParticleSystem fairyDust;

        private int _value;

        public int Value {
            get => _value;
            set {
                _value = value;
                // The sprite name is clamped to the range 1–8, so Value 12 shows sprite "8" and 0
                // shows "1".
                sprite.SetSprite(Mathf.Clamp(Value, 1, 8).ToString());
            }
        }


        public void SetActive() {
            if (!fg.activeSelf) return;
            fg.SetActive(false);
            fairyDust.gameObject.SetActive(true);
        }

        private void OnEnable() {
            Grid2048.IncValueEvent += OnIncValue;
        }

        private void OnDisable() {
            Grid2048.IncValueEvent -= OnIncValue;
        }

        private void OnIncValue(int newValue) {
            if (newValue >= Value) {
                SetActive();
            }
            if (newValue > HighestValue) {
                HighestValue = newValue;
            }
        }
    }
}
