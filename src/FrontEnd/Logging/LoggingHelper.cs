using log4net;
using System;
using UnityEngine;

namespace Telmetra.StarDynasties.FrontEnd.Logging
{
    static class LoggingHelper
    {
        /// <summary>
        /// The Logger for the Unity Logger
        /// </summary>
        private static ILog Log = log4net.LogManager.GetLogger(typeof(LoggingHelper));

        static LoggingHelper()
        {
            // Hookup handler for messages logged to the Unity Console
            Application.logMessageReceivedThreaded += Application_logMessageReceivedThreaded;
            Log.Info("Messages logged to Unity Console will now be reflected in main logs");
        }

        /// <summary>
        /// Calling this forces the LoggingHelper class to be loaded
        /// regardless of whether it is used or not.
        /// </summary>
        public static void Initialize()
        {
        }

        #region Logger Methods

        public static void Info(this ILog logger, string message, UnityEngine.Object context)
        {
            message = message + " [LOGGED]";
            // Log to the console and Log4Net (GUI doesn't output to Log4net)
            if (logger.IsInfoEnabled) logger.Info(message);
            Debug.Log(message, context);
        }
        public static void InfoFormat(this ILog logger, UnityEngine.Object context, string format, params object[] args)
        {
            format = format + " [LOGGED]";
            // Log to the console and Log4Net (GUI doesn't output to Log4net)
            if (logger.IsInfoEnabled) logger.InfoFormat(format, args);
            Debug.LogFormat(context, format, args);
        }
        public static void Warn(this ILog logger, string message, UnityEngine.Object context)
        {
            message = message + " [LOGGED]";
            // Log to the console and Log4Net (GUI doesn't output to Log4net)
            if (logger.IsWarnEnabled) logger.Warn(message);
            Debug.LogWarning(message, context);
        }
        public static void WarnFormat(this ILog logger, UnityEngine.Object context, string format, params object[] args)
        {
            format = format + " [LOGGED]";
            // Log to the console and Log4Net (GUI doesn't output to Log4net)
            if (logger.IsWarnEnabled) logger.WarnFormat(format, args);
            Debug.LogWarningFormat(context, format, args);
        }
        public static void ErrorPause(this ILog logger, string message)
        {
            message = message + " [LOGGED]";
            // Log to the console and Log4Net (GUI doesn't output to Log4net)
            if (logger.IsErrorEnabled) logger.Error(message);
            Debug.LogError(message);
        }
        public static void ErrorPause(this ILog logger, string message, UnityEngine.Object context)
        {
            message = message + " [LOGGED]";
            // Log to the console and Log4Net (GUI doesn't output to Log4net)
            if (logger.IsErrorEnabled) logger.Error(message);
            Debug.LogError(message, context);
        }
        public static void ErrorPauseFormat(this ILog logger, string format, params object[] args)
        {
            format = format + " [LOGGED]";
            // Log to the console and Log4Net (GUI doesn't output to Log4net)
            if (logger.IsErrorEnabled) logger.ErrorFormat(format, args);
            Debug.LogErrorFormat(format, args);
        }
        public static void ErrorPauseFormat(this ILog logger, UnityEngine.Object context, string format, params object[] args)
        {
            format = format + " [LOGGED]";
            // Log to the console and Log4Net (GUI doesn't output to Log4net)
            if (logger.IsErrorEnabled) logger.ErrorFormat(format, args);
            Debug.LogErrorFormat(context, format, args);
        }
        #endregion
        #region UnityDebug to Log4Net
        private static void Application_logMessageReceivedThreaded(string logString, string stackTrace, LogType logType)
        {
            // Ignore messages that we've logged to log4net and are now getting logged to Unity level
            if (!logString.EndsWith("[LOGGED]"))
            {
                switch (logType)
                {
                    case LogType.Assert:
                    case LogType.Error:
                    case LogType.Exception:
                        if (Log.IsErrorEnabled) Log.Error(logString + Environment.NewLine + stackTrace);
                        break;

                    case LogType.Warning:
                        if (Log.IsWarnEnabled) Log.Warn(logString + Environment.NewLine + stackTrace);
                        break;

                    case LogType.Log:
                        if (Log.IsInfoEnabled) Log.Info(logString); // Info logs only log the logString not the stack
                        break;
                }
            }
        }
        #endregion
    }
}
