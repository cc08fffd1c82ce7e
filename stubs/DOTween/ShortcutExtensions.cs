// Stand-in for DOTween's shortcut extensions (DG.Tweening) on Transform, SpriteRenderer and Component; each tween's target is its receiver.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener Vec(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool snap)
            => TweenManager.Make(t, () => get(), v => set(snap ? Snap(v) : v), end, duration, TweenManager.Lerp);

        // Tweens one axis of the (local) position, leaving the other axes as they are at each update.
        static Tweener Axis(Transform t, bool isLocal, int axis, float end, float duration, bool snap)
        {
            Func<Vector3> get = isLocal ? () => t.localPosition : () => t.position;
            Action<Vector3> set = isLocal ? v => t.localPosition = v : v => t.position = v;
            return TweenManager.Make(t, () => Get(get(), axis), x => set(With(get(), axis, snap ? MathF.Round(x) : x)), end, duration, TweenManager.Lerp);
        }

        // Adds the eased part of byValue since the last update, so several such tweens add up.
        static Tweener By(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 byValue, float duration, bool snap)
        {
            Vector3 done = Vector3.zero;
            return new Tweener(t, duration, () => done = Vector3.zero, e =>
            {
                var now = byValue * e;
                var v = get() + (now - done);
                done = now;
                set(snap ? Snap(v) : v);
            });
        }

        static Tweener Rotate(Transform t, bool isLocal, Vector3 end, float duration, RotateMode mode)
        {
            Vector3 start = Vector3.zero, delta = Vector3.zero;
            return new Tweener(t, duration, () =>
            {
                start = isLocal ? t.localEulerAngles : t.eulerAngles;
                delta = end - start;
                if (mode == RotateMode.Fast) delta = new Vector3(Shortest(delta.x), Shortest(delta.y), Shortest(delta.z));
            }, e =>
            {
                var v = start + delta * e;
                if (isLocal) t.localEulerAngles = v; else t.eulerAngles = v;
            });
        }

        static float Shortest(float d) { d %= 360; return d > 180 ? d - 360 : d < -180 ? d + 360 : d; }
        static Vector3 Snap(Vector3 v) => new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z));
        static float Get(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        static Vector3 With(Vector3 v, int axis, float x) { if (axis == 0) v.x = x; else if (axis == 1) v.y = x; else v.z = x; return v; }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Vec(target, () => target.position, v => target.position = v, endValue, duration, snapping);
        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) => Axis(target, false, 0, endValue, duration, snapping);
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) => Axis(target, false, 1, endValue, duration, snapping);
        public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false) => Axis(target, false, 2, endValue, duration, snapping);
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Vec(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) => Axis(target, true, 0, endValue, duration, snapping);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) => Axis(target, true, 1, endValue, duration, snapping);

        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
            => By(target, () => target.position, v => target.position = v, byValue, duration, snapping);
        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
            => By(target, () => target.localPosition, v => target.localPosition = v, byValue, duration, snapping);
        /// <summary>
        /// The mode argument is ignored in this stub, and the euler angles are added as plain
        /// numbers through By. DOTween tweens a rotation and applies the given rotate mode to it.
        /// </summary>
        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
            => By(target, () => target.localEulerAngles, v => target.localEulerAngles = v, byValue, duration, false);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) => Rotate(target, false, endValue, duration, mode);
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) => Rotate(target, true, endValue, duration, mode);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Vec(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        /// <summary>Shakes the scale towards punch and back: vibrato half-waves of falling size; elasticity scales the swings past the start.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Vector3 start = Vector3.zero;
            return new Tweener(target, duration, () => start = target.localScale, e =>
            {
                float s = MathF.Sin(MathF.PI * vibrato * e);
                if (s < 0) s *= elasticity;
                target.localScale = start + punch * (s * (1 - e));
            }) { ease = Ease.Linear };
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => TweenManager.Fade(target, () => target.color, c => target.color = c, endValue, duration);

        public static int DOKill(this Component target, bool complete = false)
            => TweenManager.Each(t => t.target == (object)target, t => t.Kill(complete));
        public static int DOComplete(this Component target, bool withCallbacks = false)
            => TweenManager.Each(t => t.target == (object)target, t => t.Complete(withCallbacks));
    }
}
