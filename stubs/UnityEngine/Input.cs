// Stand-in for the Unity engine (UnityEngine): KeyCode and Screen (a fixed 1920 x 1080 screen).
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
    }

    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }
}
