// Stand-in for DOTween (DG.Tweening): tweens driven by the engine stand-in's frame loop (EngineLoop.onUpdate); a tween reaches its end value after its duration, then runs OnComplete; Complete jumps to the end, Kill stops without callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal bool started, completed, killed;
        internal Action startup;
        internal Action<float> apply;
        internal TweenCallback onComplete;

        public bool IsActive() { return !killed && !completed; }
    }

    public class Tweener : Tween { }

    public sealed class Sequence : Tween { }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static readonly List<Tween> snapshot = new List<Tween>();
        /// <summary>
        /// The generator is seeded with a fixed 1, so shake offsets come out the same on every run,
        /// unlike DOTween, whose shakes draw on Unity's random generator.
        /// </summary>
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
                if (t.IsActive() && ReferenceEquals(t.target, targetOrId))
                    yield return t;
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
                Step(t, Time.deltaTime);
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
            Start(t);
            t.elapsed += dt;
            if (t.elapsed >= t.duration - 1e-5f)
            {
                Complete(t);
                return;
            }
            float x = t.elapsed / t.duration;
            Apply(t, 1f - (1f - x) * (1f - x)); // OutQuad, DOTween's default ease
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
            Apply(t, 1f);
            t.completed = true;
            Guard(t.onComplete);
        }

        internal static void Kill(Tween t, bool complete)
        {
            if (!t.IsActive()) return;
            if (complete) { Complete(t); return; }
            t.killed = true;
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
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
    }
}
