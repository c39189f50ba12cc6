// Stand-in for the Unity engine (UnityEngine): Renderer, SpriteRenderer, SkinnedMeshRenderer and Sprite.
// A renderer covers one unit scaled by its transform; it is visible while that square meets the
// main camera's view.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        public bool isVisible { get; private set; }

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        static readonly List<Renderer> visible = new List<Renderer>();

        /// <summary>Once a frame: sends OnBecameVisible where that changed.</summary>
        internal static void UpdateVisibility()
        {
            Camera cam = Camera.main;
            var now = new List<Renderer>();
            if (cam != null)
            {
                Vector3 c = cam.transform.position;
                // Only the main camera's orthographic extent is tested here, even for a
                // perspective camera; Unity counts a renderer visible to any camera.
                float hh = cam.orthographicSize, hw = hh * cam.aspect;
                foreach (Renderer r in Host.SceneComponents<Renderer>(false))
                {
                    if (!r.enabled) continue;
                    Bounds b = r.bounds;
                    if (b.max.x >= c.x - hw && b.min.x <= c.x + hw && b.max.y >= c.y - hh && b.min.y <= c.y + hh)
                        now.Add(r);
                }
            }
            foreach (Renderer r in visible.ToArray())
            {
                if (now.Contains(r)) continue;
                // Unity would send OnBecameInvisible here; this stub only clears isVisible.
                visible.Remove(r);
                r.isVisible = false;
            }
            foreach (Renderer r in now)
            {
                if (visible.Contains(r)) continue;
                visible.Add(r);
                r.isVisible = true;
                if (r != null && r.gameObject.activeInHierarchy) Host.SendMessage(r.gameObject, "OnBecameVisible", null);
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }
}
