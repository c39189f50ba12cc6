// Stand-in for the Unity engine: namespaces imported by the scripts but not used by them.
namespace UnityEngine.Tilemaps
{
    internal static class NamespacePlaceholder { }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    internal static class NamespacePlaceholder { }
}
