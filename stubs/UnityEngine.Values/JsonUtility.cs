// Stand-in for UnityEngine.JsonUtility (Unity engine), handing on to Newtonsoft.Json with Unity's rules: public
// instance fields and [SerializeField] non-public fields (not properties, not [NonSerialized], not readonly), lists
// replaced rather than appended, ISerializationCallbackReceiver called around (de)serialization, [FormerlySerializedAs]
// names accepted when reading. Types that carry their own [JsonObject] (the stand-in's value types) keep it.
// Fields holding a UnityEngine.Object are written as null and read from {"resource": "Resources/path"} (or a plain
// "Resources/path" string) through Resources.Load; inside a prefab description {"ref": "Child/Path", "component": "Type"}
// names an object or component of the same prefab (see PrefabLoader.cs).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = UnitySerializationResolver.Instance,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            FloatParseHandling = FloatParseHandling.Double,
            Culture = System.Globalization.CultureInfo.InvariantCulture,
        };

        /// For values read into fields (the prefab loader): UnityEngine.Object references at any depth go through
        /// ObjectReferenceConverter, also inside lists and dictionaries that are read as a whole.
        internal static JsonSerializer CreateSerializer()
        {
            JsonSerializer serializer = JsonSerializer.Create(Settings);
            serializer.Converters.Add(new ObjectReferenceConverter());
            return serializer;
        }

        public static string ToJson(object obj) => ToJson(obj, false);

        /// <summary>
        /// Newtonsoft writes whatever it is given, so a bare array or list comes out as a JSON
        /// array here. Unity's JsonUtility only serializes objects and gives "{}" for those.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                FromJsonOverwrite(json, so);
                return so;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            // Unity throws "JSON must represent an object type" when the top-level JSON is not an
            // object. Newtonsoft here reads an array or a plain value into any type it fits.
            return JsonConvert.DeserializeObject(json, type, Settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
        }

        /// Sets the named serialized field of target from a JSON value (used by the prefab loader).
        internal static bool SetMember(object target, string name, JToken value, JsonSerializer serializer)
        {
            Type type = target.GetType();
            FieldInfo field = UnitySerializationResolver.FindSerializedField(type, name);
            if (field != null)
            {
                field.SetValue(target, ReadValue(value, field.FieldType, serializer));
                return true;
            }
            PropertyInfo prop = FindWritableProperty(type, name);
            if (prop != null)
            {
                prop.SetValue(target, ReadValue(value, prop.PropertyType, serializer));
                return true;
            }
            return false;
        }

        private static PropertyInfo FindWritableProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        internal static object ReadValue(JToken value, Type type, JsonSerializer serializer)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                return ObjectReferenceConverter.Resolve(value, type);
            }
            return value.ToObject(type, serializer);
        }
    }

    /// Unity's serialization rules for Newtonsoft (see JsonUtility).
    internal class UnitySerializationResolver : DefaultContractResolver
    {
        public static readonly UnitySerializationResolver Instance = new UnitySerializationResolver();

        private static readonly ObjectReferenceConverter objectConverter = new ObjectReferenceConverter();

        private static bool HasOwnJsonContract(Type type) => type.GetCustomAttribute<JsonContainerAttribute>(true) != null;

        /// Engine base classes (Object, Component, MonoBehaviour...) contribute no serialized fields.
        private static bool IsEngineBase(Type t)
            => t == null || t == typeof(object) || (typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly
                && (t.Namespace == "UnityEngine" || t.Namespace == null) && (t == typeof(Object) || t.Name == "Component"
                || t.Name == "Behaviour" || t.Name == "MonoBehaviour" || t == typeof(ScriptableObject)));

        /// <summary>
        /// Unity also skips fields whose type its serializer cannot handle, such as dictionaries or
        /// custom classes without [Serializable]. Here every non-static, non-readonly, non-delegate
        /// field that is public or marked [SerializeField] passes, and Newtonsoft writes it
        /// whatever its type.
        /// </summary>
        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral) return false;
            if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        internal static List<FieldInfo> SerializedFields(Type type)
        {
            var result = new List<FieldInfo>();
            var chain = new List<Type>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType) chain.Add(t);
            chain.Reverse();
            var names = new HashSet<string>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerializedField(f) && names.Add(f.Name)) result.Add(f);
                }
            }
            return result;
        }

        internal static FieldInfo FindSerializedField(Type type, string name)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                if (f.Name == name) return f;
            }
            foreach (FieldInfo f in SerializedFields(type))
            {
                foreach (FormerlySerializedAsAttribute old in f.GetCustomAttributes<FormerlySerializedAsAttribute>())
                {
                    if (old.oldName == name) return f;
                }
            }
            return null;
        }

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            if (HasOwnJsonContract(objectType)) return base.GetSerializableMembers(objectType);
            return SerializedFields(objectType).ConvertAll(f => (MemberInfo)f);
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            IList<JsonProperty> props = base.CreateProperties(type, memberSerialization);
            if (HasOwnJsonContract(type)) return props;
            var extra = new List<JsonProperty>();
            foreach (JsonProperty p in props)
            {
                var field = p.DeclaringType?.GetField(p.UnderlyingName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field == null) continue;
                foreach (FormerlySerializedAsAttribute old in field.GetCustomAttributes<FormerlySerializedAsAttribute>())
                {
                    JsonProperty alias = base.CreateProperty(field, memberSerialization);
                    alias.PropertyName = old.oldName;
                    alias.Readable = false;
                    alias.Writable = true;
                    alias.ShouldSerialize = _ => false;
                    SetObjectConverters(alias);
                    extra.Add(alias);
                }
            }
            foreach (JsonProperty alias in extra)
            {
                bool clash = false;
                foreach (JsonProperty p in props)
                {
                    if (p.PropertyName == alias.PropertyName) clash = true;
                }
                if (!clash) props.Add(alias);
            }
            return props;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty prop = base.CreateProperty(member, memberSerialization);
            // A null field of a custom class type is written as null here. Unity's serializer does
            // not keep null for such fields and writes a default instance instead.
            if (member is FieldInfo && !HasOwnJsonContract(member.DeclaringType))
            {
                prop.Readable = true;
                prop.Writable = true;
                prop.Ignored = false;
            }
            SetObjectConverters(prop);
            return prop;
        }

        private static void SetObjectConverters(JsonProperty prop)
        {
            Type t = prop.PropertyType;
            if (t == null) return;
            if (typeof(Object).IsAssignableFrom(t))
            {
                prop.Converter = objectConverter;
                return;
            }
            Type element = ElementType(t);
            if (element != null && typeof(Object).IsAssignableFrom(element))
            {
                prop.ItemConverter = objectConverter;
            }
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract contract = base.CreateObjectContract(objectType);
            if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
            {
                contract.OnSerializingCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                contract.OnDeserializedCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
            }
            // Unity makes serialized objects without calling a constructor when there is no parameterless one.
            if (contract.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface && !objectType.IsValueType
                && !HasOwnJsonContract(objectType) && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                contract.DefaultCreatorNonPublic = false;
            }
            return contract;
        }
    }

    /// Reads and writes fields that hold UnityEngine.Object references (see JsonUtility).
    internal class ObjectReferenceConverter : JsonConverter
    {
        /// Set by the prefab loader while it fills a prefab: resolves {"ref": ..., "component": ...}.
        [ThreadStatic] internal static Func<JObject, Type, Object> RefResolver;

        public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            return Resolve(token, objectType);
        }

        internal static Object Resolve(JToken token, Type objectType)
        {
            if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined) return null;
            if (token.Type == JTokenType.String)
            {
                string path = (string)token;
                return string.IsNullOrEmpty(path) ? null : Resources.Load(path, objectType);
            }
            if (token is JObject obj)
            {
                if (obj.TryGetValue("resource", out JToken res))
                {
                    return Resources.Load((string)res, objectType);
                }
                if (obj.ContainsKey("ref"))
                {
                    if (RefResolver == null)
                    {
                        Debug.LogWarning("JsonUtility: {\"ref\": ...} is only meaningful inside a prefab description: " + obj.ToString(Formatting.None));
                        return null;
                    }
                    return RefResolver(obj, objectType);
                }
            }
            return null;
        }

        /// <summary>
        /// Every object reference is written as null here. Unity's JsonUtility writes an
        /// {"instanceID": ...} object for such fields instead.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteNull();
        }
    }
}
