// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI.Label, recorded for the host to read.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>A label drawn this frame (not Unity API; for the host).</summary>
        public class DrawnLabel
        {
            public string text;
        }

        /// <summary>The labels drawn by OnGUI in the current frame.</summary>
        public static readonly List<DrawnLabel> labels = new List<DrawnLabel>();

        internal static void BeginFrame() { labels.Clear(); }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            labels.Add(new DrawnLabel { text = text });
        }
    }
}
