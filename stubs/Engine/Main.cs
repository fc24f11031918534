// Stand-in for the Star Dynasties engine: the engine's start and stop, its version and its error reports.
using System;

namespace Telmetra.StarDynasties.Engine
{
    public static partial class Main
    {
        public static Version Version { get; } = new Version(1, 0, 0, 0);

        internal static bool IsStarted { get; private set; }

        public static void Start() => IsStarted = true;

        public static void Stop() => IsStarted = false;
    }

    public static partial class Error
    {
        public static event EventHandler<FatalErrorEventArgs> FatalError;

        public static event EventHandler<LogMessageEventArgs> ExternalLogMessage;

        /// <summary>Reports an error the engine cannot recover from.</summary>
        internal static void Fatal(Exception exception) => FatalError?.Invoke(null, new FatalErrorEventArgs(exception.Message, exception.StackTrace));

        internal static void Log(string message) => ExternalLogMessage?.Invoke(null, new LogMessageEventArgs(message));

        public class FatalErrorEventArgs : EventArgs
        {
            public FatalErrorEventArgs(string message, string stackTrace)
            {
                Message = message;
                StackTrace = stackTrace;
            }

            public string Message { get; }

            public string StackTrace { get; }
        }

        public class LogMessageEventArgs : EventArgs
        {
            public LogMessageEventArgs(string message) { Message = message; }

            public string Message { get; }
        }
    }
}
