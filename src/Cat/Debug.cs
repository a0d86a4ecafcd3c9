using UnityEngine;

namespace Cat
{
    /// <summary>
    /// The studio's logger: the same calls as UnityEngine.Debug, written through it, plus LogIf for
    /// verbose switches. Files that import both Cat and UnityEngine pick one with a using alias.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            UnityEngine.Debug.Log(message);
        }

        public static void LogWarning(object message)
        {
            UnityEngine.Debug.LogWarning(message);
        }

        public static void LogError(object message)
        {
            UnityEngine.Debug.LogError(message);
        }

        public static void LogError(object message, Object context)
        {
            UnityEngine.Debug.LogError(message, context);
        }

        /// <summary>
        /// Logs only when the condition (usually a verbose flag) is on.
        /// </summary>
        public static void LogIf(bool condition, object message)
        {
            if (condition)
            {
                UnityEngine.Debug.Log(message);
            }
        }

        /// <summary>
        /// Logs the message as a failed assertion when the condition is false; the run goes on.
        /// </summary>
        public static void Assert(bool condition, object message)
        {
            UnityEngine.Debug.Assert(condition, message);
        }
    }
}
