/*
 * Turns a press-and-release on one tk2d UI item into a swipe event. Down stores the start pointer
 * position and Release measures the drag. A drag fires onSwipeX or onSwipeY with the full
 * difference vector, or nothing if it is too short.
 */
using UnityEngine;

namespace _2048
{
    public class SwipeHandler : MonoBehaviour
    {
        public tk2dUIItem uiItem;
        public VectorEvent onSwipeX;
        public VectorEvent onSwipeY;

        Vector3 _startDragPosition;
        Vector3 _endDragPosition;

        /// <summary>
        /// Subscriptions are paired with OnDisable so a disabled handler stops reacting to the
        /// item.
        /// </summary>
        private void OnEnable()
        {
            uiItem.OnDown += Down;
            uiItem.OnRelease += Release;
        }

        private void OnDisable()
        {
            uiItem.OnDown -= Down;
            uiItem.OnRelease -= Release;
        }

        private void Down()
        {
            _startDragPosition = Input.mousePosition;
        }

        private void Release()
        {
            _endDragPosition = Input.mousePosition;

            var diff = _endDragPosition - _startDragPosition;

            // A swipe needs more than 50 pixels on its dominant axis: diff (80, 30) fires
            // onSwipeX, (30, 40) fires nothing, and equal |x| and |y| fire neither event.
            if (Mathf.Abs(diff.x) > 50 && Mathf.Abs(diff.x) > Mathf.Abs(diff.y))
            {
                onSwipeX?.Invoke(diff);
            }
            else if (Mathf.Abs(diff.y) > 50 && Mathf.Abs(diff.y) > Mathf.Abs(diff.x))
            {
                onSwipeY?.Invoke(diff);
            }
        }
    }
}
