// Unity engine stand-in: the things a coroutine yields (waits, Coroutine, AsyncOperation) and the simulated Time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal double until;
        internal bool done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForSecondsRealtime : YieldInstruction { internal readonly float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // Waits while keepWaiting is true (run like a nested enumerator).
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        Action<AsyncOperation> onDone;
        public virtual bool isDone => done;
        public event Action<AsyncOperation> completed { add { if (isDone) value(this); else onDone += value; } remove { onDone -= value; } }
        // Marks the operation done and raises completed.
        internal void Finish() { done = true; var d = onDone; onDone = null; d?.Invoke(this); }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object result;
        public Object asset => result;
    }

    public static class Time
    {
        internal const double Frame = 1.0 / 60;
        internal static double t, ut;
        internal static int frames;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Every frame lasts exactly 1/60 s in this stub, so deltaTime is that times timeScale and
        /// smoothDeltaTime equals it; Unity measures each real frame and smooths the latter.
        /// </summary>
        public static float deltaTime => (float)(Frame * timeScale);
        public static float smoothDeltaTime => deltaTime;
        public static float unscaledDeltaTime => (float)Frame;
        public static float time => (float)t;
        public static float unscaledTime => (float)ut;
        public static int frameCount => frames;
        internal static void Advance() { frames++; ut += Frame; t += Frame * timeScale; }
        internal static void Reset() { t = ut = 0; frames = 0; timeScale = 1f; }
    }
}
