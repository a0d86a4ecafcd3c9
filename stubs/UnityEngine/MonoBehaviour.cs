// Stand-in for UnityEngine.MonoBehaviour (Unity engine): base of the game's scripts; life-cycle messages found by
// name (see EngineLoop), coroutines, Invoke on game time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Life-cycle state kept by EngineLoop.
        internal bool awoken;
        internal bool started;
        internal bool startQueued;
        internal bool enabledState;
        internal bool inUpdateList;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Starts a coroutine on this behaviour: its first part runs at once, up to its first yield.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.StartCoroutine(this, routine, null);
        }

        /// <summary>Starts the coroutine method of that name (no or one argument).</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = EngineLoop.CallCoroutineMethod(this, methodName, value);
            if (routine == null)
            {
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null || !ReferenceEquals(routine.owner, this))
            {
                return;
            }
            EngineLoop.StopCoroutine(routine);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                EngineLoop.StopCoroutine(co);
            }
        }

        /// <summary>Calls the method of that name (no parameters) after time seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            EngineLoop.ScheduleInvoke(this, methodName, time, -1f);
        }
    }
}
