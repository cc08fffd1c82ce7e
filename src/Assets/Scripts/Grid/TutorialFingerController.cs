/*
 * Endless tutorial hint animation. After a 0.5 s delay, the child "Sprite" moves 512 units right
 * over 1.5 s, then fades to 0 over 0.5 s and snaps back to x = 0. It then waits 0.5 s and fades
 * back to 1.
 */
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;

namespace Assets.Scripts.Grid
{
    public class TutorialFingerController : MonoBehaviour
    {
        private void Start()
        {
            var seq = DOTween.Sequence();

            var tr = transform.Find("Sprite");
            var defaultXPos = 0;
            var endXPos = 512;
            tr.SetLocalX(defaultXPos);
            var move = tr.DOLocalMoveX(endXPos, 1.5f).SetEase(Ease.Linear).SetDelay(0.5f);

            seq.Append(move);
            seq.Append(tr.DOFadeTransform(0f, 0.5f, 0).OnComplete(delegate { tr.SetLocalX(defaultXPos); }));
            seq.Append(tr.DOFadeTransform(1f, 0.5f, 0).SetDelay(0.5f));
            // A loop count of -1 repeats the whole sequence forever.
            seq.SetLoops(-1);
        }
    }
}
