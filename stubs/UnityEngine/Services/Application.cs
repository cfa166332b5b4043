// Stand-in for the game engine: Application, as on an Android phone. Folders lie under the host's
// data folder (EngineHost.DataPath); Quit asks the host's loop to end; OpenURL only logs the
// address; the version is EngineHost.AppVersion.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void LowMemoryCallback();

        private static readonly object sync = new object();
        private static LogCallback logThreaded;
        private static int frameRate = -1;

        // Raised for each Debug message, on the thread that logged it.
        public static event LogCallback logMessageReceivedThreaded
        {
            add { lock (sync) logThreaded += value; }
            remove { lock (sync) logThreaded -= value; }
        }

        public static event LowMemoryCallback lowMemory;

        internal static bool HasLogListeners { get { return logThreaded != null; } }

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers;
            lock (sync) handlers = logThreaded;
            if (handlers == null) return;
            foreach (LogCallback handler in handlers.GetInvocationList())
            {
                // A failing listener must not break logging or loop back into it.
                try { handler(condition, stackTrace, type); }
                catch (Exception e) { Console.Error.WriteLine("[Exception] log listener failed: " + e); }
            }
        }

        internal static void RaiseLowMemory()
        {
            LowMemoryCallback handlers = lowMemory;
            if (handlers != null) handlers();
        }

        public static void Quit() { EngineHost.RequestQuit(); }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        public static string version { get { return EngineHost.AppVersion; } }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isConsolePlatform { get { return false; } }
        public static bool isPlaying { get { return true; } }

        // Frames per second the game asks for; -1 is the platform default. The host may pace by it.
        public static int targetFrameRate
        {
            get { return frameRate; }
            set { frameRate = value; }
        }

        // Writable folder kept between runs.
        public static string persistentDataPath { get { return Slashes(EngineHost.DataSubfolder("persistent")); } }

        // The installed app's own folder.
        public static string dataPath { get { return Slashes(EngineHost.DataSubfolder("app")); } }

        public static string streamingAssetsPath { get { return Slashes(EngineHost.DataSubfolder(Path.Combine("app", "StreamingAssets"))); } }

        // The engine gives paths with forward slashes on every platform.
        private static string Slashes(string path) { return path.Replace('\\', '/'); }
    }
}
