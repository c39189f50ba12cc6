/*
 * On Awake, stores the Creature found on this object or its nearest parent.
 */
using UnityEngine;

namespace SolveTec
{
    public class CreatureLimb : MonoBehaviour
    {
        public Creature creature;
        void Awake()
        {
            creature = GetComponentInParent<Creature>();
        }
    }
}
