// Stand-in for CI.QuickSave (QuickSave package): each root is one JSON file, <persistentDataPath>/QuickSave/<root>.json,
// holding key -> value, written and read through Newtonsoft.Json. Unity value types (Vector3, Color, ...) are
// written as their fields only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace CI.QuickSave
{
    public class QuickSaveException : Exception
    {
        public QuickSaveException(string message) : base(message)
        {
        }

        public QuickSaveException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public static class QuickSaveRoot
    {
        public static bool Exists(string root)
        {
            return File.Exists(QuickSaveStore.PathOf(root));
        }

        public static void Delete(string root)
        {
            string path = QuickSaveStore.PathOf(root);
            if (File.Exists(path))
                File.Delete(path);
        }
    }

    public class QuickSaveWriter
    {
        private readonly string root;
        private readonly JObject items;

        private QuickSaveWriter(string root, JObject items)
        {
            this.root = root;
            this.items = items;
        }

        /// <summary>A writer over the root's current keys; nothing reaches the file before Commit.</summary>
        public static QuickSaveWriter Create(string root)
        {
            return new QuickSaveWriter(root, QuickSaveStore.Load(root) ?? new JObject());
        }

        public QuickSaveWriter Write<T>(string key, T value)
        {
            items[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value, QuickSaveStore.Serializer);
            return this;
        }

        public void Commit()
        {
            QuickSaveStore.Save(root, items);
        }
    }

    public class QuickSaveReader
    {
        private readonly JObject items;

        private QuickSaveReader(JObject items)
        {
            this.items = items;
        }

        /// <summary>A reader over the root's keys; throws QuickSaveException when the root was never written.</summary>
        public static QuickSaveReader Create(string root)
        {
            JObject items = QuickSaveStore.Load(root);
            if (items == null)
                throw new QuickSaveException("QuickSave root does not exist: " + root);
            return new QuickSaveReader(items);
        }

        public T Read<T>(string key)
        {
            if (!items.TryGetValue(key, out JToken token))
                throw new QuickSaveException("Key does not exist: " + key);
            try
            {
                return token.ToObject<T>(QuickSaveStore.Serializer);
            }
            catch (JsonException e)
            {
                throw new QuickSaveException("Key " + key + " cannot be read as " + typeof(T).Name, e);
            }
        }

        public bool TryRead<T>(string key, out T result)
        {
            result = default(T);
            if (!items.ContainsKey(key))
                return false;
            try
            {
                result = Read<T>(key);
                return true;
            }
            catch (QuickSaveException)
            {
                return false;
            }
        }

        public bool Exists(string key)
        {
            return items.ContainsKey(key);
        }
    }

    internal static class QuickSaveStore
    {
        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        });

        internal static string PathOf(string root)
        {
            return Path.Combine(Application.persistentDataPath, "QuickSave", root + ".json");
        }

        internal static JObject Load(string root)
        {
            string path = PathOf(root);
            if (!File.Exists(path))
                return null;
            try
            {
                return JObject.Parse(File.ReadAllText(path));
            }
            catch (JsonException e)
            {
                throw new QuickSaveException("QuickSave root is not valid JSON: " + root, e);
            }
        }

        internal static void Save(string root, JObject items)
        {
            string path = PathOf(root);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temp = path + ".tmp";
            File.WriteAllText(temp, items.ToString(Formatting.Indented));
            File.Move(temp, path, true);
        }

        /// <summary>Unity's value types (Vector3.normalized returns another Vector3...) are written as fields only.</summary>
        private class UnityFieldsResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                IList<JsonProperty> properties = base.CreateProperties(type, memberSerialization);
                if (type.Namespace != null && type.Namespace.StartsWith("UnityEngine") && type.IsValueType)
                {
                    var fields = new List<JsonProperty>();
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                    {
                        JsonProperty property = CreateProperty(field, memberSerialization);
                        property.Readable = true;
                        property.Writable = true;
                        fields.Add(property);
                    }
                    return fields;
                }
                return properties;
            }
        }
    }
}
