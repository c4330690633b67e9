// Stand-in for MEC (MovementEffects.Timing): IEnumerator<float> coroutines ticked by UnityEngine.EngineLoop.onUpdate in game time; tags, kills, CancelWith.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public class Timing
    {
        class Routine
        {
            public IEnumerator<float> coroutine;
            public string tag;
            public double wakeAt;
            public bool dead;
        }

        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Routine> snapshot = new List<Routine>();

        static Timing()
        {
            EngineLoop.onReset += () => KillCoroutines();
        }

        // Game time the coroutines see: Time.time (scaled, follows the frame loop).
        public static float LocalTime { get { return Time.time; } }

        // Small tolerance so that float sums of the fixed frame step do not wake a frame late.
        const double Epsilon = 0.0005;

        public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine)
        {
            return RunCoroutine(coroutine, null);
        }

        public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine, string tag)
        {
            if (coroutine == null)
                return null;
            Hook();
            var r = new Routine { coroutine = coroutine, tag = tag };
            routines.Add(r);
            // Like MEC, the first step runs at once, up to the first yield.
            Advance(r);
            return coroutine;
        }

        public static float WaitForSeconds(float waitTime)
        {
            if (float.IsNaN(waitTime)) waitTime = 0f;
            return LocalTime + waitTime;
        }

        public static int KillCoroutines(string tag)
        {
            int n = 0;
            foreach (var r in routines)
                if (!r.dead && r.tag == tag) { r.dead = true; n++; }
            Compact();
            return n;
        }

        public static int KillCoroutines()
        {
            int n = 0;
            foreach (var r in routines)
                if (!r.dead) { r.dead = true; n++; }
            Compact();
            return n;
        }

        static void Hook()
        {
            // Re-subscribed on every start, so a cleared event (engine reset) does not lose the tick.
            EngineLoop.onUpdate -= Tick;
            EngineLoop.onUpdate += Tick;
        }

        static bool running;

        static void Compact()
        {
            if (!running) routines.RemoveAll(r => r.dead);
        }

        static void Advance(Routine r)
        {
            bool more;
            try
            {
                more = r.coroutine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more) { r.dead = true; return; }
            float v = r.coroutine.Current;
            r.wakeAt = float.IsNaN(v) ? 0 : v;
        }

        static void Tick()
        {
            double now = LocalTime + Epsilon;
            snapshot.Clear();
            snapshot.AddRange(routines);
            bool wasRunning = running;
            running = true;
            try
            {
                foreach (var r in snapshot)
                {
                    if (r.dead || r.wakeAt > now) continue;
                    Advance(r);
                }
            }
            finally
            {
                running = wasRunning;
            }
            Compact();
        }
    }
}

// Global namespace, like the plugin: callers that only name MovementEffects.Timing by full name still see CancelWith.
public static class MECExtensionMethods
{
    // Ends the coroutine once the GameObject is destroyed or inactive.
    public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
    {
        while (gameObject != null && gameObject.activeInHierarchy && coroutine.MoveNext())
            yield return coroutine.Current;
    }
}
