/*
 * Swings the pickaxe's Center child back 50 degrees, then forward 70 degrees with an accelerating
 * ease, plays the metal sound at impact, then fades the child sprite out, about 0.9 s in all.
 */
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.View.Pickaxe
{
    public class PickaxeController : MonoBehaviour
    {
        public void Hit() {
            Sequence seq = DOTween.Sequence();
            seq.Append(transform.Find("Center").DOBlendableLocalRotateBy(new Vector3(0, 0, 50), 0.3f));
            seq.Append(transform.Find("Center").DOBlendableLocalRotateBy(new Vector3(0, 0, -70), 0.3f).SetEase(Ease.InExpo));
            seq.AppendCallback(() => {
                AudioManager.Instance.PlayOneShot(M3BoardViewHandler.Instance.MetalAudioClip);
            });
            seq.Append(transform.GetComponentInChildren<tk2dBaseSprite>().DOFade(0f, 0.3f));
        }
    }
}
