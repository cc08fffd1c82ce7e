using System.Collections.Generic;
using UnityEngine;

namespace View.Challenge
{
    /// <summary>
    /// The title view's row of challenge buttons, centred on this object and Spacing apart.
    /// </summary>
    public class ChallengeButtons : MonoBehaviour
    {
        public float Spacing = 220f;

        private readonly List<ChallengeButton> _buttons = new List<ChallengeButton>();

        /// <summary>
        /// Takes the new button into the row and returns it.
        /// </summary>
        public ChallengeButton AddInstance(ChallengeButton button)
        {
            _buttons.RemoveAll(b => b == null);
            button.transform.SetParent(transform, false);
            button.gameObject.SetActive(true);
            _buttons.Add(button);

            for (int i = 0; i < _buttons.Count; i++)
            {
                var x = (i - (_buttons.Count - 1) / 2f) * Spacing;
                _buttons[i].transform.localPosition = new Vector3(x, 0f, 0f);
            }
            return button;
        }
    }
}
