using DG.Tweening;
using UnityEngine;

namespace MeldeFen.Match3.Code.Tutorial
{
    /// <summary>
    /// The tutorial's finger: it slides from one cell to the next to show a swap, over and over
    /// until it is removed.
    /// </summary>
    public class FingerController : MonoBehaviour
    {
        private Sequence _sequence;

        public void ShowSwap(Vector3 from, Vector3 to)
        {
            var tr = transform;
            tr.localPosition = from;
            _sequence = DOTween.Sequence();
            _sequence.Append(tr.DOLocalMove(to, 1f).SetEase(Ease.OutQuad).SetDelay(0.3f));
            _sequence.AppendInterval(0.5f);
            _sequence.AppendCallback(() => tr.localPosition = from);
            _sequence.SetLoops(-1);
        }

        private void OnDestroy()
        {
            _sequence.Kill();
        }
    }
}
