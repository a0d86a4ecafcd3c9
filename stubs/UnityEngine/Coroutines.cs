// Stand-in for UnityEngine.Coroutine and the yield instructions (Unity engine): YieldInstruction, Coroutine,
// WaitForSeconds (game time), WaitForSecondsRealtime, WaitForEndOfFrame, CustomYieldInstruction.
// EngineLoop runs them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>Handle of a running coroutine; yield it to wait until that coroutine ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            None,
            NextFrame,
            Seconds,
            EndOfFrame,
            Coroutine
        }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        internal Wait wait;
        internal double waitUntil;
        internal Coroutine waitFor;
        internal int lastStepFrame = -1;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }
    }

    /// <summary>Waits the given seconds of scaled game time (Time.time); may be kept and yielded again.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A yield instruction that keeps its coroutine waiting while keepWaiting is true (checked once a frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    /// <summary>
    /// Waits the given seconds of unscaled time (the unscaled frame clock, so that runs are
    /// repeatable).
    /// </summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private double waitUntilTime = -1;

        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntilTime < 0)
                {
                    waitUntilTime = EngineLoop.unscaledTime + waitTime;
                }
                bool wait = EngineLoop.unscaledTime < waitUntilTime - EngineLoop.TimeEpsilon;
                if (!wait)
                {
                    Reset();
                }
                return wait;
            }
        }

        public override void Reset()
        {
            waitUntilTime = -1;
        }
    }
}
