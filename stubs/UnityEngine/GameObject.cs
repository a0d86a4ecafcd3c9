// Stand-in for UnityEngine.GameObject (Unity engine): an object of the scene (or a template, i.e. a prefab) with
// its Transform and components; SetActive with OnEnable/OnDisable down the tree, component lookups, Find by name
// or path, tags and layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool activeSelfFlag = true;
        /// <summary>Templates (prefabs) are not in the scene: no messages, not found by Find/FindObjectOfType.</summary>
        internal bool isTemplate;
        /// <summary>The activeInHierarchy for which OnEnable/OnDisable were last sent.</summary>
        internal bool activeState;
        /// <summary>Set while being destroyed: the object reads as inactive so OnDisable goes out.</summary>
        internal bool beingDestroyed;
        private string tagValue = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, typeof(Transform))
        {
        }

        internal GameObject(string name, bool template, Type transformType)
        {
            objectName = name;
            isTemplate = template;
            tr = (Transform)EngineLoop.CreateInstance(transformType);
            tr.go = this;
            components.Add(tr);
            if (!template)
            {
                EngineLoop.RegisterLive(this);
                EngineLoop.RefreshActivation(this);
            }
        }

        /// <summary>
        /// Makes an empty template (prefab root): not in the scene, no life-cycle messages. Objects parented under a
        /// template and components added to one are template parts too; Instantiate makes live copies.
        /// </summary>
        internal static GameObject CreateTemplate(string name)
        {
            return new GameObject(name, true, typeof(Transform));
        }

        /// <summary>Makes an empty template object under a template parent (or a template root when parent is null).</summary>
        internal static GameObject CreateTemplate(string name, Transform parent)
        {
            GameObject go = new GameObject(name, true, typeof(Transform));
            if ((object)parent != null)
            {
                go.tr.SetParent(parent, false);
            }
            return go;
        }

        public Transform transform
        {
            get { return tr; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return tagValue; }
            set { tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public int layer { get; set; }

        /// <summary>The active scene for scene objects; an invalid scene for templates (prefab assets), as in Unity.</summary>
        public UnityEngine.SceneManagement.Scene scene
        {
            get { return isTemplate ? default(UnityEngine.SceneManagement.Scene) : UnityEngine.SceneManagement.SceneManager.GetActiveScene(); }
        }

        public bool CompareTag(string tag)
        {
            return tagValue == tag;
        }

        public bool activeSelf
        {
            get { return activeSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                GameObject cur = this;
                while ((object)cur != null)
                {
                    if (!cur.activeSelfFlag || cur.isDestroyed || cur.beingDestroyed)
                    {
                        return false;
                    }
                    Transform p = cur.tr.parentTr;
                    cur = (object)p == null ? null : p.go;
                }
                return true;
            }
        }

        /// <summary>Sets activeSelf; on a live object OnEnable/OnDisable (and a first Awake) go to every object whose
        /// activeInHierarchy changes, and deactivated objects' coroutines stop, as in Unity.</summary>
        public void SetActive(bool value)
        {
            if (isDestroyed || activeSelfFlag == value)
            {
                return;
            }
            activeSelfFlag = value;
            if (!isTemplate)
            {
                EngineLoop.RefreshActivation(this);
            }
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return EngineLoop.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.isDestroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.isDestroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in components)
            {
                if (c is T t && !c.isDestroyed)
                {
                    results.Add(t);
                }
            }
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(this, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(this, includeInactive, list, false);
            return list.ToArray();
        }

        /// <summary>Depth-first, the object itself first, as Unity orders them.</summary>
        private static bool CollectInChildren<T>(GameObject go, bool includeInactive, List<T> results, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in go.components)
            {
                if (c is T t && !c.isDestroyed)
                {
                    results.Add(t);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in go.tr.children.ToArray())
            {
                if (CollectInChildren(child.go, includeInactive, results, firstOnly))
                {
                    return true;
                }
            }
            return false;
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform cur = tr; (object)cur != null; cur = cur.parentTr)
            {
                if (!includeInactive && !cur.go.activeInHierarchy)
                {
                    continue;
                }
                T found = cur.go.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            GetComponentsInParent(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            for (Transform cur = tr; (object)cur != null; cur = cur.parentTr)
            {
                if (!includeInactive && !cur.go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in cur.go.components)
                {
                    if (c is T t && !c.isDestroyed)
                    {
                        results.Add(t);
                    }
                }
            }
        }

        // ---- finding scene objects ----

        /// <summary>
        /// The first active scene object with that name. A name with '/' is a path: the object's names up its
        /// parents must end with it (a leading '/' anchors the path at a root object).
        /// </summary>
        public static GameObject Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            bool anchored = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (MatchesPath(go, parts, anchored))
                {
                    return go;
                }
            }
            return null;
        }

        private static bool MatchesPath(GameObject go, string[] parts, bool anchored)
        {
            Transform cur = go.tr;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if ((object)cur == null || cur.go.objectName != parts[i])
                {
                    return false;
                }
                cur = cur.parentTr;
            }
            return !anchored || (object)cur == null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                if (go.activeInHierarchy && go.tagValue == tag)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }
    }
}
