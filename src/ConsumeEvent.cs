using UnityEngine;
using UnityEngine.Events;

namespace SolveTec
{
    /// <summary>
    /// Serializable so the body event can be wired in the inspector.
    /// </summary>
    [System.Serializable]
    public class ConsumeEvent : UnityEvent<Rigidbody2D>
    {
    }
}
