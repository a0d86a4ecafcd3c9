// Stand-in for UnityEngine.ScriptableObject (Unity engine): a data object that is not on a GameObject.
// CreateInstance makes one and sends Awake and OnEnable (found by name, as Unity does); Resources fills one from JSON
// first and then sends them.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject()
        {
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = CreateWithoutMessages(type);
            if (so == null) return null;
            SendLoadMessages(so);
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        internal static ScriptableObject CreateWithoutMessages(Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (type.IsAbstract || type.ContainsGenericParameters)
            {
                Debug.LogError("Instance of " + type.Name + " couldn't be created because it is abstract or generic.");
                return null;
            }
            // Unity creates the object without calling a constructor that takes arguments.
            var so = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? (ScriptableObject)Activator.CreateInstance(type, true)
                : (ScriptableObject)RuntimeHelpers.GetUninitializedObject(type);
            so.name = string.Empty;
            return so;
        }

        internal static void SendLoadMessages(ScriptableObject so)
        {
            Invoke(so, "Awake");
            Invoke(so, "OnEnable");
        }

        private static void Invoke(object target, string message)
        {
            for (Type t = target.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (m != null)
                {
                    m.Invoke(target, null);
                    return;
                }
            }
        }
    }
}
