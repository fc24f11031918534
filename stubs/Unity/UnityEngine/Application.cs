// Stand-in for Unity (UnityEngine.Application): quitting ends the player loop; OpenURL prints the address;
// log messages are passed on to logMessageReceivedThreaded.
using System;

namespace UnityEngine
{
    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceivedThreaded;
        public static bool isFocused => true;
        internal static bool quitting;

        public static void Quit() => quitting = true;
        public static void OpenURL(string url) => Console.WriteLine($"[open {url}]");
        internal static void Report(string message, LogType type) => logMessageReceivedThreaded?.Invoke(message, type is LogType.Error or LogType.Exception ? Environment.StackTrace : "", type);
    }
}
