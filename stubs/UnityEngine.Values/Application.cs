// Stand-in for UnityEngine.Application (Unity engine): paths, run flags and Quit for a
// standalone run. persistentDataPath is $GAME_DATA_PATH when set, else ~/.local/share/village-game (created on use);
// dataPath is its "Data" sub-folder. Quit sends OnApplicationQuit to the active behaviours, then
// calls `Application.QuitHook` if the host or a test set one, else ends the process.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public const string DataPathVariable = "GAME_DATA_PATH";

        /// Not Unity API: when set, Quit calls this (with the exit code) instead of ending the process.
        public static Action<int> QuitHook;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(DataPathVariable);
                if (string.IsNullOrEmpty(path))
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    path = Path.Combine(home, ".local", "share", "village-game");
                }
                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath
        {
            get
            {
                string path = Path.Combine(persistentDataPath, "Data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool isEditor => false;
        public static bool isPlaying => true;

        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        public static void Quit() => Quit(0);

        public static void Quit(int exitCode)
        {
            // As in Unity, every behaviour of the active objects gets OnApplicationQuit first.
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                if (Object.IsAlive(go) && go.activeInHierarchy)
                {
                    foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                    {
                        EngineLoop.CallMessage(mb, "OnApplicationQuit");
                    }
                }
            }
            if (QuitHook != null)
            {
                QuitHook(exitCode);
                return;
            }
            Console.Out.Flush();
            Environment.Exit(exitCode);
        }
    }
}
