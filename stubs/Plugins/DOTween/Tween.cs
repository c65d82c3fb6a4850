// Stand-in for the DOTween plug-in (DG.Tweening): tweens and sequences advance on the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Linear, OutSine, InQuad, OutQuad, OutQuint, InOutQuint, InBack, OutBack }

    public abstract class Tween
    {
        public object target;
        internal TweenCallback onStart, onUpdate, onComplete;
        internal float delay, duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal bool unscaled, isFrom, started, completed, killed;
        internal Sequence parent;

        internal Tween() { DOTween.Add(this); }
        internal float FullDuration => delay + duration;
        internal abstract void Startup();
        internal abstract void Apply(float f);

        // Moves the tween to time p since it began to play (delay included), starting and completing it on the way.
        internal void Goto(float p)
        {
            if (completed || killed || p < delay) return;
            if (!started) { started = true; Startup(); onStart?.Invoke(); }
            float f = duration <= 0f || p >= FullDuration ? 1f : (p - delay) / duration;
            Apply(curve != null ? curve.Evaluate(f) : DOTween.Evaluate(ease, f));
            onUpdate?.Invoke();
            if (f < 1f) return;
            completed = true;
            onComplete?.Invoke();
            if (parent == null) killed = true;
        }

        internal void Stop(bool complete)
        {
            if (killed) return;
            if (complete) Goto(float.MaxValue);
            killed = true;
        }

        public CustomYieldInstruction WaitForCompletion() => new WaitForTween(this);

        sealed class WaitForTween : CustomYieldInstruction
        {
            readonly Tween t;
            internal WaitForTween(Tween t) { this.t = t; }
            public override bool keepWaiting => !t.completed && !t.killed;
        }
    }

    public abstract class Tweener : Tween { }

    public static class TweenExtensions
    {
        // The callers kill tweens they may never have started (a null field), and expect nothing to happen then.
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.Stop(complete); }
    }

    sealed class Core<T> : Tweener
    {
        readonly DOGetter<T> get;
        readonly DOSetter<T> set;
        readonly Func<T, T, float, T> lerp;
        T from, to;

        internal Core(object target, DOGetter<T> get, DOSetter<T> set, T to, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target; this.get = get; this.set = set; this.to = to; this.duration = duration; this.lerp = lerp;
        }

        internal override void Startup()
        {
            from = get();
            // From takes effect only when the tween starts, after its delay and no earlier than
            // the next engine update, so the target keeps its current value until then, unlike
            // DOTween, which sends the target to the from value as soon as From is called.
            if (isFrom) (from, to) = (to, from);
        }

        internal override void Apply(float f) => set(lerp(from, to, f));
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween t)> items = new List<(float, Tween)>();
        readonly List<(float at, TweenCallback cb)> calls = new List<(float, TweenCallback)>();
        float pos = -1f;

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) => InsertCallback(duration, callback);
        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            calls.Add((atPosition, callback));
            duration = Math.Max(duration, atPosition);
            return this;
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            t.parent = this;
            items.Add((atPosition, t));
            duration = Math.Max(duration, atPosition + t.FullDuration);
            return this;
        }

        internal override void Startup() { }

        internal override void Apply(float f)
        {
            float p = f * duration;
            foreach (var (at, t) in items) if (p >= at) t.Goto(p - at);
            foreach (var (at, cb) in calls) if (at <= p && at > pos) cb?.Invoke();
            pos = p;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        internal static void Add(Tween t)
        {
            if (!hooked) { hooked = true; Engine.OnUpdate += Update; Engine.OnReset += tweens.Clear; }
            tweens.Add(t);
        }

        static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                // A tween whose target object was destroyed is dropped without completing, as DOTween's safe mode does.
                if (!t.killed && t.parent == null && !(t.target is UnityEngine.Object o && o == null))
                {
                    t.elapsed += t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                    try { t.Goto(t.elapsed); }
                    catch (Exception e) { Debug.LogError("DOTween callback: " + e); t.killed = true; }
                    if (!t.killed) continue;
                }
                tweens.Remove(t);
            }
        }

        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (!t.killed && t.parent == null && t.target == target) { t.Stop(complete); n++; }
            return n;
        }

        public static bool IsTweening(object target) => tweens.Exists(t => !t.killed && t.parent == null && t.target == target);

        internal static float Evaluate(Ease e, float t)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2f);
                case Ease.InQuad: return t * t;
                case Ease.OutQuint: return 1f - MathF.Pow(1f - t, 5f);
                case Ease.InOutQuint: return t < 0.5f ? 16f * MathF.Pow(t, 5f) : 1f - MathF.Pow(2f - 2f * t, 5f) / 2f;
                case Ease.InBack: return 2.70158f * t * t * t - 1.70158f * t * t;
                case Ease.OutBack: t -= 1f; return 1f + 2.70158f * t * t * t + 1.70158f * t * t;
                default: return t * (2f - t);
            }
        }

        public static Sequence Sequence() => new Sequence();

        internal static Tweener Make<T>(object target, DOGetter<T> g, DOSetter<T> s, T end, float d, Func<T, T, float, T> lerp)
            => new Core<T>(target, g, s, end, d, lerp);

        public static Tweener To(DOGetter<float> g, DOSetter<float> s, float end, float d) => Make(null, g, s, end, d, (a, b, f) => a + (b - a) * f);
        public static Tweener To(DOGetter<int> g, DOSetter<int> s, int end, float d) => Make(null, g, s, end, d, (a, b, f) => (int)Math.Round(a + ((double)b - a) * f));
        public static Tweener To(DOGetter<long> g, DOSetter<long> s, long end, float d) => Make(null, g, s, end, d, (a, b, f) => (long)Math.Round(a + ((double)b - a) * f));
        public static Tweener To(DOGetter<ulong> g, DOSetter<ulong> s, ulong end, float d) => Make(null, g, s, end, d, (a, b, f) => (ulong)Math.Max(0, Math.Round(a + ((double)b - a) * f)));
        public static Tweener To(DOGetter<Color> g, DOSetter<Color> s, Color end, float d) => Make(null, g, s, end, d, ShortcutExtensions.Lerp);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.curve = curve; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T From<T>(this T t) where T : Tweener { t.isFrom = true; return t; }
    }
}
