// Stand-in for the Unity engine (UnityEngine): LayerMask with Unity's built-in layers; any other
// layer name gets the next free user layer from 8 on the first time it is named.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        int mask;

        static readonly Dictionary<string, int> layers = new Dictionary<string, int>();
        static int nextUserLayer = 8;

        public int value { get { return mask; } }

        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }

        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
            }
            // Unity returns -1 for any name not set up as a layer in the project; here only null,
            // empty names, or new names once layer 31 is taken give -1.
            if (string.IsNullOrEmpty(layerName)) return -1;
            int layer;
            if (layers.TryGetValue(layerName, out layer)) return layer;
            if (nextUserLayer > 31) return -1;
            layers[layerName] = nextUserLayer;
            return nextUserLayer++;
        }

        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0) m |= 1 << layer;
            }
            return m;
        }

        internal static void ResetState()
        {
            layers.Clear();
            nextUserLayer = 8;
        }
    }
}
