// Stand-in for the Anima2D plugin (skinned sprite meshes): only the sprite a mesh instance is made from.
using UnityEngine;

namespace Anima2D
{
    public class SpriteMesh : ScriptableObject
    {
        public Sprite sprite;
    }

    public class SpriteMeshInstance : MonoBehaviour
    {
        public SpriteMesh spriteMesh;
    }
}
