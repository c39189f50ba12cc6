// Stand-in for the Unity engine (UnityEngine): Application.persistentDataPath (host-settable folder).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string _persistentDataPath;

        /// <summary>A folder beside the program unless the host set one (Host.SetPersistentDataPath); created on use.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = _persistentDataPath ?? Path.Combine(AppContext.BaseDirectory, "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        internal static void SetPersistentDataPath(string path)
        {
            _persistentDataPath = path;
            PlayerPrefs.Reset();
        }
    }
}
