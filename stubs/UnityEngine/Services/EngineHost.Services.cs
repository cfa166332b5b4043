// Stand-in for the game engine: the host's controls over the services (Application, Screen),
// a part of EngineHost kept apart from the core's part.
using System;
using System.IO;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        private static string appVersion = "1";

        // What Application.version answers (the app's version in its store build).
        public static string AppVersion
        {
            get { return appVersion; }
            set { appVersion = value ?? string.Empty; }
        }

        // Sets what Screen.width and Screen.height answer (pixels; 720x1280 portrait at start).
        public static void SetScreenSize(int width, int height)
        {
            if (width <= 0 || height <= 0) throw new ArgumentOutOfRangeException("width", "The screen size must be positive.");
            Screen.SetSize(width, height);
        }

        // Tells the game that the device is low on memory (Application.lowMemory).
        public static void SignalLowMemory() { Application.RaiseLowMemory(); }

        // The data folder (DataPath, or ./data when the host set none), created on first use.
        internal static string DataFolder()
        {
            string path = string.IsNullOrEmpty(DataPath) ? Path.Combine(Environment.CurrentDirectory, "data") : DataPath;
            path = Path.GetFullPath(path);
            Directory.CreateDirectory(path);
            return path;
        }

        internal static string DataSubfolder(string name)
        {
            string path = Path.Combine(DataFolder(), name);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
