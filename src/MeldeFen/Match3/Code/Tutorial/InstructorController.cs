using DG.Tweening;
using UnityEngine;

namespace MeldeFen.Match3.Code.Tutorial
{
    /// <summary>
    /// The instructor's block shown over the board during the tutorial; it grows in when it
    /// appears.
    /// </summary>
    public class InstructorController : MonoBehaviour
    {
        private Tweener _appear;

        private void OnEnable()
        {
            transform.localScale = Vector3.zero;
            _appear = transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutQuad);
        }

        private void OnDestroy()
        {
            _appear.Kill();
        }
    }
}
