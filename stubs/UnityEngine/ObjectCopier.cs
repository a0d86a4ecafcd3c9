// Stand-in for Unity's Instantiate internals (Unity engine): copies a GameObject tree with all its components the
// way Unity's serializer does, remapping references inside the copied tree to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What is copied, per field:
    /// - fields declared in the game's classes: as Unity serializes them: public or [SerializeField], not static,
    ///   readonly or [NonSerialized]; of a type Unity serializes (primitives, enums, strings, UnityEngine.Object
    ///   references, structs, [Serializable] classes, arrays and List&lt;T&gt; of those). Delegates, interfaces,
    ///   dictionaries and other collections are not copied: the copy keeps what its constructor gave.
    /// - fields declared in the stand-ins (Unity's own components: Image, RectTransform, ...): every instance field
    ///   whose type can be copied by the rules above (Unity copies all of a built-in component's state).
    /// References to objects or components inside the copied tree point to their copies; other references are kept.
    /// [Serializable] classes are copied by value (new instances), arrays and lists element by element.
    /// </summary>
    internal static class ObjectCopier
    {
        private const int MaxDepth = 10;
        private static readonly Assembly stubsAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null || original.isDestroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceGo = original as GameObject;
            if ((object)sourceGo == null && original is Component comp)
            {
                sourceGo = comp.go;
            }
            if ((object)sourceGo == null)
            {
                return CloneAsset(original);
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(sourceGo, map);
            copy.objectName = sourceGo.objectName + "(Clone)";

            // Place the copy: under the parent (local values kept, or world values kept when asked), or at the
            // given world position and rotation.
            Vector3 srcPos = sourceGo.tr.position;
            Quaternion srcRot = sourceGo.tr.rotation;
            Vector3 srcScale = sourceGo.tr.lossyScale;
            if ((object)parent != null)
            {
                copy.tr.AttachRaw(parent, -1);
                if (worldPositionStays)
                {
                    copy.tr.position = srcPos;
                    copy.tr.rotation = srcRot;
                    Vector3 ps = parent.lossyScale;
                    copy.tr.localScale = new Vector3(ps.x == 0f ? 0f : srcScale.x / ps.x, ps.y == 0f ? 0f : srcScale.y / ps.y, ps.z == 0f ? 0f : srcScale.z / ps.z);
                }
            }
            if (position.HasValue)
            {
                copy.tr.position = position.Value;
            }
            if (rotation.HasValue)
            {
                copy.tr.rotation = rotation.Value;
            }

            if ((object)parent == null || !parent.go.isTemplate)
            {
                EngineLoop.MakeLive(copy);
                EngineLoop.RefreshActivation(copy);
            }
            return map[original];
        }

        /// <summary>Copies source's tree as an inert template tree (the caller makes it live).</summary>
        internal static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            List<(Object src, Object dst)> pairs = new List<(Object, Object)>();
            foreach (GameObject g in EngineLoop.Subtree(source))
            {
                foreach (Component c in g.components)
                {
                    if (c is ISerializationCallbackReceiver receiver)
                    {
                        try
                        {
                            receiver.OnBeforeSerialize();
                        }
                        catch (Exception e)
                        {
                            EngineLoop.LogException(e);
                        }
                    }
                }
            }
            GameObject root = CopyStructure(source, null, map, pairs);
            foreach ((Object src, Object dst) in pairs)
            {
                CopyFields(src, dst, map, 0);
            }
            foreach ((Object src, Object dst) in pairs)
            {
                if (dst is ISerializationCallbackReceiver receiver)
                {
                    try
                    {
                        receiver.OnAfterDeserialize();
                    }
                    catch (Exception e)
                    {
                        EngineLoop.LogException(e);
                    }
                }
            }
            return root;
        }

        private static GameObject CopyStructure(GameObject src, Transform parentCopy, Dictionary<Object, Object> map, List<(Object, Object)> pairs)
        {
            GameObject dst = new GameObject(src.objectName, true, src.tr.GetType());
            dst.activeSelfFlag = src.activeSelfFlag;
            dst.tag = src.tag;
            dst.layer = src.layer;
            map[src] = dst;
            map[src.tr] = dst.tr;
            pairs.Add((src.tr, dst.tr));
            foreach (Component c in src.components)
            {
                if (c is Transform || c.isDestroyed)
                {
                    continue;
                }
                Component cc = (Component)EngineLoop.CreateInstance(c.GetType());
                cc.go = dst;
                dst.components.Add(cc);
                map[c] = cc;
                pairs.Add((c, cc));
            }
            if ((object)parentCopy != null)
            {
                dst.tr.AttachRaw(parentCopy, -1);
            }
            foreach (Transform child in src.tr.children)
            {
                if (!child.go.isDestroyed)
                {
                    CopyStructure(child.go, dst.tr, map, pairs);
                }
            }
            return dst;
        }

        /// <summary>Instantiate of an asset (ScriptableObject, Material, ...): a new instance with the fields copied.</summary>
        private static Object CloneAsset(Object original)
        {
            Object copy;
            try
            {
                copy = (Object)EngineLoop.CreateInstance(original.GetType());
            }
            catch (MissingMethodException)
            {
                copy = original.ShallowCopy();
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            map[original] = copy;
            if (original is ISerializationCallbackReceiver before)
            {
                before.OnBeforeSerialize();
            }
            CopyFields(original, copy, map, 0);
            copy.objectName = original.objectName + "(Clone)";
            if (copy is ISerializationCallbackReceiver after)
            {
                after.OnAfterDeserialize();
            }
            return copy;
        }

        // ---- field copying ----

        private static bool IsCoreType(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(GameObject);
        }

        private static FieldInfo[] CopiedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached))
            {
                return cached;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type cur = type; cur != null && cur != typeof(object); cur = cur.BaseType)
            {
                if (IsCoreType(cur))
                {
                    continue;
                }
                bool stubs = cur.Assembly == stubsAssembly;
                foreach (FieldInfo f in cur.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (!stubs && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))))
                    {
                        continue;
                    }
                    if (!IsCopyableType(f.FieldType, 0))
                    {
                        continue;
                    }
                    list.Add(f);
                }
            }
            FieldInfo[] result = list.ToArray();
            fieldCache[type] = result;
            return result;
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            if (src is Object so && dst is Object dobj)
            {
                dobj.objectName = so.objectName;
                if (src is Behaviour sb && dst is Behaviour db)
                {
                    db.enabledFlag = sb.enabledFlag;
                }
                if (src is Transform st && dst is Transform dt)
                {
                    dt.localPositionValue = st.localPositionValue;
                    dt.localRotationValue = st.localRotationValue;
                    dt.localScaleValue = st.localScaleValue;
                }
            }
            foreach (FieldInfo f in CopiedFields(src.GetType()))
            {
                object value = f.GetValue(src);
                if (TryCopyValue(value, f.FieldType, map, depth, out object copied))
                {
                    f.SetValue(dst, copied);
                }
            }
        }

        private static bool IsSystemCollection(Type t)
        {
            return t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal);
        }

        /// <summary>Whether a field of this type is copied at all.</summary>
        private static bool IsCopyableType(Type t, int depth)
        {
            if (depth > 2)
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsByRef)
            {
                return false;
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                // A jagged array such as int[][] passes here, and a List<List<int>> passes the
                // same way below, so this stub copies them element by element; Unity does not
                // serialize nested collections like these.
                return t.GetArrayRank() == 1 && IsCopyableType(t.GetElementType(), depth + 1);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsCopyableType(t.GetGenericArguments()[0], depth + 1);
            }
            if (t.IsValueType)
            {
                // Any struct outside the System namespaces counts as copyable here, with or
                // without [Serializable]; Unity serializes a custom struct only when it is marked
                // [Serializable].
                return !IsSystemCollection(t) || t.IsPrimitive;
            }
            if (t == typeof(object) || t.IsInterface || t.IsAbstract || IsSystemCollection(t))
            {
                return false;
            }
            return t.IsSerializable || t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == stubsAssembly;
        }

        private static bool TryCopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth, out object copied)
        {
            copied = value;
            if (declared.IsPrimitive || declared.IsEnum || declared == typeof(string) || declared == typeof(decimal))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(declared))
            {
                copied = Remap(value as Object, map);
                return true;
            }
            if (!IsCopyableType(declared, 0) || depth > MaxDepth)
            {
                return false;
            }
            // A null array, list or [Serializable] class value stays null in the copy here;
            // Unity's serializer has no null for these, so a clone made by Unity gets an empty
            // array or list, or a new instance of the class.
            if (value == null)
            {
                return true;
            }
            if (declared.IsArray)
            {
                Type elem = declared.GetElementType();
                Array src = (Array)value;
                Array dst = Array.CreateInstance(elem, src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    if (TryCopyValue(src.GetValue(i), elem, map, depth + 1, out object e))
                    {
                        dst.SetValue(e, i);
                    }
                }
                copied = dst;
                return true;
            }
            if (declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elem = declared.GetGenericArguments()[0];
                IList src = (IList)value;
                IList dst = (IList)Activator.CreateInstance(declared, src.Count);
                foreach (object item in src)
                {
                    dst.Add(TryCopyValue(item, elem, map, depth + 1, out object e) ? e : null);
                }
                copied = dst;
                return true;
            }
            Type type = value.GetType();
            if (declared.IsValueType)
            {
                // A struct with no reference-type fields is handed back as the same boxed value,
                // so every one of its fields reaches the copy, private and unmarked ones too;
                // Unity copies only a struct's serialized fields.
                if (!HasReferenceFields(type))
                {
                    return true;
                }
                // A boxed struct: copy it field by field so that references inside are remapped.
                object box = value;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!f.FieldType.IsValueType && !f.FieldType.IsPrimitive && f.FieldType != typeof(string))
                    {
                        object fv = f.GetValue(box);
                        if (TryCopyValue(fv, f.FieldType, map, depth + 1, out object e))
                        {
                            f.SetValue(box, e);
                        }
                    }
                }
                copied = box;
                return true;
            }
            // A serializable class: a new instance with its fields copied.
            object instance;
            try
            {
                instance = Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                instance = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            }
            CopyFields(value, instance, map, depth + 1);
            copied = instance;
            return true;
        }

        private static readonly Dictionary<Type, bool> refFieldCache = new Dictionary<Type, bool>();

        private static bool HasReferenceFields(Type structType)
        {
            if (!refFieldCache.TryGetValue(structType, out bool has))
            {
                has = false;
                foreach (FieldInfo f in structType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!f.FieldType.IsValueType && f.FieldType != typeof(string))
                    {
                        has = true;
                    }
                }
                refFieldCache[structType] = has;
            }
            return has;
        }

        private static Object Remap(Object value, Dictionary<Object, Object> map)
        {
            if ((object)value == null)
            {
                return null;
            }
            return map.TryGetValue(value, out Object copy) ? copy : value;
        }
    }
}
