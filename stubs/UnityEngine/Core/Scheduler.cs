// Unity engine stand-in: runs coroutines and Invoke calls on the simulated frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Scheduler
    {
        const double Eps = 1e-5;
        static readonly List<Coroutine> all = new List<Coroutine>();
        sealed class Call { public MonoBehaviour m; public string name; public double at; }
        static readonly List<Call> calls = new List<Call>();

        internal static void Clear() { foreach (var c in all) c.done = true; all.Clear(); calls.Clear(); }

        internal static Coroutine Start(MonoBehaviour m, IEnumerator e, string name)
        {
            if (e == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (m.destroyed || m.go == null || !m.go.activeInHierarchy)
            {
                Debug.LogWarning($"Coroutine couldn't be started because the game object '{m.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = m, name = name };
            co.stack.Push(e);
            all.Add(co);
            Run(co);
            return co;
        }

        // Advances a coroutine until it waits or ends; a yielded enumerator runs nested.
        static void Run(Coroutine co)
        {
            while (co.stack.Count > 0 && !co.done)
            {
                var e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception x) { Debug.LogException(x); break; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator n) { co.stack.Push(n); continue; }
                co.wait = y; co.frame = Time.frames;
                co.until = y is WaitForSeconds w ? Time.t + w.seconds : y is WaitForSecondsRealtime r ? Time.ut + r.seconds : 0;
                return;
            }
            End(co);
        }

        static void End(Coroutine co) { co.done = true; all.Remove(co); }

        static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case Coroutine c: return c.done;
                case AsyncOperation a: return a.isDone;
                case WaitForSeconds _: return Time.frames > co.frame && Time.t + Eps >= co.until;
                case WaitForSecondsRealtime _: return Time.frames > co.frame && Time.ut + Eps >= co.until;
                // Any other yielded value, WaitForFixedUpdate included, resumes on the first Tick
                // of a later frame in this stub; Unity resumes WaitForFixedUpdate after the next
                // physics step, which can come more or less often than once per frame.
                default: return Time.frames > co.frame;
            }
        }

        internal static void Tick()
        {
            foreach (var co in all.ToArray())
                if (!co.done && !co.owner.destroyed && Ready(co)) { co.wait = null; Run(co); }
            foreach (var c in calls.ToArray())
            {
                if (!calls.Contains(c) || Time.t + Eps < c.at) continue;
                if (c.m.destroyed) { calls.Remove(c); continue; }
                calls.Remove(c);
                var mi = Life.Find(c.m.GetType(), c.name, 0);
                if (mi == null) Debug.LogError($"Trying to Invoke method: {c.m.GetType().Name}.{c.name} couldn't be called.");
                else Life.Invoke(c.m, mi, null);
            }
        }

        internal static void Stop(MonoBehaviour m, Predicate<Coroutine> which)
        {
            foreach (var co in all.ToArray()) if (ReferenceEquals(co.owner, m) && which(co)) End(co);
        }

        internal static void Invoke(MonoBehaviour m, string name, float delay) =>
            calls.Add(new Call { m = m, name = name, at = Time.t + delay });
        internal static void Cancel(MonoBehaviour m, string name) => calls.RemoveAll(c => ReferenceEquals(c.m, m) && (name == null || c.name == name));
    }
}
