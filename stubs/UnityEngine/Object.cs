// Stand-in for UnityEngine.Object (Unity engine): base of every engine object; name, instance id, Instantiate,
// Destroy (end of frame), DestroyImmediate, FindObjectOfType(s), DontDestroyOnLoad and Unity's null semantics
// (a destroyed object compares equal to null and converts to false).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId;

        private int instanceId;
        internal string objectName;
        internal bool isDestroyed;
        internal bool dontDestroyOnLoad;

        public Object()
        {
            instanceId = ++nextInstanceId;
        }

        /// <summary>A component shares its GameObject's name, as in Unity.</summary>
        public string name
        {
            get
            {
                if (this is Component c && (object)c.go != null)
                {
                    return c.go.objectName ?? "";
                }
                return objectName ?? "";
            }
            set
            {
                if (this is Component c && (object)c.go != null)
                {
                    c.go.objectName = value;
                    return;
                }
                objectName = value;
            }
        }

        /// <summary>A shallow copy with its own instance id (for assets without a parameterless constructor).</summary>
        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.instanceId = ++nextInstanceId;
            copy.isDestroyed = false;
            copy.dontDestroyOnLoad = false;
            return copy;
        }

        internal static bool IsAlive(Object o)
        {
            return (object)o != null && !o.isDestroyed;
        }

        // ---- Unity null semantics ----

        private static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = (object)lhs == null;
            bool rhsNull = (object)rhs == null;
            if (lhsNull && rhsNull) return true;
            if (rhsNull) return lhs.isDestroyed;
            if (lhsNull) return rhs.isDestroyed;
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return IsAlive(exists);
        }

        public override bool Equals(object other)
        {
            Object rhs = other as Object;
            if ((object)rhs == null && other != null)
            {
                return false;
            }
            return CompareBaseObjects(this, rhs);
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)ObjectCopier.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)ObjectCopier.Instantiate(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)ObjectCopier.Instantiate(original, parent, worldPositionStays, null, null);
        }

        // ---- Destroy ----

        /// <summary>Destroys the object at the end of the current frame (the next frame's end when called between frames).</summary>
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>Destroys the object once t seconds of game time have passed, at the end of that frame.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj))
            {
                return;
            }
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineLoop.DestroyNow(obj);
        }

        /// <summary>
        /// The allowDestroyingAssets argument is ignored in this stub, so both overloads go the
        /// same way to EngineLoop.DestroyNow; Unity refuses to destroy an asset unless this
        /// argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            EngineLoop.DestroyNow(obj);
        }

        /// <summary>Keeps the object's root GameObject alive when a scene is unloaded.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            if (!IsAlive(target))
            {
                return;
            }
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component c)
            {
                go = c.go;
            }
            if ((object)go == null)
            {
                target.dontDestroyOnLoad = true;
                return;
            }
            Transform root = go.transform.root;
            root.go.dontDestroyOnLoad = true;
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T), false);
        }

        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            List<Object> found = EngineLoop.FindObjects(type, includeInactive, true);
            return found.Count > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>(false);
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<Object> found = EngineLoop.FindObjects(typeof(T), includeInactive, false);
            T[] result = new T[found.Count];
            for (int i = 0; i < found.Count; i++)
            {
                result[i] = (T)found[i];
            }
            return result;
        }
    }
}
