using UnityEngine;

namespace SolveTec
{
    /// <summary>
    /// The stars a level needs before it can be unlocked, and what plays when it is.
    /// </summary>
    public class StarLock : ScriptableObject
    {
        public int starsRequired;
        public EffectParticle unlockEffect;
        public AudioClip unlockClip;
    }
}
