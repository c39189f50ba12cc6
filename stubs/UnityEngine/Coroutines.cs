// Stand-in for the Unity engine (UnityEngine): coroutines, yield instructions and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Derives from YieldInstruction here and keeps its time in an internal read-only field. In
    /// Unity it is a CustomYieldInstruction with a settable waitTime. The scheduler recognises it
    /// by type and waits until realtimeSinceStartup passes the time, and at least one frame.
    /// </summary>
    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal Coroutine parent;      // a coroutine waiting for this one to end
        internal Coroutine waitingOn;   // the nested coroutine this one waits for
        internal int yieldFrame;
        internal float untilTime = -1f, untilRealtime = -1f;

        internal Coroutine() { }
    }

    /// <summary>The scheduler behind StartCoroutine and Invoke, run by Host.Frame.</summary>
    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        private class PendingInvoke { public MonoBehaviour owner; public string method; public float due; public int frame; }

        private static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner == null || !owner.gameObject.activeInHierarchy || owner.gameObject.IsPrefab)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" +
                    (ReferenceEquals(owner, null) ? "null" : owner.name) + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            running.Add(c);
            Step(c);
            return c;
        }

        /// <summary>Runs the coroutine up to its next yield and records what it waits for.</summary>
        private static void Step(Coroutine c)
        {
            while (true)
            {
                if (c.done) return;
                bool more;
                try
                {
                    more = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Host.ReportException(e);
                    more = false;
                }
                if (c.done) return; // stopped from inside
                if (!more) { Finish(c); return; }
                object y = c.routine.Current;
                c.yieldFrame = Time.frameCount;
                c.untilTime = c.untilRealtime = -1f;
                c.waitingOn = null;
                if (y is WaitForSeconds ws) c.untilTime = Time.time + ws.seconds;
                else if (y is WaitForSecondsRealtime wr) c.untilRealtime = Time.realtimeSinceStartup + wr.seconds;
                else if (y is IEnumerator nested)
                {
                    Coroutine n = new Coroutine { owner = c.owner, routine = nested, parent = c };
                    c.waitingOn = n;
                    running.Add(n);
                    Step(n);
                    if (n.done) continue;
                }
                else if (y is Coroutine other)
                {
                    c.waitingOn = other;
                    if (other.done) continue;
                    other.parent = c;
                }
                return;
            }
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
            Coroutine p = c.parent;
            if (p != null && !p.done && p.waitingOn == c) Step(p);
        }

        private static bool Ready(Coroutine c)
        {
            if (c.waitingOn != null) return c.waitingOn.done;
            if (c.untilTime >= 0f) return Time.time >= c.untilTime && Time.frameCount > c.yieldFrame;
            if (c.untilRealtime >= 0f) return Time.realtimeSinceStartup >= c.untilRealtime && Time.frameCount > c.yieldFrame;
            return Time.frameCount > c.yieldFrame;
        }

        /// <summary>Resumes every coroutine whose wait is over, then fires due Invoke calls.</summary>
        internal static void Resume()
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done) continue;
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy) { c.done = true; running.Remove(c); continue; }
                if (Ready(c)) Step(c);
            }
            foreach (PendingInvoke i in invokes.ToArray())
            {
                if (Time.time < i.due || Time.frameCount <= i.frame) continue;
                invokes.Remove(i);
                if (i.owner != null) Host.Call(i.owner, i.method, null, false);
            }
        }

        internal static void Stop(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running.ToArray()) if (ReferenceEquals(c.owner, owner)) Stop(c);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add(new PendingInvoke { owner = owner, method = method, due = Time.time + delay, frame = Time.frameCount });
        }

        internal static void Clear()
        {
            foreach (Coroutine c in running) c.done = true;
            running.Clear();
            invokes.Clear();
        }
    }
}
