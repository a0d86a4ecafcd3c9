// Stand-in for UnityEngine.Debug, LogType and the logger (Unity engine): messages go to standard output (Log) and
// standard error (warnings, errors, exceptions, failed asserts), and to Application.logMessageReceived.
// Debug.unityLogger.logEnabled = false silences them; filterLogType keeps only that level and more severe ones.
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
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;

        private static int Severity(LogType type)
        {
            switch (type)
            {
                case LogType.Exception: return 0;
                case LogType.Error: return 1;
                case LogType.Assert: return 1;
                case LogType.Warning: return 2;
                default: return 3;
            }
        }

        public bool IsLogTypeAllowed(LogType logType) => logEnabled && Severity(logType) <= Severity(filterLogType);

        public void Log(LogType logType, object message)
        {
            if (!IsLogTypeAllowed(logType)) return;
            string text = message == null ? "Null" : message.ToString();
            if (logType == LogType.Log)
            {
                Console.Out.WriteLine(text);
            }
            else
            {
                Console.Error.WriteLine(Prefix(logType) + text);
            }
            Application.RaiseLogMessage(text, string.Empty, logType);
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

        public static bool isDebugBuild => false;

        public static bool developerConsoleVisible { get; set; }

        public static void Log(object message) => unityLogger.Log(LogType.Log, message);
        public static void Log(object message, Object context) => unityLogger.Log(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => unityLogger.Log(LogType.Log, string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => LogFormat(format, args);

        public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => unityLogger.Log(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => unityLogger.Log(LogType.Warning, string.Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => LogWarningFormat(format, args);

        public static void LogError(object message) => unityLogger.Log(LogType.Error, message);
        public static void LogError(object message, Object context) => unityLogger.Log(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => unityLogger.Log(LogType.Error, string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => LogErrorFormat(format, args);

        public static void LogException(Exception exception) => unityLogger.Log(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => unityLogger.Log(LogType.Exception, exception);

        public static void Assert(bool condition)
        {
            if (!condition) unityLogger.Log(LogType.Assert, "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) unityLogger.Log(LogType.Assert, message);
        }

        public static void Assert(bool condition, object message, Object context) => Assert(condition, message);

        public static void Assert(bool condition, string message) => Assert(condition, (object)message);

        public static void AssertFormat(bool condition, string format, params object[] args)
        {
            if (!condition) unityLogger.Log(LogType.Assert, string.Format(format, args));
        }

        // Nothing is drawn: the lines exist only in Unity's scene view.
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }

        /// Pauses the editor in Unity; a run without an editor carries on.
        public static void Break()
        {
        }

        public static void ClearDeveloperConsole()
        {
        }
    }
}
