// Stand-in for UnityEngine.Debug, LogType and the logger (Unity engine): messages go to standard output (Log) and
// standard error (warnings, errors, exceptions, failed asserts).
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public class Logger
    {
        public void Log(LogType logType, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (logType == LogType.Log)
            {
                Console.Out.WriteLine(text);
            }
            else
            {
                Console.Error.WriteLine(Prefix(logType) + text);
            }
        }

        private static string Prefix(LogType type)
        {
            switch (type)
            {
                case LogType.Warning: return "Warning: ";
                case LogType.Assert: return "Assertion failed: ";
                case LogType.Exception: return "Exception: ";
                default: return "Error: ";
            }
        }
    }

    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger();

        public static void Log(object message) => unityLogger.Log(LogType.Log, message);
        /// <summary>
        /// The context object is ignored here. Unity uses it to select that object in the editor
        /// when the message is clicked.
        /// </summary>
        public static void Log(object message, Object context) => unityLogger.Log(LogType.Log, message);

        public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => unityLogger.Log(LogType.Warning, message);

        public static void LogError(object message) => unityLogger.Log(LogType.Error, message);
        public static void LogError(object message, Object context) => unityLogger.Log(LogType.Error, message);

        public static void LogException(Exception exception) => unityLogger.Log(LogType.Exception, exception);

        public static void Assert(bool condition, object message)
        {
            if (!condition) unityLogger.Log(LogType.Assert, message);
        }

        /// <summary>
        /// The body is empty here, whereas Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }
}
