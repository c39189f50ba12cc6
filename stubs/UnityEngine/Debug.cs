// Stand-in for the Unity engine (UnityEngine): Debug logging to the console; drawing helpers do nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Write(message == null ? "Null" : message.ToString(), false); }

        public static void LogError(object message) { Write("Error: " + message, true); }

        public static void LogException(Exception exception) { Write("Exception: " + exception, true); }

        /// <summary>
        /// Both draw helpers do nothing here, while Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        private static void Write(string line, bool error)
        {
            Host.Logs.Add(line);
            if (error) Console.Error.WriteLine(line);
            else Console.WriteLine(line);
        }
    }
}
