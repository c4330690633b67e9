// Shared by the Photon, billing and ad stand-ins: a queue of callbacks run on the next frame through UnityEngine.EngineLoop.onUpdate (like a server's or SDK's asynchronous answer).
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class NextFrame
{
    static readonly Queue<Action> queue = new Queue<Action>();
    static bool hooked;

    static NextFrame()
    {
        EngineLoop.onReset += queue.Clear;
    }

    public static void Post(Action action)
    {
        queue.Enqueue(action);
        if (!hooked)
        {
            hooked = true;
            EngineLoop.onUpdate += Pump;
        }
    }

    static void Pump()
    {
        // Only what was queued before this frame runs now; callbacks queued by these run next frame.
        int count = queue.Count;
        for (int i = 0; i < count && queue.Count > 0; i++)
        {
            Action action = queue.Dequeue();
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
        if (queue.Count == 0)
        {
            EngineLoop.onUpdate -= Pump;
            hooked = false;
        }
    }
}
