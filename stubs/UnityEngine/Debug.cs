// Stand-in for UnityEngine.Debug: log lines written to the console and kept in Debug.Logs (stand-in API).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static readonly List<(LogType type, string message)> Logs = new();

        private static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            lock (Logs) Logs.Add((type, text));
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine($"[{type}] {text}");
        }

        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        /// <summary>
        /// Unity leaves the message unchanged and uses the context only to select the object; this
        /// stub appends the context's name in parentheses.
        /// </summary>
        public static void LogError(object message, Object context) => Write(LogType.Error, $"{message} ({context?.name})");
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
    }
}
