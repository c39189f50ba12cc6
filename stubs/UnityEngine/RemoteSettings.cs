// Stand-in for the Unity engine (UnityEngine): RemoteSettings with no server; values only from the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        internal static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue)
        {
            return values.TryGetValue(key, out int v) ? v : defaultValue;
        }
    }
}
