// Stand-in for the game engine: SystemInfo. The device is the host machine; its unique id is made
// once per data folder and kept in the file device_id there.
using System;
using System.IO;

namespace UnityEngine
{
    public static class SystemInfo
    {
        private static readonly object sync = new object();
        private static string id;
        private static string idFolder;

        public static string deviceUniqueIdentifier
        {
            get
            {
                lock (sync)
                {
                    string folder = EngineHost.DataFolder();
                    if (id != null && idFolder == folder) return id;
                    string path = Path.Combine(folder, "device_id");
                    string stored = File.Exists(path) ? File.ReadAllText(path).Trim() : string.Empty;
                    if (stored.Length == 0)
                    {
                        stored = Guid.NewGuid().ToString("N");
                        File.WriteAllText(path, stored);
                    }
                    id = stored;
                    idFolder = folder;
                    return id;
                }
            }
        }

        public static string deviceModel { get { return Environment.MachineName; } }

        public static string operatingSystem { get { return Environment.OSVersion.VersionString; } }
    }
}
