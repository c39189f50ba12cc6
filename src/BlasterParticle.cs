using UnityEngine;

namespace SolveTec
{
    /// <summary>
    /// The player's blaster slot; nothing fires it yet.
    /// </summary>
    public class BlasterParticle : MonoBehaviour
    {
    }
}
