/*
 * Steps through intro pages one at a time, then fades the last page and starts the game tutorial.
 * Next closes the view instead of advancing once the last page is reached.
 */
using DG.Tweening;
using Gamelogic.Extensions;
using TMPro;
using UnityEngine;

namespace Tree
{
    public class IntroView : MonoBehaviour
    {
        public GameObject[] Pages;
        /// <summary>
        /// Never reset, so reopening shows the page where the intro stopped.
        /// </summary>
        private int _current;

        public GameObject CurrentPage => Pages[_current];

        public void Open()
        {
            CurrentPage.SetActive(true);
            gameObject.SetActive(true);
        }

        public void Next()
        {
            if (_current + 1 >= Pages.Length)
            {
                Close();
                return;
            }

            CurrentPage.SetActive(false);
            _current++;
            CurrentPage.SetActive(true);
        }

        private void Close()
        {
            // Every text and sprite on the page is joined into one sequence, so all fade together
            // over 1 s.
            var seq = DG.Tweening.DOTween.Sequence();
            foreach (TextMeshPro childTMP in CurrentPage.GetComponentsInChildren<TextMeshPro>())
            {
                seq.Join(childTMP.DOFade(0f, 1f));
            }

            foreach (tk2dBaseSprite childTMP in CurrentPage.GetComponentsInChildren<tk2dBaseSprite>())
            {
                seq.Join(childTMP.DOFade(0f, 1f));
            }
            // Hiding and the tutorial wait until the fade ends.
            seq.OnKill(() =>
            {
                gameObject.SetActive(false);
                TreeView.Instance.Blackie.ShowStartTheGameTutorial();
            });
        }
    }
}
