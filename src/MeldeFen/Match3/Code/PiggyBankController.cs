/*
 * Tracks a piggy bank counter whose progress bar fills in steps of a fixed cost of 10. Show and
 * Increment pass the animation work to the core's UI controller. FinalizePiggy takes out every
 * full batch of ten, leaves the remainder, and reports how many whole batches there were. Clear
 * resets the counter and deactivates the object.
 */
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code
{
    public class PiggyBankController : MonoBehaviour
    {
        public Transform HintIcon;
        public AudioClip Drop;

        public tk2dUIProgressBar ProgressBar;

        private int _value;
        public int Value
        {
            get { return this._value; }
            set
            {
                this._value = value;
                if (ProgressBar != null)
                {
                    // Shows progress as a fraction of cost, for example a Value of 7 gives 0.7,
                    // and values above 10 go past 1.
                    ProgressBar.Value = this._value/(float) cost;
                }
            }
        }

        private const int cost = 10;

        public void Clear()
        {
            Value = 0;
            Hide();
        }

        private bool IsVisible
        {
            get { return gameObject.activeSelf; }
        }

        public Vector3 _initPos;
        public Vector3 _initScale;
        public void Show()
        {
            // Does nothing while already active, so the saved scale and position keep their first
            // values until the bank is hidden again.
            if (IsVisible) return;
            _initScale = HintIcon.localScale;
            _initPos = transform.position;
            M3Core.Instance.UIController.PiggyBankShow(this);
        }

        private void Hide()
        {
            gameObject.SetActive(false);
        }

        public void FinalizePiggy()
        {
            // For example a Value of 23 gives a count of 2 and leaves 3, and the progress bar is
            // reset to 0.3 through the setter.
            int count = Value/cost;
            Value = Value % cost;
            M3Core.Instance.UIController.FinalizePiggy(this, count);
        }

        public void Increment(Vector3 startPos, int amount, System.Action finalCallback = null)
        {
            M3Core.Instance.UIController.PiggyIncrement(this, startPos, amount, finalCallback);
        }
    }
}
