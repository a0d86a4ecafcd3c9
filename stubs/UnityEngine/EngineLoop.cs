// Stand-in for Unity's player loop (not a Unity type): the host's handle that runs frames. It keeps the scene's
// live objects, sends the life-cycle messages by name (Awake, OnEnable, Start, Update, LateUpdate, OnDisable,
// OnDestroy, found by reflection, private or public, declared anywhere below MonoBehaviour), runs coroutines and
// Invoke timers, advances Time and destroys objects at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// One RunFrame: Time advances by FixedStep (time and deltaTime scaled by timeScale), OnFrameStart,
    /// Start for behaviours enabled since the last frame, Update, OnFrameUpdate (DOTween and others hook here),
    /// Invoke timers, coroutines (yield null / WaitForSeconds / custom instructions), LateUpdate, WaitForEndOfFrame
    /// coroutines, pending Destroy, OnFrameEnd. Exceptions in game code are logged (Debug.LogException) and the
    /// frame goes on, as in Unity.
    /// </summary>
    public static class EngineLoop
    {
        internal const double TimeEpsilon = 1e-5;

        /// <summary>Seconds of game time per frame (default 1/30 s).</summary>
        public static float FixedStep { get; set; } = 1f / 30f;

        internal static double time;
        internal static double unscaledTime;
        internal static double levelLoadTime;
        internal static float deltaTime = 1f / 30f;
        internal static float unscaledDeltaTime = 1f / 30f;
        internal static float timeScale = 1f;
        internal static int frame;
        private static bool inFrame;

        /// <summary>Raised at the start of each frame, after Time has advanced.</summary>
        internal static event Action OnFrameStart;
        /// <summary>Raised after all Update calls of the frame.</summary>
        internal static event Action OnFrameUpdate;
        /// <summary>Raised at the very end of each frame, after pending destroys.</summary>
        internal static event Action OnFrameEnd;
        /// <summary>Raised by Reset after the scene is cleared and time is back at zero.</summary>
        internal static event Action OnReset;

        private static readonly List<GameObject> live = new List<GameObject>();
        private static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> updateList = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();
        private static long invokeSeq;

        private sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string methodName;
            public double due;
            public float rate;
            public long seq;
            public int scheduledFrame;
            public bool cancelled;
        }

        private sealed class PendingDestroy
        {
            public Object target;
            public double due;
        }

        // ================= public API for the host =================

        public static void RunFrame()
        {
            if (inFrame)
            {
                throw new InvalidOperationException("EngineLoop.RunFrame called from inside a frame.");
            }
            inFrame = true;
            try
            {
                frame++;
                // Every frame lasts exactly FixedStep of unscaled time, unlike Unity, where
                // Time.deltaTime follows the real time the previous frame took; nothing here waits
                // on the wall clock, so RunFrames(30) covers one second of game time at the
                // default step however fast it runs.
                unscaledDeltaTime = FixedStep;
                deltaTime = FixedStep * timeScale;
                unscaledTime += unscaledDeltaTime;
                time += deltaTime;
                Raise(OnFrameStart);
                // No FixedUpdate or physics step runs anywhere in this loop, unlike Unity's player
                // loop, which sends FixedUpdate to behaviours at the fixed timestep before Update.
                RunStarts();
                RunUpdates(false);
                Raise(OnFrameUpdate);
                RunInvokes();
                RunCoroutines();
                RunUpdates(true);
                RunEndOfFrame();
                ProcessDestroys();
                Raise(OnFrameEnd);
            }
            finally
            {
                inFrame = false;
            }
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                RunFrame();
            }
        }

        /// <summary>Destroys every scene object (with OnDisable/OnDestroy), drops coroutines, invokes and pending
        /// destroys, and sets the clock back to zero. Templates (prefabs) are kept.</summary>
        public static void Reset()
        {
            if (inFrame)
            {
                throw new InvalidOperationException("EngineLoop.Reset called from inside a frame.");
            }
            foreach (GameObject go in live.ToArray())
            {
                if (Object.IsAlive(go) && (object)go.tr.parentTr == null)
                {
                    DestroyNow(go);
                }
            }
            live.Clear();
            startQueue.Clear();
            updateList.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            time = 0;
            unscaledTime = 0;
            levelLoadTime = 0;
            frame = 0;
            timeScale = 1f;
            deltaTime = FixedStep;
            unscaledDeltaTime = FixedStep;
            Raise(OnReset);
        }

        // ================= frame phases =================

        private static void Raise(Action action)
        {
            if (action == null)
            {
                return;
            }
            foreach (Action handler in action.GetInvocationList().Cast<Action>())
            {
                try
                {
                    handler();
                }
                catch (Exception e)
                {
                    LogException(e);
                }
            }
        }

        private static void RunStarts()
        {
            for (int round = 0; round < 100 && startQueue.Count > 0; round++)
            {
                // Stable order: [DefaultExecutionOrder] first, then the order they were enabled in.
                MonoBehaviour[] batch = startQueue.OrderBy(mb => ExecutionOrder(mb.GetType())).ToArray();
                startQueue.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.startQueued = false;
                    if (mb.isDestroyed || mb.started || !mb.enabledState)
                    {
                        continue;
                    }
                    mb.started = true;
                    object result = CallMessage(mb, "Start");
                    if (result is IEnumerator routine)
                    {
                        StartCoroutine(mb, routine, "Start");
                    }
                }
            }
        }

        private static void RunUpdates(bool late)
        {
            string message = late ? "LateUpdate" : "Update";
            foreach (MonoBehaviour mb in updateList.ToArray())
            {
                if (mb.isDestroyed || !mb.enabledState || !mb.started)
                {
                    continue;
                }
                MethodInfo m = FindMethod(mb.GetType(), message);
                if (m != null)
                {
                    Call(mb, m);
                }
            }
        }

        private static void RunInvokes()
        {
            List<InvokeEntry> dueNow = invokes
                .Where(e => !e.cancelled && e.scheduledFrame < frame && time >= e.due - TimeEpsilon)
                .OrderBy(e => e.due).ThenBy(e => e.seq).ToList();
            foreach (InvokeEntry e in dueNow)
            {
                if (e.cancelled)
                {
                    continue;
                }
                if (!Object.IsAlive(e.owner))
                {
                    e.cancelled = true;
                    continue;
                }
                if (e.rate > 0f)
                {
                    e.due += e.rate;
                    e.scheduledFrame = frame;
                }
                else
                {
                    e.cancelled = true;
                }
                MethodInfo m = FindMethod(e.owner.GetType(), e.methodName);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.methodName + " couldn't be called.");
                    continue;
                }
                Call(e.owner, m);
            }
            invokes.RemoveAll(e => e.cancelled);
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.finished || co.lastStepFrame == frame)
                {
                    continue;
                }
                if (co.wait == Coroutine.Wait.NextFrame || (co.wait == Coroutine.Wait.Seconds && time >= co.waitUntil - TimeEpsilon))
                {
                    Step(co);
                }
            }
        }

        private static void RunEndOfFrame()
        {
            Coroutine[] waiting = coroutines.Where(c => !c.finished && c.wait == Coroutine.Wait.EndOfFrame).ToArray();
            foreach (Coroutine co in waiting)
            {
                if (!co.finished && co.wait == Coroutine.Wait.EndOfFrame)
                {
                    Step(co);
                }
            }
        }

        private static void ProcessDestroys()
        {
            for (int round = 0; round < 100; round++)
            {
                List<PendingDestroy> dueNow = pendingDestroys.Where(p => time >= p.due - TimeEpsilon).ToList();
                if (dueNow.Count == 0)
                {
                    return;
                }
                pendingDestroys.RemoveAll(p => dueNow.Contains(p));
                foreach (PendingDestroy p in dueNow)
                {
                    DestroyNow(p.target);
                }
            }
        }

        // ================= messages =================

        private static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<Type, int> executionOrderCache = new Dictionary<Type, int>();

        /// <summary>The parameterless instance method of that name, most derived first, below MonoBehaviour.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type cur = type; cur != null && cur != typeof(MonoBehaviour) && cur != typeof(Object); cur = cur.BaseType)
            {
                found = cur.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (found != null)
                {
                    break;
                }
            }
            methodCache[(type, name)] = found;
            return found;
        }

        private static object Call(object target, MethodInfo m, params object[] args)
        {
            try
            {
                return m.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                LogException(e);
            }
            return null;
        }

        internal static object CallMessage(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            return m == null ? null : Call(mb, m);
        }

        internal static void LogException(Exception e)
        {
            Debug.LogException(e);
        }

        private static int ExecutionOrder(Type type)
        {
            if (!executionOrderCache.TryGetValue(type, out int order))
            {
                DefaultExecutionOrder attr = type.GetCustomAttribute<DefaultExecutionOrder>(true);
                order = attr == null ? 0 : attr.order;
                executionOrderCache[type] = order;
            }
            return order;
        }

        // ================= scene registry and activation =================

        internal static void RegisterLive(GameObject go)
        {
            live.Add(go);
        }

        /// <summary>A snapshot of the scene's live objects in creation order.</summary>
        internal static GameObject[] LiveObjects()
        {
            return live.ToArray();
        }

        internal static List<Object> FindObjects(Type type, bool includeInactive, bool firstOnly)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in live.ToArray())
            {
                if (go.isDestroyed || (!includeInactive && !go.activeInHierarchy))
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    result.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (!c.isDestroyed && type.IsInstanceOfType(c))
                    {
                        result.Add(c);
                    }
                }
                if (firstOnly && result.Count > 0)
                {
                    break;
                }
            }
            return result;
        }

        internal static object CreateInstance(Type type)
        {
            return Activator.CreateInstance(type, true);
        }

        /// <summary>
        /// Brings the messages of go's subtree in line with activeInHierarchy: objects becoming active get Awake (the
        /// first time) and OnEnable for their enabled behaviours; objects becoming inactive get OnDisable and lose
        /// their coroutines.
        /// </summary>
        internal static void RefreshActivation(GameObject go)
        {
            if (!Object.IsAlive(go) || go.isTemplate)
            {
                return;
            }
            bool want = go.activeInHierarchy;
            if (want != go.activeState)
            {
                go.activeState = want;
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.isDestroyed)
                    {
                        continue;
                    }
                    if (want)
                    {
                        if (!go.activeState)
                        {
                            break;
                        }
                        ActivateBehaviour(mb);
                    }
                    else
                    {
                        if (mb.enabledState)
                        {
                            DisableBehaviour(mb);
                        }
                        StopAllCoroutinesOf(mb);
                    }
                }
            }
            foreach (Transform child in go.tr.children.ToArray())
            {
                RefreshActivation(child.go);
            }
        }

        private static void ActivateBehaviour(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                CallMessage(mb, "Awake");
            }
            if (mb.isDestroyed || !mb.go.activeState)
            {
                return;
            }
            if (mb.enabledFlag && !mb.enabledState)
            {
                EnableBehaviour(mb);
            }
        }

        private static void EnableBehaviour(MonoBehaviour mb)
        {
            mb.enabledState = true;
            Type type = mb.GetType();
            if (!mb.inUpdateList && (FindMethod(type, "Update") != null || FindMethod(type, "LateUpdate") != null))
            {
                int order = ExecutionOrder(type);
                int index = updateList.Count;
                while (index > 0 && ExecutionOrder(updateList[index - 1].GetType()) > order)
                {
                    index--;
                }
                updateList.Insert(index, mb);
                mb.inUpdateList = true;
            }
            if (!mb.started && !mb.startQueued)
            {
                mb.startQueued = true;
                startQueue.Add(mb);
            }
            CallMessage(mb, "OnEnable");
        }

        private static void DisableBehaviour(MonoBehaviour mb)
        {
            mb.enabledState = false;
            if (mb.inUpdateList)
            {
                updateList.Remove(mb);
                mb.inUpdateList = false;
            }
            CallMessage(mb, "OnDisable");
        }

        /// <summary>Behaviour.enabled changed: OnEnable/OnDisable when the behaviour lives on an active scene object.</summary>
        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.isDestroyed || (object)mb.go == null || mb.go.isTemplate || !mb.go.activeState || !mb.awoken)
            {
                return;
            }
            if (mb.enabledFlag && !mb.enabledState)
            {
                EnableBehaviour(mb);
            }
            else if (!mb.enabledFlag && mb.enabledState)
            {
                DisableBehaviour(mb);
            }
        }

        /// <summary>After SetParent: scene objects moved under a template become template parts; otherwise
        /// activation follows the new parents.</summary>
        internal static void HierarchyChanged(GameObject go)
        {
            if (!Object.IsAlive(go))
            {
                return;
            }
            Transform p = go.tr.parentTr;
            if ((object)p != null && p.go.isTemplate && !go.isTemplate)
            {
                MakeTemplate(go);
            }
            if (!go.isTemplate)
            {
                RefreshActivation(go);
            }
        }

        internal static void MakeTemplate(GameObject go)
        {
            foreach (GameObject g in Subtree(go))
            {
                if (g.isTemplate)
                {
                    continue;
                }
                g.isTemplate = true;
                g.activeState = false;
                live.Remove(g);
                foreach (Component c in g.components)
                {
                    CleanupComponent(c, false);
                }
            }
        }

        /// <summary>Turns a template subtree into scene objects (no messages yet: RefreshActivation sends them).</summary>
        internal static void MakeLive(GameObject go)
        {
            foreach (GameObject g in Subtree(go))
            {
                if (!g.isTemplate)
                {
                    continue;
                }
                g.isTemplate = false;
                g.activeState = false;
                live.Add(g);
            }
        }

        /// <summary>go and all its descendants, depth-first, go first.</summary>
        internal static List<GameObject> Subtree(GameObject go)
        {
            List<GameObject> list = new List<GameObject>();
            AddSubtree(go, list);
            return list;
        }

        private static void AddSubtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.tr.children)
            {
                AddSubtree(child.go, list);
            }
        }

        // ================= components =================

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (!Object.IsAlive(go))
            {
                return null;
            }
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + type + "' is not a component type that can be added.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(go.tr) && go.tr.GetType().IsAssignableFrom(type))
                {
                    ReplaceTransform(go, type);
                }
                return go.tr;
            }
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && (object)go.GetComponent(needed) == null)
                    {
                        AddComponent(go, needed);
                    }
                }
            }
            Component c = (Component)CreateInstance(type);
            c.go = go;
            go.components.Add(c);
            if (!go.isTemplate && go.activeState && c is MonoBehaviour mb)
            {
                ActivateBehaviour(mb);
            }
            return c;
        }

        /// <summary>Swaps go's Transform for one of a derived type (RectTransform), keeping place, values and children.</summary>
        internal static void ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.tr;
            Transform nt = (Transform)CreateInstance(type);
            nt.go = go;
            nt.localPositionValue = old.localPositionValue;
            nt.localRotationValue = old.localRotationValue;
            nt.localScaleValue = old.localScaleValue;
            Transform p = old.parentTr;
            if ((object)p != null)
            {
                p.children[p.children.IndexOf(old)] = nt;
                nt.parentTr = p;
            }
            foreach (Transform child in old.children)
            {
                child.parentTr = nt;
                nt.children.Add(child);
            }
            old.children.Clear();
            old.parentTr = null;
            go.components[go.components.IndexOf(old)] = nt;
            go.tr = nt;
            old.isDestroyed = true;
        }

        // ================= destroy =================

        internal static void ScheduleDestroy(Object obj, float t)
        {
            pendingDestroys.Add(new PendingDestroy { target = obj, due = time + Math.Max(0f, t) });
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the game object instead.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                obj.isDestroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = Subtree(go);
            go.beingDestroyed = true;
            if (!go.isTemplate)
            {
                RefreshActivation(go);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.awoken && !mb.isDestroyed)
                        {
                            CallMessage(mb, "OnDestroy");
                        }
                    }
                }
            }
            foreach (GameObject g in Subtree(go).Union(all))
            {
                foreach (Component c in g.components.ToArray())
                {
                    CleanupComponent(c);
                }
                g.isDestroyed = true;
                live.Remove(g);
            }
            go.tr.AttachRaw(null, -1);
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.enabledState)
                {
                    DisableBehaviour(mb);
                }
                if (mb.awoken && !mb.go.isTemplate)
                {
                    CallMessage(mb, "OnDestroy");
                }
            }
            CleanupComponent(c);
            c.go.components.Remove(c);
        }

        private static void CleanupComponent(Component c, bool destroy = true)
        {
            if (c is MonoBehaviour mb)
            {
                StopAllCoroutinesOf(mb);
                CancelInvoke(mb, null);
                mb.enabledState = false;
                if (mb.inUpdateList)
                {
                    updateList.Remove(mb);
                    mb.inUpdateList = false;
                }
            }
            c.isDestroyed |= destroy;
        }

        // ================= invoke =================

        internal static void ScheduleInvoke(MonoBehaviour mb, string methodName, float delay, float repeatRate)
        {
            if (!Object.IsAlive(mb) || string.IsNullOrEmpty(methodName))
            {
                return;
            }
            invokes.Add(new InvokeEntry
            {
                owner = mb,
                methodName = methodName,
                due = time + Math.Max(0f, delay),
                rate = repeatRate,
                seq = ++invokeSeq,
                scheduledFrame = frame
            });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string methodName)
        {
            foreach (InvokeEntry e in invokes)
            {
                if (ReferenceEquals(e.owner, mb) && (methodName == null || e.methodName == methodName))
                {
                    e.cancelled = true;
                }
            }
            if (!inFrame)
            {
                invokes.RemoveAll(e => e.cancelled);
            }
        }

        // ================= coroutines =================

        internal static IEnumerator CallCoroutineMethod(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo m = null;
            for (Type cur = mb.GetType(); cur != null && m == null && cur != typeof(MonoBehaviour); cur = cur.BaseType)
            {
                foreach (MethodInfo candidate in cur.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (candidate.Name == methodName && typeof(IEnumerator).IsAssignableFrom(candidate.ReturnType)
                        && candidate.GetParameters().Length == (value == null ? 0 : 1))
                    {
                        m = candidate;
                        break;
                    }
                }
            }
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started on " + mb.GetType().Name + ".");
                return null;
            }
            // Exceptions from the call itself (not from the iterator) go to the caller, as with a direct call.
            try
            {
                return (IEnumerator)m.Invoke(mb, value == null ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                return null;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("StartCoroutine: routine is null");
            }
            if (!Object.IsAlive(mb) || mb.go.isTemplate || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(mb, routine, methodName);
            mb.coroutines.Add(co);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        /// <summary>
        /// Runs the coroutine until its next yield. A yielded IEnumerator (also a CustomYieldInstruction) runs nested
        /// at once; a yielded Coroutine is waited for (the waiter resumes as soon as it ends); anything else that is
        /// not a known instruction waits one frame, as in Unity.
        /// </summary>
        private static void Step(Coroutine co)
        {
            co.lastStepFrame = frame;
            co.wait = Coroutine.Wait.None;
            while (!co.finished)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    Finish(co, true);
                    return;
                }
                if (co.finished)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co, true);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                switch (y)
                {
                    case null:
                        co.wait = Coroutine.Wait.NextFrame;
                        return;
                    case WaitForSeconds w:
                        co.wait = Coroutine.Wait.Seconds;
                        co.waitUntil = time + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.wait = Coroutine.Wait.EndOfFrame;
                        return;
                    case Coroutine other:
                        if (other.finished || ReferenceEquals(other, co))
                        {
                            continue;
                        }
                        co.wait = Coroutine.Wait.Coroutine;
                        co.waitFor = other;
                        other.waiters.Add(co);
                        return;
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    default:
                        co.wait = Coroutine.Wait.NextFrame;
                        return;
                }
            }
        }

        private static void Finish(Coroutine co, bool completed)
        {
            if (co.finished)
            {
                return;
            }
            co.finished = true;
            co.stack.Clear();
            co.owner.coroutines.Remove(co);
            coroutines.Remove(co);
            if (co.waitFor != null)
            {
                co.waitFor.waiters.Remove(co);
                co.waitFor = null;
            }
            Coroutine[] waiters = co.waiters.ToArray();
            co.waiters.Clear();
            if (!completed)
            {
                return;
            }
            foreach (Coroutine w in waiters)
            {
                if (!w.finished && w.wait == Coroutine.Wait.Coroutine && ReferenceEquals(w.waitFor, co))
                {
                    w.waitFor = null;
                    Step(w);
                }
            }
        }

        internal static void StopCoroutine(Coroutine co)
        {
            Finish(co, false);
        }

        internal static void StopAllCoroutinesOf(MonoBehaviour mb)
        {
            foreach (Coroutine co in mb.coroutines.ToArray())
            {
                Finish(co, false);
            }
        }
    }
}
