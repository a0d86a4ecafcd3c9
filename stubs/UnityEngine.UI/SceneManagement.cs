// Stand-in for UnityEngine.SceneManagement (Unity engine): one scene, the one the host builds.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene : IEquatable<Scene>
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get; internal set; }

        public bool IsValid()
        {
            return !string.IsNullOrEmpty(name);
        }

        public bool Equals(Scene other) { return name == other.name && buildIndex == other.buildIndex; }
        public override bool Equals(object obj) { return obj is Scene other && Equals(other); }
        public override int GetHashCode() { return (name ?? string.Empty).GetHashCode() ^ buildIndex; }
    }

    /// <summary>
    /// Scenes are not written: the host (or the game's start) builds the objects of the one active scene.
    /// </summary>
    public static class SceneManager
    {
        private static Scene active = new Scene { name = "Main", buildIndex = 0, isLoaded = true };

        public static Scene GetActiveScene()
        {
            return active;
        }
    }
}
