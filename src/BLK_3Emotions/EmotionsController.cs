/*
 * Plays heart animations on this object. Drop bounces a heart down with a puff and then triggers
 * Love, which sends two mirrored hearts floating up and fading out. Every heart is a child
 * instance, destroyed when its sequence is killed.
 */
using Assets.MeldeFen.Match3;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;
using Random = UnityEngine.Random;

namespace BLK_3Emotions
{
    public class EmotionsController : MonoBehaviour
    {
        public GameObject heart;
        public ParticleSystem puff;
        public void Love()
        {
            EmitEmotion(10, -25, 100);
            EmitEmotion(-10, 25, 160);
        }

        public void Drop()
        {
            var heartTr = Instantiate(heart, transform).transform;
            var puffInst = Instantiate(puff);
            var sprite = heartTr.GetComponentInChildren<tk2dBaseSprite>();
            sprite.SetAlpha(1);
            heartTr.SetLocalZ(-10);
            heartTr.SetLocalY(350);
            // The puff sits at the heart's position, offset one unit toward negative z.
            puffInst.transform.position = heartTr.position + Vector3.back;
            puffInst.Play();
            var seq = DOTween.Sequence();
            seq.Append(heartTr.DOLocalMoveY(-75, 1.2f).SetEase(Ease.OutBounce));
            seq.AppendInterval(3);
            seq.OnKill(delegate
            {
                Destroy(heartTr.gameObject);
                // SendMessage calls Love on every component of this GameObject, this one included,
                // after the dropped heart is destroyed.
                SendMessage("Love");
            });
        }

        private void EmitEmotion(float angle, float startX, float speed)
        {
            var heartTr = Instantiate(heart, transform).transform;
            var sprite = heartTr.GetComponentInChildren<tk2dBaseSprite>();
            sprite.SetAlpha(0);
            heartTr.SetLocalZ(-10);
            heartTr.SetLocalX(startX);
            heartTr.SetLocalY(150);
            heartTr.SetScaleXY(0.3f, 0.3f);
            heartTr.SetRotationZ(angle);
            var seq = DOTween.Sequence();
            // Rise height grows with speed: speed 100 rises from 150 to 350 over two seconds, then
            // to 360 while fading out; speed 160 reaches 470, then 486.
            var endPos = 150 + 2 * speed;
            seq.Append(heartTr.DOLocalMoveY(endPos, 2));
            seq.Join(sprite.DOFade(1, 1));
            seq.Join(heartTr.DOScale(1,1));
            seq.Append(sprite.DOFade(0, 1));
            seq.Join(heartTr.DOLocalMoveY(endPos + 0.1f*speed, 1));
            seq.Join(heartTr.DOScale(0.3f, 1));

            seq.OnKill(delegate
            {
                Destroy(heartTr.gameObject);
            });
        }
    }
}
