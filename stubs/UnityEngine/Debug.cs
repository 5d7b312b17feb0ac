// Stand-in for the engine's Debug log: messages to stdout, warnings and errors to stderr.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, Text(message));
        public static void LogWarning(object message) => Write(LogType.Warning, Text(message));
        public static void LogError(object message) => Write(LogType.Error, Text(message));
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, Format(format, args));

        static string Text(object message) => message == null ? "Null" : message.ToString();

        static string Format(string format, object[] args)
        {
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                // A malformed format string is logged as it stands in this stub; in Unity, the
                // FormatException from string.Format propagates to the caller.
                return format;
            }
        }

        internal static void Write(LogType type, string text)
        {
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine(text);
            EngineHost.RaiseLog(type, text);
        }
    }
}
