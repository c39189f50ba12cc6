/*
 * Handles damage and death for creatures. A non-lethal hit pushes the body away from the attack,
 * blinks the damage effect, raises OnAttacked and plays a hurt sound. Destruction credits score to
 * a Player killer, starts the death effect, updates the achievement and then hands off to the base
 * Destructible handling.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolveTec
{
    public class CreatureLife : Destructible
    {
        [HideInInspector]
        public Rigidbody2D cRigidbody2D;
        
        public DamageEffect.DamageEffectScript damageEffect;

        public int scorePoints;

        public Gradient orbGradient;
        public Gradient baseGradient;

        public Achievement achievement;

        public EffectCreatureDeath creatureDeathEffect;

        public bool increasesSizeOnEaten = true;

        public float effectSize = 1f;

        /// <summary>
        /// Sets cTransform here itself, so the push and death effect can use it.
        /// </summary>
        void Awake()
        {
            cRigidbody2D = GetComponent<Rigidbody2D>();
            cTransform = GetComponent<Transform>();
        }

        protected override void DamageTaken(Attack attack)
        {
            Vector2 pushDir = cTransform.position - attack.transform.position;

            if (cRigidbody2D != null)
            {
                // The impulse is scaled by mass, so every creature gets the same velocity change
                // of 25 units per second away from the attack.
                cRigidbody2D.AddForce(pushDir.normalized * cRigidbody2D.mass * 25, ForceMode2D.Impulse);
            }

            if (damageEffect != null)
            {
                damageEffect.Blink(0, damageInterval);
            }

            if(OnAttacked != null)
            {
                OnAttacked.Invoke(attack);
            }

            if(damagedSfx != null)
            {
                SoundManager.PlayRandomSfx(damagedSfx);
            }
        }

        public override void Destroyed(Attack attack)
        {
            // A null attack returns before base.Destroyed, so the object is neither destroyed nor
            // deactivated and no death effect plays.
            if(attack == null)
            {
                return;
            }

            if (attack.creature != null && attack.creature is Player)
            {
                (attack.creature as Player).AddScore(scorePoints);
                // The death effect is aimed at the killer's transform when a Player scored,
                // otherwise at the attack's own transform; creatureDeathEffect must be assigned in
                // both cases.
                creatureDeathEffect.StartEffect(this, attack.creature.cTransform);
            }
            else
            {
                creatureDeathEffect.StartEffect(this, attack.cTransform);
            }
            
            if (achievement != null)
            {
               achievement.UpdateAchievement(1, true);
            }
            base.Destroyed(attack);
        }

    }
}
