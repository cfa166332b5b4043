// Stand-in for the game engine: Debug. Each message goes to standard error, prefixed with its log
// type, and is handed to Application.logMessageReceivedThreaded listeners.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object sync = new object();

        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, Format(format, args), null); }

        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, Format(format, args), null); }

        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, Format(format, args), null); }

        public static void LogException(Exception exception)
        {
            if (exception == null) return;
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty);
        }

        // Pauses the editor in the engine; a player (this stand-in) carries on.
        public static void Break() { }

        // The player has no developer console to clear.
        public static void ClearDeveloperConsole() { }

        private static string Format(string format, object[] args)
        {
            // Unlike Unity, which formats every message with string.Format in the current culture,
            // this stub formats in the invariant culture and returns an argument-less format
            // unchanged, so "{{" stays doubled.
            return args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
        }

        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (sync)
            {
                Console.Error.WriteLine("[" + type + "] " + text);
                if (stackTrace != null && type == LogType.Exception && stackTrace.Length > 0) Console.Error.WriteLine(stackTrace);
            }
            if (Application.HasLogListeners)
            {
                if (stackTrace == null) stackTrace = new System.Diagnostics.StackTrace(2, true).ToString();
                Application.RaiseLogMessage(text, stackTrace, type);
            }
        }
    }
}
