// Stand-in for the Unity engine (UnityEngine): Resources.Load of assets the host registered.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return path != null && assets.TryGetValue(path, out Object asset) && asset != null ? asset : null;
        }
    }
}
