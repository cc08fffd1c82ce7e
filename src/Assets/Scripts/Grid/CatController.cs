using System;
using Assets.MeldeFen.Common.Utils;
using DG.Tweening;
using MeldeFen.TK2DEasyBinding.MonoView;
using UnityEngine;

namespace Assets.Scripts.Grid
{
    /// <summary>
    /// A cat's body: eyes, squeeze, jump and their sounds. On the hop-over board the cat is a piece
    /// that others hop over; the blackies in the tree use the same body.
    /// </summary>
    public class CatController : MapEntity
    {
        public tk2dSprite Pupils;
        public ParticleSystem puff;
        public AudioClip JumpStartClip;
        public AudioClip JumpEndClip;

        [NonSerialized] public Sequence eyesMotionSequence;
        [NonSerialized] public Sequence JumpSequence;

        /// <summary>
        /// How far above the higher of its two ends a jump goes.
        /// </summary>
        private const float JumpHeight = 100f;

        /// <summary>
        /// The pupils' rest position: centred, just in front of the eyes.
        /// </summary>
        private static readonly Vector3 PupilsCenter = Vector3.back * 0.05f;

        private Vector3 _scale = Vector3.one;

        private void Awake()
        {
            _scale = transform.localScale;
        }

        public override bool IsObstacle
        {
            get { return true; }
        }

        /// <summary>
        /// A hopped-over cat leaves the board in a puff.
        /// </summary>
        public override void OnHoppedOver(Action callback)
        {
            SimpleSingleton<EntitiesController>.Instance.Remove(this);
            InputController.Instance.fxController.Puff(this, callback);
        }

        public override void KillTweens()
        {
            if (JumpSequence != null)
            {
                JumpSequence.Kill();
            }
            if (eyesMotionSequence != null)
            {
                eyesMotionSequence.Kill();
            }
            transform.DOKill();
        }

        /// <summary>
        /// The eyes glance at a random side and come back.
        /// </summary>
        public void EyesMotion()
        {
            ResetPupils(PupilsCenter);
            var angle = UnityEngine.Random.Range(0f, 360f) * Mathf.PI / 180;
            var look = new Vector3(Mathf.Sin(angle) * 14, Mathf.Cos(angle) * 14, PupilsCenter.z);
            var seq = DOTween.Sequence();
            seq.Append(Pupils.transform.DOLocalMove(look, 0.4f));
            seq.AppendInterval(1.5f);
            seq.Append(Pupils.transform.DOLocalMove(PupilsCenter, 0.4f));
            // A sequence started meanwhile is not cleared by this one's end.
            seq.OnKill(() =>
            {
                if (eyesMotionSequence == seq)
                {
                    eyesMotionSequence = null;
                }
            });
            eyesMotionSequence = seq;
        }

        /// <summary>
        /// Back to the rest pose: unsqueezed, looking straight.
        /// </summary>
        public void Idle()
        {
            transform.DOKill();
            transform.localScale = _scale;
            ResetPupils(PupilsCenter);
        }

        public void JumpStartSound()
        {
            AbstractLazySingleton<AudioManager>.Instance.PlayOneShot(JumpStartClip);
        }

        public void JumpEndSound()
        {
            AbstractLazySingleton<AudioManager>.Instance.PlayOneShot(JumpEndClip);
        }

        public void ResetPupils(Vector3 localPosition)
        {
            if (eyesMotionSequence != null)
            {
                eyesMotionSequence.Kill();
            }
            Pupils.transform.localPosition = localPosition;
        }

        /// <summary>
        /// Pressed down: wider and lower.
        /// </summary>
        public void Squeeze()
        {
            transform.DOKill();
            transform.DOScale(new Vector3(_scale.x * 1.15f, _scale.y * 0.8f, _scale.z), 0.15f);
        }

        public void UnSqueeze()
        {
            transform.DOKill();
            transform.DOScale(_scale, 0.3f).SetEase(Ease.OutElastic);
        }

        /// <summary>
        /// Jumps to the world position in an arc (straight across, up and down), then calls back.
        /// </summary>
        public void TweenVersion(Vector3 position, Action callback, float duration)
        {
            if (JumpSequence != null)
            {
                JumpSequence.Kill();
            }
            var top = Mathf.Max(transform.position.y, position.y) + JumpHeight;
            var seq = DOTween.Sequence();
            seq.Append(transform.DOMoveX(position.x, duration).SetEase(Ease.Linear));
            seq.Join(transform.DOMoveY(top, duration / 2).SetEase(Ease.OutQuad));
            seq.Insert(duration / 2, transform.DOMoveY(position.y, duration / 2).SetEase(Ease.InQuad));
            seq.OnComplete(callback);
            seq.OnKill(() =>
            {
                if (JumpSequence == seq)
                {
                    JumpSequence = null;
                }
            });
            JumpSequence = seq;
        }
    }
}
