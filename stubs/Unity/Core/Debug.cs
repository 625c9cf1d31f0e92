// Stand-in for UnityEngine.Debug: the console lines go to Console.Out as [log], [warn], [error].
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string kind, object message) { Console.Out.WriteLine(kind + (message == null ? "Null" : message.ToString())); }
        public static void Log(object message) { Write("[log] ", message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write("[warn] ", message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write("[error] ", message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { LogError(exception); }
        public static void LogException(Exception exception, Object context) { LogError(exception); }
    }
}
