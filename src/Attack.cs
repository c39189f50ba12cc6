/*
 * Awake finds the owning Creature once, and each trigger contact then resolves the touched
 * collider to a Destructible, first on the collider's own object and otherwise through a limb's
 * creature, before passing this attack to it.
 */
using UnityEngine;

namespace SolveTec
{
    /// <summary>
    /// An attack collider: a Destructible it touches, directly or through a CreatureLimb, takes
    /// its damage, unless it belongs to the attack's own creature.
    /// </summary>
    public class Attack : MonoBehaviour
    {
        public Creature creature;
        public float damage = 1;
        public DamageType attackType;

        [HideInInspector]
        public Transform cTransform;

        void Awake()
        {
            cTransform = GetComponent<Transform>();
            if (creature == null)
            {
                // An unset creature comes from this object or its parents, so a child collider
                // such as the fish's mouth still knows its owner.
                creature = GetComponentInParent<Creature>();
            }
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            Destructible destructible = other.GetComponent<Destructible>();
            if (destructible == null)
            {
                CreatureLimb limb = other.GetComponent<CreatureLimb>();
                if (limb != null && limb.creature != null)
                {
                    destructible = limb.creature.GetComponent<Destructible>();
                }
            }

            if (destructible == null)
            {
                return;
            }

            // With no creature found, every Destructible reached is hit.
            if (creature != null && destructible.GetComponentInParent<Creature>() == creature)
            {
                return;
            }

            destructible.TakeDamage(this);
        }
    }
}
