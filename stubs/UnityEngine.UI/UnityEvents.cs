// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvent with runtime and persistent listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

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

        /// <summary>
        /// Nothing in the stub adds to this list, so persistent counts read 0 and Invoke runs only
        /// runtime listeners; in Unity it holds the listeners wired in the inspector.
        /// </summary>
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

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                runtimeCalls.Add(call);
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
        /// <summary>
        /// No RemoveListener or RemoveAllListeners here, unlike Unity: a runtime listener stays
        /// until the event itself is dropped.
        /// </summary>
        public void AddListener(UnityAction call) { AddCall(call); }
        public void Invoke()
        {
            foreach (Delegate d in InvokePersistentAndSnapshot(Array.Empty<object>())) { ((UnityAction)d)(); }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in InvokePersistentAndSnapshot(new object[] { arg0 })) { ((UnityAction<T0>)d)(arg0); }
        }
    }
}
