// Stand-in for Unity's prefab assets (Unity engine): builds a template GameObject tree from a JSON description, for
// Resources.Load<GameObject>. Instantiate (CORE) copies such a template into the scene.
//
// PREFAB JSON FORMAT (src/Resources/<path>.json)
//   {
//     "name": "Root",                  // optional for the root: the root takes the file's name, as in Unity
//     "active": true,                  // optional, default true (GameObject.SetActive)
//     "tag": "Untagged", "layer": 0,   // optional
//     "components": [                  // in order; each is added with AddComponent(type)
//       { "type": "SomeComponent",     // class name: game types in the global namespace, Unity types by simple
//                                      // name ("Image", "RectTransform"), or a full name ("UnityEngine.UI.Image")
//         "fields": {                  // serialized fields (public or [SerializeField]); when no field has the
//                                      // name, a public settable property (localPosition, sizeDelta, enabled...)
//           "speed": 2.5, "label": "text", "tint": {"r":1,"g":0,"b":0,"a":1}, "offset": {"x":1,"y":2,"z":0},
//           "items": [1, 2, 3], "data": { ...nested [Serializable] object... },
//           "target":   {"ref": "Child/Grandchild"},                    // object of this prefab, by path from the
//                                                                        // root ("" or "." = the root itself)
//           "button":   {"ref": "Child", "component": "Button"},         // a component on that object (without
//                                                                        // "component", the field's type decides)
//           "icon":     {"resource": "Sprites/Foo"},                     // an asset, by Resources path
//           "icons":    [{"resource": "Sprites/A"}, {"ref": "B", "component": "Image"}]   // lists element-wise
//         } }
//     ],
//     "children": [ { ...same shape, "name" required... } ]
//   }
// A "RectTransform" (or other Transform type) entry replaces the object's Transform before the object is parented;
// a "Transform" entry just sets fields/properties on the existing transform. References may appear anywhere inside
// field values (also in nested objects and lists). Building runs in three passes: objects and parenting, then
// components, then field values (parents before children, so layout-dependent values see their parent).
// A ScriptableObject description (Resources.Load<T> of a non-prefab type) is a plain JsonUtility object; a top-level
// "$script": "TypeName" names its concrete class when the requested type is abstract.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class PrefabLoader
    {
        internal const string ScriptKey = "$script";

        private class Node
        {
            public JObject json;
            public GameObject go;
            public string path;
            public readonly List<Node> children = new List<Node>();
            public readonly List<KeyValuePair<JObject, Component>> components = new List<KeyValuePair<JObject, Component>>();
        }

        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        /// Builds the template described by json; name is the root's name, path the Resources path (for messages).
        internal static GameObject Build(string json, string name, string path)
        {
            JObject rootJson = JObject.Parse(json);
            var byPath = new Dictionary<string, GameObject>(StringComparer.Ordinal);
            Node root = CreateObjects(rootJson, null, name, string.Empty, byPath, path);

            var order = new List<Node>();
            Collect(root, order);

            // Pass 2: components.
            foreach (Node node in order)
            {
                if (!(node.json["components"] is JArray comps)) continue;
                foreach (JToken c in comps)
                {
                    if (!(c is JObject cj)) continue;
                    Type type = ComponentType(cj, path);
                    if (type == null) continue;
                    Component component;
                    if (typeof(Transform).IsAssignableFrom(type))
                    {
                        component = node.go.GetComponent(type);
                    }
                    else
                    {
                        component = node.go.AddComponent(type);
                    }
                    if (component == null)
                    {
                        Debug.LogError("Prefab " + path + ": could not add " + type.Name + " to " + node.path);
                        continue;
                    }
                    node.components.Add(new KeyValuePair<JObject, Component>(cj, component));
                }
            }

            // Pass 3: field values, with references resolved inside this prefab.
            Func<JObject, Type, Object> previous = ObjectReferenceConverter.RefResolver;
            ObjectReferenceConverter.RefResolver = (r, t) => ResolveRef(r, t, byPath, path);
            try
            {
                JsonSerializer serializer = JsonUtility.CreateSerializer();
                foreach (Node node in order)
                {
                    foreach (var pair in node.components)
                    {
                        if (!(pair.Key["fields"] is JObject fields)) continue;
                        foreach (JProperty f in fields.Properties())
                        {
                            try
                            {
                                if (!JsonUtility.SetMember(pair.Value, f.Name, f.Value, serializer))
                                {
                                    Debug.LogWarning("Prefab " + path + ": " + pair.Value.GetType().Name + " on '" + node.path + "' has no field '" + f.Name + "'");
                                }
                            }
                            catch (Exception e) when (e is JsonException || e is ArgumentException || e is InvalidCastException || e is FormatException || e is TargetInvocationException)
                            {
                                Debug.LogError("Prefab " + path + ": cannot set " + pair.Value.GetType().Name + "." + f.Name + " on '" + node.path + "': " + e.Message);
                            }
                        }
                    }
                }
            }
            finally
            {
                ObjectReferenceConverter.RefResolver = previous;
            }

            // Activity last: inactive objects stay inactive in the copies.
            foreach (Node node in order)
            {
                JToken active = node.json["active"];
                if (active != null && active.Type == JTokenType.Boolean && !(bool)active) node.go.SetActive(false);
            }
            return root.go;
        }

        private static void Collect(Node node, List<Node> order)
        {
            order.Add(node);
            foreach (Node child in node.children) Collect(child, order);
        }

        private static Node CreateObjects(JObject json, Node parent, string name, string relPath, Dictionary<string, GameObject> byPath, string assetPath)
        {
            // A Transform subclass (RectTransform) among the components becomes the object's transform.
            Type transformType = typeof(Transform);
            if (json["components"] is JArray comps)
            {
                foreach (JToken c in comps)
                {
                    if (!(c is JObject cj)) continue;
                    Type type = FindType((string)cj["type"]);
                    if (type != null && typeof(Transform).IsAssignableFrom(type) && type != typeof(Transform)) transformType = type;
                }
            }
            GameObject go;
            if (transformType == typeof(Transform))
            {
                go = parent == null ? GameObject.CreateTemplate(name) : GameObject.CreateTemplate(name, parent.go.transform);
            }
            else
            {
                // CORE's template constructor with the transform type (as Unity gives UI objects a RectTransform).
                go = new GameObject(name, true, transformType);
                if (parent != null) go.transform.SetParent(parent.go.transform, false);
            }
            var node = new Node { json = json, go = go, path = relPath };

            if (json["tag"] is JValue tag && tag.Type == JTokenType.String) go.tag = (string)tag;
            if (json["layer"] is JValue layer && layer.Type == JTokenType.Integer) go.layer = (int)layer;
            if (!byPath.ContainsKey(relPath)) byPath[relPath] = go;

            if (json["children"] is JArray children)
            {
                foreach (JToken c in children)
                {
                    if (!(c is JObject cj)) continue;
                    string childName = (string)cj["name"] ?? "GameObject";
                    string childPath = relPath.Length == 0 ? childName : relPath + "/" + childName;
                    node.children.Add(CreateObjects(cj, node, childName, childPath, byPath, assetPath));
                }
            }
            return node;
        }

        private static Type ComponentType(JObject component, string assetPath)
        {
            string typeName = (string)component["type"];
            Type type = typeName == null ? null : FindType(typeName);
            if (type == null || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("Prefab " + assetPath + ": unknown component type '" + typeName + "'");
                return null;
            }
            return type;
        }

        private static Object ResolveRef(JObject reference, Type fieldType, Dictionary<string, GameObject> byPath, string assetPath)
        {
            string refPath = ((string)reference["ref"] ?? string.Empty).Trim('/');
            if (refPath == ".") refPath = string.Empty;
            if (!byPath.TryGetValue(refPath, out GameObject go))
            {
                Debug.LogError("Prefab " + assetPath + ": no object at '" + refPath + "'");
                return null;
            }
            string componentName = (string)reference["component"];
            if (componentName != null)
            {
                Type ct = FindType(componentName);
                if (ct == null)
                {
                    Debug.LogError("Prefab " + assetPath + ": unknown component type '" + componentName + "'");
                    return null;
                }
                Component comp = go.GetComponent(ct);
                if (comp == null) Debug.LogError("Prefab " + assetPath + ": '" + refPath + "' has no " + componentName);
                return comp;
            }
            if (fieldType == typeof(GameObject) || fieldType == typeof(Object) || !typeof(Component).IsAssignableFrom(fieldType))
            {
                return go;
            }
            Component c = go.GetComponent(fieldType);
            if (c == null) Debug.LogError("Prefab " + assetPath + ": '" + refPath + "' has no " + fieldType.Name);
            return c;
        }

        /// A type by full name, else by simple name: the global namespace first, then UnityEngine*, then any.
        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (typeCache)
            {
                if (typeCache.TryGetValue(name, out Type cached)) return cached;
            }
            Type byFull = null, globalType = null, unityType = null, anyType = null;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, t => t != null);
                }
                foreach (Type t in types)
                {
                    if (t.IsGenericTypeDefinition) continue;
                    if (t.FullName == name)
                    {
                        byFull = t;
                        break;
                    }
                    if (t.Name != name) continue;
                    if (t.Namespace == null && !t.IsNested) globalType = globalType ?? t;
                    else if (t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal)) unityType = unityType ?? t;
                    else anyType = anyType ?? t;
                }
                if (byFull != null) break;
            }
            Type found = byFull ?? globalType ?? unityType ?? anyType;
            if (found != null)
            {
                lock (typeCache)
                {
                    typeCache[name] = found;
                }
            }
            return found;
        }
    }
}
