// Stand-in for the Unity engine (UnityEngine): Resources.Load. No Resources folder ships, so nothing is found.
namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            return null;
        }
    }
}
