// Stand-in for UnityEngine.SceneManagement (Unity engine): one scene, the one the host builds; loading a scene by name makes it the active one and raises sceneLoaded.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get; internal set; }
        public string path { get { return name; } }

        public bool IsValid()
        {
            return !string.IsNullOrEmpty(name);
        }

        public bool Equals(Scene other) { return name == other.name && buildIndex == other.buildIndex; }
        public override bool Equals(object obj) { return obj is Scene other && Equals(other); }
        public override int GetHashCode() { return (name ?? string.Empty).GetHashCode() ^ buildIndex; }
        public static bool operator ==(Scene a, Scene b) { return a.Equals(b); }
        public static bool operator !=(Scene a, Scene b) { return !a.Equals(b); }
    }

    /// <summary>
    /// Scenes are not written: the host (or the game's start) builds the objects. LoadScene (single) destroys the
    /// scene's root objects not kept by DontDestroyOnLoad, marks the named scene active and raises sceneLoaded,
    /// which the host may answer by building it.
    /// </summary>
    public static class SceneManager
    {
        private static Scene active = new Scene { name = "Main", buildIndex = 0, isLoaded = true };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount
        {
            get { return 1; }
        }

        public static int sceneCountInBuildSettings
        {
            get { return 1; }
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static Scene GetSceneAt(int index)
        {
            if (index != 0)
            {
                throw new ArgumentException("Index out of range: " + index);
            }
            return active;
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid())
            {
                return false;
            }
            Scene old = active;
            active = scene;
            if (activeSceneChanged != null && old != scene)
            {
                activeSceneChanged(old, scene);
            }
            return true;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Scene old = active;
            Scene scene = new Scene { name = sceneName, buildIndex = sceneName == old.name ? old.buildIndex : 0, isLoaded = true };
            if (mode == LoadSceneMode.Single)
            {
                EngineLoop.UnloadSceneObjects();
                if (sceneUnloaded != null)
                {
                    sceneUnloaded(old);
                }
            }
            active = scene;
            if (sceneLoaded != null)
            {
                sceneLoaded(scene, mode);
            }
            if (activeSceneChanged != null && old != scene)
            {
                activeSceneChanged(old, scene);
            }
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex == active.buildIndex ? active.name : "Scene" + sceneBuildIndex, LoadSceneMode.Single);
        }
    }
}
