/*
 * Reusable tween recipes over a Transform: each bundle builds one DOTween tween from its public
 * fields, and its OnKill step puts the transform back afterwards. IsBackward plays an effect in
 * reverse by jumping the transform to the effect's end state and tweening back to the start.
 * Callers set Transform, Duration and the subclass field, call Tween(), and call OnKill() once the
 * tween is killed. Tween() has to run first, because the Y offset and kept fade alphas that OnKill
 * uses are captured there.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Fx;
using Gamelogic.Extensions;

namespace Assets.Scripts.View
{
    public abstract class AnimationBundle
    {
        public Transform Transform;
        public float Duration;
        public bool IsBackward;

        public abstract Tween Tween();
        public abstract void OnKill();
    }

    public class YOffsetAnimationBundle : AnimationBundle
    {
        public float Y;

        /// <summary>
        /// Local y read when Tween() starts; OnKill returns the transform here in either direction.
        /// </summary>
        private float _initY;

        public override Tween Tween()
        {
            _initY = Transform.localPosition.y;
            // With y = 2 and Y = 0.5, forward tweens 2 → 2.5, while backward jumps to 2.5 and
            // tweens back to 2.
            var to = IsBackward ? _initY : Transform.localPosition.y + Y;
            if (IsBackward)
            {
                Transform.SetLocalY(Transform.localPosition.y + Y);
            }
            return Transform.DOLocalMoveY(to, Duration);
        }

        public override void OnKill()
        {
            Transform.SetLocalY(_initY);
        }
    }

    public class FadeInAnimationBundle : AnimationBundle
    {
        public bool KeepSpriteValues;

        /// <summary>
        /// Alpha of each child sprite, captured in Tween() only when KeepSpriteValues is set; later
        /// lookups expect the same sprites still under the transform.
        /// </summary>
        private Dictionary<tk2dBaseSprite, float> _values;

        public override Tween Tween()
		{
            if (KeepSpriteValues)
            {
                _values = new Dictionary<tk2dBaseSprite, float>();
                var sprites = Transform.GetComponentsInChildren<tk2dBaseSprite>();
                foreach (var s in sprites)
                {
                    _values.Add(s, s.color.a);
                }
            }
            // Forward fades everything toward alpha 0; backward zeroes the alphas first and then
            // fades them up.
            if (IsBackward)
			{
                MakeHidden();
                return DOVisible();
			}
			else
			{
                return DOHide();
			}
		}

        private Tween DOHide()
        {
            return Transform.DOFadeTransform(0, Duration);
        }

        public override void OnKill()
        {
            // A backward run already ends visible, so only the forward fade-out is undone here.
            if (IsBackward)
            {
                return;
            }
            MakeVisible();
        }

        private void MakeVisible()
        {
            var sprites = Transform.GetComponentsInChildren<tk2dBaseSprite>();
            foreach (var s in sprites)
            {
                // Uses the captured alpha, e.g. 0.6, instead of full opacity.
                var val = KeepSpriteValues ? _values[s] : 1;
                s.SetAlpha(val);
            }
            var textMeshes = Transform.GetComponentsInChildren<tk2dTextMesh>();
            foreach (var t in textMeshes)
            {
                t.SetAlpha(1);
            }
            var txtm = Transform.GetComponentsInChildren<TMPro.TextMeshPro>();
            foreach(var t in txtm)
            {
                t.SetAlpha(1);
            }
        }

        /// <summary>
        /// Clears sprites and tk2d text meshes only; TextMeshPro children keep their alpha.
        /// </summary>
        private void MakeHidden()
        {
            var sprites = Transform.GetComponentsInChildren<tk2dBaseSprite>();
            foreach (var s in sprites)
            {
                s.SetAlpha(0);
            }
            var textMeshes = Transform.GetComponentsInChildren<tk2dTextMesh>();
            foreach (var t in textMeshes)
            {
                t.SetAlpha(0);
            }
        }

        private Sequence DOVisible()
        {
            var sequence = DOTween.Sequence();
            var sprites = Transform.GetComponentsInChildren<tk2dBaseSprite>();
            foreach (var s in sprites)
            {
                var val = KeepSpriteValues ? _values[s] : 1;
                // Join starts every fade at the same time, so all children reach their targets
                // together after Duration.
                sequence.Join(s.Fade(val, Duration));
            }
            var textMeshes = Transform.GetComponentsInChildren<tk2dTextMesh>();
            foreach (var t in textMeshes)
            {
                sequence.Join(t.Fade(1, Duration));
            }
            return sequence;
        }
    }

    public class ScaleAnimationBundle : AnimationBundle
    {
        public float Scale;

        public override Tween Tween()
		{
            var to = new Vector3(Scale, Scale, 1);
            if (IsBackward)
            {
                // Backward starts at Scale and tweens to 1, e.g. Scale 0.8 runs 0.8 → 1; z stays 1
                // throughout.
                Transform.localScale = to;
                to = Vector3.one;
            }
            return Transform.DOScale(to, Duration);
        }

        public override void OnKill()
        {
            // Backward already ends at scale 1; forward is reset from Scale back to 1.
            if (IsBackward)
            {
                return;
            }
            Transform.SetScaleXYZ(1, 1, 1);
        }
    }
}
