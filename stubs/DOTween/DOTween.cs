// Stand-in for DOTween (DG.Tweening): tweens driven by the engine stand-in's frame loop (EngineLoop.onUpdate); a tween reaches its end value after its duration, then runs OnComplete; Complete jumps to the end, Kill stops without callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic }

    public enum LoopType { Restart, Yoyo, Incremental }

    public abstract class Tween
    {
        internal object target;
        internal object id;
        internal float duration, delay, elapsed, delayElapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled, started, completed, killed;
        internal Action startup;
        internal Action<float> apply;
        internal TweenCallback onComplete, onUpdate, onKill;

        public bool IsActive() { return !killed && !completed; }
        public bool IsComplete() { return completed; }
        public float Duration() { return duration; }
        public float Elapsed() { return elapsed; }
    }

    public class Tweener : Tween { }

    public sealed class Sequence : Tween { }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static readonly List<Tween> snapshot = new List<Tween>();
        static readonly System.Random rng = new System.Random(1);

        static TweenManager()
        {
            // An engine reset drops every tween without callbacks.
            EngineLoop.onReset += () => { foreach (var t in tweens) t.killed = true; tweens.Clear(); };
        }

        internal static T Add<T>(T t, object target, float duration, Action startup, Action<float> apply) where T : Tween
        {
            t.target = target;
            t.duration = Math.Max(0f, duration);
            t.startup = startup;
            t.apply = apply;
            // Re-subscribed on every new tween, so a cleared event (engine reset) does not lose the tick.
            EngineLoop.onUpdate -= Tick;
            EngineLoop.onUpdate += Tick;
            tweens.Add(t);
            return t;
        }

        internal static float Rand() { return (float)(rng.NextDouble() * 2.0 - 1.0); }

        internal static IEnumerable<Tween> Matching(object targetOrId)
        {
            foreach (var t in tweens.ToArray())
                if (t.IsActive() && (ReferenceEquals(t.target, targetOrId) || (t.id != null && t.id.Equals(targetOrId))))
                    yield return t;
        }

        internal static IEnumerable<Tween> All()
        {
            foreach (var t in tweens.ToArray())
                if (t.IsActive()) yield return t;
        }

        internal static int Count()
        {
            int n = 0;
            foreach (var t in tweens) if (t.IsActive()) n++;
            return n;
        }

        static void Tick()
        {
            snapshot.Clear();
            snapshot.AddRange(tweens);
            foreach (var t in snapshot)
            {
                if (!t.IsActive()) continue;
                var uo = t.target as UnityEngine.Object;
                if (!ReferenceEquals(uo, null) && uo == null)
                {
                    // The target was destroyed: dropped silently, like DOTween's safe mode.
                    t.killed = true;
                    continue;
                }
                Step(t, t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            tweens.RemoveAll(t => !t.IsActive());
        }

        static void Start(Tween t)
        {
            if (t.started) return;
            t.started = true;
            Guard(t.startup);
        }

        static void Step(Tween t, float dt)
        {
            if (t.delayElapsed < t.delay)
            {
                t.delayElapsed += dt;
                if (t.delayElapsed < t.delay) return;
                dt = t.delayElapsed - t.delay;
            }
            Start(t);
            t.elapsed += dt;
            if (t.loops >= 0 && t.elapsed >= t.duration * Math.Max(1, t.loops) - 1e-5f)
            {
                Complete(t);
                return;
            }
            int loop = t.duration > 0 ? (int)(t.elapsed / t.duration) : 0;
            float local = t.duration > 0 ? (t.elapsed - loop * t.duration) / t.duration : 1f;
            if (t.loopType == LoopType.Yoyo && (loop & 1) == 1) local = 1f - local;
            Apply(t, Eval(t.ease, local));
            Guard(t.onUpdate);
        }

        static void Apply(Tween t, float p)
        {
            try { t.apply(p); }
            catch (Exception e) { Debug.LogException(e); t.killed = true; }
        }

        internal static void Complete(Tween t)
        {
            if (!t.IsActive()) return;
            Start(t);
            bool backAtStart = t.loopType == LoopType.Yoyo && t.loops > 0 && (t.loops & 1) == 0;
            Apply(t, backAtStart ? 0f : 1f);
            t.completed = true;
            Guard(t.onUpdate);
            Guard(t.onComplete);
            Guard(t.onKill);
        }

        internal static void Kill(Tween t, bool complete)
        {
            if (!t.IsActive()) return;
            if (complete) { Complete(t); return; }
            t.killed = true;
            Guard(t.onKill);
        }

        static void Guard(Action a)
        {
            if (a == null) return;
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        static void Guard(TweenCallback a)
        {
            if (a == null) return;
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        static float Eval(Ease ease, float x)
        {
            switch (ease)
            {
                case Ease.Linear: return x;
                case Ease.InSine: return 1f - (float)Math.Cos(x * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(x * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * x) - 1f) / 2f;
                case Ease.InQuad: return x * x;
                case Ease.InOutQuad: return x < 0.5f ? 2f * x * x : 1f - (-2f * x + 2f) * (-2f * x + 2f) / 2f;
                case Ease.InCubic: return x * x * x;
                case Ease.OutCubic: return 1f - (1f - x) * (1f - x) * (1f - x);
                case Ease.InOutCubic: return x < 0.5f ? 4f * x * x * x : 1f - (float)Math.Pow(-2f * x + 2f, 3) / 2f;
                default: return 1f - (1f - x) * (1f - x); // OutQuad, DOTween's default
            }
        }
    }

    public static class DOTween
    {
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in TweenManager.Matching(targetOrId)) { TweenManager.Kill(t, complete); n++; }
            return n;
        }

        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            int n = 0;
            foreach (var t in TweenManager.Matching(targetOrId)) { TweenManager.Complete(t); n++; }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (var t in TweenManager.All()) { TweenManager.Kill(t, complete); n++; }
            return n;
        }

        public static int CompleteAll(bool withCallbacks = false)
        {
            int n = 0;
            foreach (var t in TweenManager.All()) { TweenManager.Complete(t); n++; }
            return n;
        }

        public static int TotalPlayingTweens() { return TweenManager.Count(); }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t != null) { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; }
            return t;
        }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (t != null) t.unscaled = isIndependentUpdate; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { if (t != null) t.id = id; return t; }
    }

    public static class TweenExtensions
    {
        public static void Complete(this Tween t) { if (t != null) TweenManager.Complete(t); }
        public static void Kill(this Tween t, bool complete = false) { if (t != null) TweenManager.Kill(t, complete); }
    }
}
