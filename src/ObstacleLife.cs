/*
 * Handles damage and destruction for obstacles. A non-lethal hit blinks the damage effect.
 * Destruction runs the base handling, then plays a particle effect at the obstacle's position.
 */
using UnityEngine;

namespace SolveTec
{
    public class ObstacleLife : Destructible
    {
        public DamageEffect.DamageEffectScript damageEffect;
        public EffectParticle obstacleDestroyedEffect;

        public override void Destroyed(Attack attack)
        {
            // Destroy in the base handling takes effect at the end of the frame, so cTransform can
            // still be read for the effect.
            base.Destroyed(attack);
            obstacleDestroyedEffect.StartEffect(cTransform.position, null, false);
        }

        protected override void DamageTaken(Attack attack)
        {
            if (damageEffect != null)
            {
                Debug.Log("DAMAGED");
                damageEffect.Blink(0, damageInterval);
            }
        }
    }
}
