// Stand-in for UnityEngine.Debug: the console lines go to Console.Out as [log], [warn], [error].
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string kind, object message) { Console.Out.WriteLine(kind + (message == null ? "Null" : message.ToString())); }
        public static void Log(object message) { Write("[log] ", message); }
        public static void LogWarning(object message) { Write("[warn] ", message); }
        public static void LogError(object message) { Write("[error] ", message); }
        public static void LogException(Exception exception) { LogError(exception); }
    }
}
