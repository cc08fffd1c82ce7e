// Stand-in for DOTween (DG.Tweening): tweens advanced on the engine stand-in's clock, with real easing, sequences and callbacks.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public enum Ease { Linear, InSine, OutSine, InQuad, OutQuad, InCubic, OutCubic, InExpo, InCirc, OutCirc, InElastic, OutElastic, OutBounce, InFlash, OutFlash }
    public enum LogBehaviour { Default }
    public enum RotateMode { Fast, FastBeyond360 }

    /// <summary>A Tweener or a Sequence. Position p runs from 0 to Full (loops included, delay excluded).</summary>
    public abstract class Tween
    {
        internal const float Eps = 1e-4f;
        internal object target, id;
        internal float delay, duration, time, local;
        internal int loops = 1, loop;
        internal Ease ease = Ease.OutQuad;
        internal Action onStart, onComplete, onKill;
        internal bool active = true, started, completed, nested;

        internal Tween() { TweenManager.Add(this); }

        internal float Full => loops < 0 ? (duration > 0 ? float.PositiveInfinity : 0) : duration * Math.Max(loops, 1);
        // Safe mode: a tween whose target object was destroyed stops.
        internal bool Dead => target is UnityEngine.Object o && o == null;

        /// <summary>Moves to position p; own = this tween's callbacks, inner = nested ones.</summary>
        internal void Goto(float p, bool own, bool inner)
        {
            if (Dead) { if (!nested) Die(); return; }
            if (!started) { started = true; Startup(); if (own) onStart?.Invoke(); if (!active) return; }
            // A tenth of a millisecond of slack absorbs the float sum of frame times (60 frames of 1/60 s reach 1 s).
            bool end = p >= Full - Eps;
            if (p < 0) p = 0;
            int l; float t;
            if (end) { l = Math.Max(loops, 1) - 1; t = duration; }
            else { l = duration > 0 ? (int)(p / duration) : 0; t = p - l * duration; }
            Render(l, t, inner);
            loop = l; local = t;
            if (!active || !end || completed) return;
            completed = true;
            if (own) onComplete?.Invoke();
            if (!nested && active) Die();
        }

        internal virtual void Startup() { }
        internal abstract void Render(int l, float t, bool inner);
        internal virtual void Rewind() { loop = 0; local = 0; completed = false; }

        internal virtual void Die()
        {
            active = false;
            TweenManager.tweens.Remove(this);
            onKill?.Invoke();
        }
    }

    /// <summary>Tweens one value: startup captures the start, apply sets the value for an eased ratio.</summary>
    public class Tweener : Tween
    {
        readonly Action startup;
        readonly Action<float> apply;

        internal Tweener(object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target; this.duration = duration; this.startup = startup; this.apply = apply;
        }

        internal override void Startup() => startup?.Invoke();
        internal override void Render(int l, float t, bool inner) => apply(Easing.Eval(ease, duration > 0 ? t / duration : 1));
        internal override void Rewind() { base.Rewind(); if (started) apply(0); }
    }

    /// <summary>Plays nested tweens, intervals and callbacks on one timeline.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween t)> items = new List<(float, Tween)>();
        float lastAt;

        internal Sequence() { }

        internal Sequence Add(float at, Tween t)
        {
            if (t == null) return this; // a null tween is not added, as DOTween does
            t.nested = true;
            TweenManager.tweens.Remove(t);
            if (t.loops < 0) t.loops = 1;
            float start = at + t.delay;
            int i = items.Count;
            while (i > 0 && items[i - 1].at > start) i--;
            items.Insert(i, (start, t));
            lastAt = at;
            duration = Math.Max(duration, start + t.Full);
            return this;
        }

        public Sequence Append(Tween t) => Add(duration, t);
        public Sequence Join(Tween t) => Add(lastAt, t);
        public Sequence Insert(float atPosition, Tween t) => Add(atPosition, t);
        public Sequence AppendInterval(float interval) { lastAt = duration; duration += interval; return this; }
        public Sequence AppendCallback(Action callback) => Add(duration, new Tweener(null, 0, null, _ => { }) { onComplete = callback });

        internal override void Render(int l, float t, bool inner)
        {
            for (int k = loop; k < l && active; k++) { Run(duration, inner); RewindItems(); }
            if (active) Run(t, inner);
        }

        void Run(float to, bool inner)
        {
            for (int i = 0; i < items.Count && active; i++)
            {
                var (at, c) = items[i];
                if (to < at - Eps) break;
                if (!c.completed) c.Goto(to - at, inner, inner);
            }
        }

        void RewindItems() { for (int i = items.Count - 1; i >= 0; i--) items[i].t.Rewind(); }
        internal override void Rewind() { base.Rewind(); RewindItems(); }

        internal override void Die()
        {
            base.Die();
            foreach (var (_, c) in items.ToArray()) if (c.active) c.Die();
        }
    }

    public static class DOTween
    {
        /// <summary>
        /// Every argument is ignored in this stub, so recycling, safe-mode and log settings have no
        /// effect. DOTween's Init applies each setting that is given. Here the call only makes sure
        /// the hidden updater object exists.
        /// </summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) => TweenManager.Ensure();
        /// <summary>
        /// Both capacities are ignored in this stub, unlike DOTween, which sets how many tweeners
        /// and sequences it keeps room for. Here the call only makes sure the hidden updater object
        /// exists.
        /// </summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity) => TweenManager.Ensure();
        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => TweenManager.Make(null, getter, setter, endValue, duration, TweenManager.Lerp);
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => TweenManager.Make(null, getter, setter, endValue, duration, (a, b, e) => (int)Math.Round(a + (b - a) * e));
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => TweenManager.Make(null, getter, setter, endValue, duration, TweenManager.Lerp);
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
            => TweenManager.Make(null, () => startValue, setter, endValue, duration, TweenManager.Lerp);
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
            => TweenManager.Fade(null, getter, setter, endValue, duration);

        public static int Kill(object targetOrId, bool complete = false)
            => TweenManager.Each(t => Equals(t.id, targetOrId) || Equals(t.target, targetOrId), t => t.Kill(complete));
        public static int KillAll(bool complete = false) => TweenManager.Each(t => true, t => t.Kill(complete));
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T OnStart<T>(this T t, Action action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, Action action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, Action action) where T : Tween { t.onKill = action; return t; }
    }

    /// <summary>Control and queries; like DOTween they accept a null or killed tween.</summary>
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.nested) return;
            if (complete) t.Complete();
            if (t.active) t.Die();
        }

        public static void Complete(this Tween t, bool withCallbacks = false)
        {
            if (t == null || !t.active || t.nested || t.loops < 0) return;
            t.Goto(t.Full, true, withCallbacks);
        }

        public static float Duration(this Tween t, bool includeLoops = true) => t == null ? 0 : includeLoops ? t.Full : t.duration;
        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t != null && t.active && !t.completed;
        public static bool IsComplete(this Tween t) => t != null && t.completed;
    }

    static class TweenManager
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenUpdater updater;

        internal static void Add(Tween t) { Ensure(); tweens.Add(t); }

        /// <summary>Creates the hidden updater on first use and again after the engine destroyed it (a reset), dropping old tweens.</summary>
        internal static void Ensure()
        {
            if (updater != null) return;
            tweens.Clear();
            var go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            updater = go.AddComponent<DOTweenUpdater>();
        }

        internal static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.nested) continue;
                t.time += dt;
                float p = t.time - t.delay;
                if (p < 0) continue;
                try { t.Goto(p, true, true); }
                catch (Exception e) { Debug.LogWarning("DOTween safe mode: " + e); }
            }
        }

        internal static int Each(Func<Tween, bool> match, Action<Tween> act)
        {
            int n = 0;
            foreach (var t in tweens.ToArray()) if (t.active && match(t)) { act(t); n++; }
            return n;
        }

        internal static Tweener Make<T>(object target, DOGetter<T> get, DOSetter<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            return new Tweener(target, duration, () => start = get(), e => set(lerp(start, end, e)));
        }

        internal static Tweener Fade(object target, DOGetter<Color> get, DOSetter<Color> set, float end, float duration)
            => Make(target, () => get().a, a => { var c = get(); c.a = a; set(c); }, end, duration, Lerp);

        internal static float Lerp(float a, float b, float e) => a + (b - a) * e;
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float e) => a + (b - a) * e;
    }

    sealed class DOTweenUpdater : MonoBehaviour
    {
        void Update() => TweenManager.Update(Time.deltaTime);
    }

    static class Easing
    {
        const float Pi = MathF.PI;

        internal static float Eval(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - MathF.Cos(t * Pi / 2);
                case Ease.OutSine: return MathF.Sin(t * Pi / 2);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2 - t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = 1 - t; return 1 - u * u * u; }
                case Ease.InExpo: return t <= 0 ? 0 : MathF.Pow(2, 10 * (t - 1));
                case Ease.InCirc: return 1 - MathF.Sqrt(Math.Max(0, 1 - t * t));
                case Ease.OutCirc: return MathF.Sqrt(Math.Max(0, 1 - (t - 1) * (t - 1)));
                case Ease.InElastic: return 1 - Elastic(1 - t);
                case Ease.OutElastic: return Elastic(t);
                case Ease.OutBounce: return Bounce(t);
                case Ease.InFlash: return t * Flash(t);
                case Ease.OutFlash: return 1 - (1 - t) * (1 - Flash(t));
                default: return t;
            }
        }

        // Overshoots and settles: decaying sine with period 0.3.
        static float Elastic(float t) => t <= 0 ? 0 : t >= 1 ? 1 : MathF.Pow(2, -10 * t) * MathF.Sin((t - 0.075f) * 2 * Pi / 0.3f) + 1;

        // Four parabolic hops of falling height.
        static float Bounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d; return n * t * t + 0.984375f;
        }

        // Two flashes: 0 -> 1 -> 0 -> 1.
        static float Flash(float t) => (1 - MathF.Cos(3 * Pi * t)) / 2;
    }
}



