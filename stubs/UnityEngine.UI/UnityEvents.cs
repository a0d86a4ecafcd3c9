// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvent with runtime and persistent listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public enum UnityEventCallState
    {
        Off = 0,
        EditorAndRuntime = 1,
        RuntimeOnly = 2
    }

    /// <summary>
    /// Listeners kept in two lists: persistent ones (what an inspector would wire: a target object and a method
    /// name, called through reflection) and runtime ones added with AddListener. Invoke calls the persistent ones
    /// first, then the runtime ones, over a snapshot so listeners may change the event while it runs.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private sealed class PersistentCall
        {
            public Object target;
            public string methodName;
            public UnityEventCallState state = UnityEventCallState.RuntimeOnly;
        }

        [NonSerialized]
        private readonly List<PersistentCall> persistentCalls = new List<PersistentCall>();

        [NonSerialized]
        private readonly List<Delegate> runtimeCalls = new List<Delegate>();

        public int GetPersistentEventCount()
        {
            return persistentCalls.Count;
        }

        public Object GetPersistentTarget(int index)
        {
            return index >= 0 && index < persistentCalls.Count ? persistentCalls[index].target : null;
        }

        public string GetPersistentMethodName(int index)
        {
            return index >= 0 && index < persistentCalls.Count ? persistentCalls[index].methodName : string.Empty;
        }

        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
            if (index >= 0 && index < persistentCalls.Count)
            {
                persistentCalls[index].state = state;
            }
        }

        /// <summary>Not Unity API: wires a persistent call as the inspector would (used by the prefab loader or tests).</summary>
        internal void AddPersistentListener(Object target, string methodName)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        public void RemoveAllListeners()
        {
            runtimeCalls.Clear();
        }

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                runtimeCalls.Add(call);
            }
        }

        protected void RemoveCall(Delegate call)
        {
            if (call == null)
            {
                return;
            }
            for (int i = runtimeCalls.Count - 1; i >= 0; i--)
            {
                if (runtimeCalls[i].Equals(call))
                {
                    runtimeCalls.RemoveAt(i);
                }
            }
        }

        /// <summary>Calls the persistent listeners (through reflection) and returns the runtime ones to call.</summary>
        protected Delegate[] InvokePersistentAndSnapshot(object[] args)
        {
            Delegate[] snapshot = runtimeCalls.ToArray();
            foreach (PersistentCall call in persistentCalls.ToArray())
            {
                if (call.state == UnityEventCallState.Off || call.target == null || string.IsNullOrEmpty(call.methodName))
                {
                    continue;
                }
                MethodInfo method = FindMethod(call.target.GetType(), call.methodName, args.Length);
                if (method != null)
                {
                    object[] callArgs = method.GetParameters().Length == 0 ? Array.Empty<object>() : args;
                    try
                    {
                        method.Invoke(call.target, callArgs);
                    }
                    catch (TargetInvocationException e)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                    }
                }
            }
            return snapshot;
        }

        private static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && (m.GetParameters().Length == argCount || m.GetParameters().Length == 0))
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        public override string ToString()
        {
            return base.ToString() + " " + GetType().FullName;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke()
        {
            foreach (Delegate d in InvokePersistentAndSnapshot(Array.Empty<object>())) { ((UnityAction)d)(); }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in InvokePersistentAndSnapshot(new object[] { arg0 })) { ((UnityAction<T0>)d)(arg0); }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in InvokePersistentAndSnapshot(new object[] { arg0, arg1 })) { ((UnityAction<T0, T1>)d)(arg0, arg1); }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (Delegate d in InvokePersistentAndSnapshot(new object[] { arg0, arg1, arg2 })) { ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2); }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (Delegate d in InvokePersistentAndSnapshot(new object[] { arg0, arg1, arg2, arg3 })) { ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3); }
        }
    }
}
