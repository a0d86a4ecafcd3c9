// Stand-in for UnityEngine.Resources (Unity engine): loads assets from the Resources folder beside the program
// (AppContext.BaseDirectory/Resources, where src/Game.csproj copies src/Resources/; `Resources.RootPath` can point
// elsewhere). Paths are relative to that folder, without extension, '/'-separated and matched case-insensitively,
// as in Unity. What a path gives, by requested type:
//   TextAsset          <- <path>.json / .txt / .csv / .bytes / .xml / .yaml / .md file
//   GameObject         <- <path>.json prefab description (PrefabLoader.cs), built once as a template and cached;
//                         a Component type gives that component of the prefab's root
//   ScriptableObject T <- <path>.json read with JsonUtility into a new T (or the type named by a top-level
//                         "$script" key), cached: the same path gives the same object
//   Sprite, Texture2D, Texture, AudioClip, Font, Material, Shader, Mesh, AudioMixer: a blank placeholder named after
//                         the path's last part, made on request (no file needed) and cached
//   anything else, or a missing file: null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] textExtensions = { ".json", ".txt", ".csv", ".bytes", ".xml", ".yaml", ".md", ".html", ".htm" };

        private static string rootPath;
        // lower-case path without extension -> files (full paths) with that stem
        private static Dictionary<string, List<string>> index;
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        private static readonly HashSet<string> prefabsInProgress = new HashSet<string>();

        /// Not Unity API: the folder Resources reads from. Setting it clears what was loaded.
        public static string RootPath
        {
            get => rootPath ?? Path.Combine(AppContext.BaseDirectory, "Resources");
            set
            {
                rootPath = value;
                index = null;
                cache.Clear();
            }
        }

        private static string Normalize(string path)
        {
            if (path == null) return string.Empty;
            path = path.Replace('\\', '/').Trim();
            while (path.StartsWith("/")) path = path.Substring(1);
            while (path.EndsWith("/")) path = path.Substring(0, path.Length - 1);
            return path;
        }

        private static Dictionary<string, List<string>> Index
        {
            get
            {
                if (index != null) return index;
                var result = new Dictionary<string, List<string>>();
                string root = RootPath;
                if (Directory.Exists(root))
                {
                    foreach (string file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
                    {
                        if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                        string rel = Path.GetRelativePath(root, file).Replace('\\', '/');
                        string stem = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length).ToLowerInvariant();
                        if (!result.TryGetValue(stem, out List<string> list))
                        {
                            list = new List<string>();
                            result[stem] = list;
                        }
                        list.Add(file);
                    }
                    foreach (List<string> list in result.Values) list.Sort(StringComparer.Ordinal);
                }
                index = result;
                return index;
            }
        }

        private static string FindFile(string path, params string[] extensions)
        {
            if (!Index.TryGetValue(path.ToLowerInvariant(), out List<string> files)) return null;
            foreach (string ext in extensions)
            {
                foreach (string f in files)
                {
                    if (string.Equals(Path.GetExtension(f), ext, StringComparison.OrdinalIgnoreCase)) return f;
                }
            }
            return null;
        }

        private static string LastPart(string path)
        {
            int slash = path.LastIndexOf('/');
            return slash >= 0 ? path.Substring(slash + 1) : path;
        }

        private static bool IsPlaceholderType(Type type)
            => type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(AudioClip)
               || type == typeof(Font) || type == typeof(Material) || type == typeof(Shader) || type == typeof(Mesh)
               || type == typeof(AudioMixer);

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            path = Normalize(path);
            if (path.Length == 0) return null;
            try
            {
                return LoadNormalized(path, type);
            }
            catch (Exception e) when (e is IOException || e is Newtonsoft.Json.JsonException || e is UnauthorizedAccessException)
            {
                Debug.LogError("Resources.Load(\"" + path + "\", " + type.Name + ") failed: " + e.Message);
                return null;
            }
        }

        private static Object LoadNormalized(string path, Type type)
        {
            if (type == typeof(TextAsset))
            {
                return LoadText(path);
            }
            if (type == typeof(GameObject))
            {
                return LoadPrefab(path);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = LoadPrefab(path);
                return go != null ? go.GetComponent(type) : null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = LoadScriptable(path, type);
                return so != null && type.IsInstanceOfType(so) ? so : null;
            }
            if (IsPlaceholderType(type))
            {
                return LoadPlaceholder(path, type);
            }
            if (type == typeof(Object))
            {
                return LoadAny(path);
            }
            return null;
        }

        /// A file asked for without a type: a prefab description, a described ScriptableObject, else text.
        private static Object LoadAny(string path)
        {
            string json = FindFile(path, ".json");
            if (json != null)
            {
                JToken token = JToken.Parse(File.ReadAllText(json));
                if (token is JObject obj)
                {
                    if (obj.ContainsKey("components") || obj.ContainsKey("children")) return LoadPrefab(path);
                    if (obj.ContainsKey(PrefabLoader.ScriptKey)) return LoadScriptable(path, typeof(ScriptableObject));
                }
            }
            return LoadText(path);
        }

        private static TextAsset LoadText(string path)
        {
            string key = "text:" + path.ToLowerInvariant();
            if (cache.TryGetValue(key, out Object cached) && cached != null) return (TextAsset)cached;
            string file = FindFile(path, textExtensions);
            if (file == null) return null;
            var asset = new TextAsset(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file));
            cache[key] = asset;
            return asset;
        }

        private static GameObject LoadPrefab(string path)
        {
            string key = "prefab:" + path.ToLowerInvariant();
            if (cache.TryGetValue(key, out Object cached) && cached != null) return (GameObject)cached;
            string file = FindFile(path, ".json");
            if (file == null) return null;
            if (!prefabsInProgress.Add(key))
            {
                Debug.LogError("Resources: prefab " + path + " refers to itself through {\"resource\": ...}; use {\"ref\": \"\"} inside a prefab");
                return null;
            }
            try
            {
                GameObject template = PrefabLoader.Build(File.ReadAllText(file), Path.GetFileNameWithoutExtension(file), path);
                if (template != null) cache[key] = template;
                return template;
            }
            finally
            {
                prefabsInProgress.Remove(key);
            }
        }

        private static ScriptableObject LoadScriptable(string path, Type type)
        {
            string key = "asset:" + path.ToLowerInvariant();
            if (cache.TryGetValue(key, out Object cached) && cached != null) return cached as ScriptableObject;
            string file = FindFile(path, ".json");
            if (file == null) return null;
            string text = File.ReadAllText(file);
            Type concrete = type;
            JToken token = JToken.Parse(text);
            if (token is JObject obj && obj.TryGetValue(PrefabLoader.ScriptKey, out JToken script))
            {
                Type named = PrefabLoader.FindType((string)script);
                if (named == null || !typeof(ScriptableObject).IsAssignableFrom(named))
                {
                    Debug.LogError("Resources: " + path + " names an unknown ScriptableObject type '" + script + "'");
                    return null;
                }
                concrete = named;
            }
            if (!type.IsAssignableFrom(concrete)) return null;
            ScriptableObject so = ScriptableObject.CreateWithoutMessages(concrete);
            if (so == null) return null;
            // Cached before it is filled, so assets that name each other resolve to the same objects.
            cache[key] = so;
            JsonUtility.FromJsonOverwrite(text, so);
            so.name = Path.GetFileNameWithoutExtension(file);
            ScriptableObject.SendLoadMessages(so);
            return so;
        }

        /// <summary>
        /// A real image, sound or font file at this path is never read, and the blank placeholder
        /// is returned even when no file exists at all, unlike Unity, which returns the asset's
        /// real data and gives null for a missing path.
        /// </summary>
        private static Object LoadPlaceholder(string path, Type type)
        {
            string key = type.Name + ":" + path.ToLowerInvariant();
            if (cache.TryGetValue(key, out Object cached) && cached != null) return cached;
            string name = LastPart(path);
            Object placeholder;
            if (type == typeof(Sprite)) placeholder = Sprite.Placeholder(name);
            else if (type == typeof(Texture2D) || type == typeof(Texture)) placeholder = new Texture2D(1, 1);
            else if (type == typeof(AudioClip)) placeholder = AudioClip.Create(name, 0, 1, 44100, false);
            else if (type == typeof(Font)) placeholder = new Font(name);
            else if (type == typeof(Material)) placeholder = new Material();
            else if (type == typeof(Shader)) placeholder = new Shader();
            else if (type == typeof(Mesh)) placeholder = new Mesh();
            else placeholder = new AudioMixer();
            placeholder.name = name;
            cache[key] = placeholder;
            return placeholder;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            var result = new T[all.Length];
            for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
            return result;
        }

        /// Every asset of the type in the folder and its sub-folders (or the one at the path), in path order.
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            path = Normalize(path);
            string prefix = path.Length == 0 ? string.Empty : path.ToLowerInvariant() + "/";
            var stems = new List<string>();
            foreach (var pair in Index)
            {
                if (pair.Key == path.ToLowerInvariant() || pair.Key.StartsWith(prefix, StringComparison.Ordinal))
                {
                    // Keep the file's own spelling of the path.
                    string rel = Path.GetRelativePath(RootPath, pair.Value[0]).Replace('\\', '/');
                    stems.Add(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length));
                }
            }
            stems.Sort(StringComparer.Ordinal);
            var result = new List<Object>();
            foreach (string stem in stems)
            {
                // For any placeholder type this stub always returns an empty array, even when the
                // folder holds matching files, unlike Unity, which returns every asset of that
                // type found in the folder.
                if (IsPlaceholderType(type)) continue; // placeholders stand for art files, which are never present
                Object asset = Load(stem, type);
                if (asset != null && type.IsInstanceOfType(asset)) result.Add(asset);
            }
            return result.ToArray();
        }
    }
}
