// Stand-in for the ControlFreak2 plugin (touch input): input state that the host sets and the scripts read.
using System.Collections.Generic;
using UnityEngine;

namespace ControlFreak2
{
    public class InputRig
    {
        public class Touch
        {
            public Vector2 position;
        }
    }

    public static class CF2Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<int> mouseButtons = new HashSet<int>();

        /// <summary>The current touches; the host fills it.</summary>
        public static readonly List<InputRig.Touch> touches = new List<InputRig.Touch>();
        /// <summary>The pointer's screen position; the host sets it.</summary>
        public static Vector3 mousePosition;

        public static int touchCount { get { return touches.Count; } }

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }

        public static bool GetMouseButton(int button) { return mouseButtons.Contains(button); }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) keys.Add(key); else keys.Remove(key);
        }

        public static void SetMouseButton(int button, bool down)
        {
            if (down) mouseButtons.Add(button); else mouseButtons.Remove(button);
        }

        /// <summary>Releases everything (the test host calls it).</summary>
        public static void Reset()
        {
            keys.Clear();
            mouseButtons.Clear();
            touches.Clear();
            mousePosition = Vector3.zero;
        }
    }

    /// <summary>An on-screen stick; the host sets its vector.</summary>
    public class TouchJoystick : MonoBehaviour
    {
        public Vector2 vector;

        public Vector2 GetVector() { return vector; }
    }
}
