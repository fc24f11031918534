// Stand-in for Unity (UnityEngine.Debug): log messages go to standard error, prefixed by their kind.
using System;

namespace UnityEngine
{
    public static partial class Debug
    {
        static void Write(LogType type, object message)
        {
            // A null message prints as an empty line here and is reported onward as null, where
            // Unity logs the word "Null".
            Console.Error.WriteLine(type == LogType.Log ? $"{message}" : $"{type}: {message}");
            Application.Report(message?.ToString(), type);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => LogFormat(format, args);
        public static void LogWarningFormat(Object context, string format, params object[] args) => LogWarningFormat(format, args);
        public static void LogErrorFormat(Object context, string format, params object[] args) => LogErrorFormat(format, args);
        /// <summary>Pauses the editor; a player has none, so nothing happens.</summary>
        public static void Break() { }
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }
}
