/*
 * A timed shield whose life drains by 2 about once a second in LateUpdate, while its particle
 * emission rate follows the life value. ActivateShield sets the life and emission, shows the
 * object and forces an immediate tick. The shield destroys itself when life reaches zero. Hits
 * push it, punch its position and scale with DOTween, and play a sound.
 */
using DG.Tweening;
using UnityEngine;

namespace SolveTec
{
    public class ShieldLife : Destructible
    {
        [HideInInspector]
        public Rigidbody2D cRigidbody2D;

        float interval;

        public EffectParticle shieldDestroyedEffect;

        public ParticleSystem ps;

        /// <summary>
        /// Setting rateOverTime on this module changes the particle system it was taken from.
        /// </summary>
        public ParticleSystem.EmissionModule emission;

        private void OnEnable()
        {
            this.transform.localScale = new Vector3(1,1,1);
        }

        private void Awake()
        {
            cTransform = GetComponent<Transform>();
            // ps must be assigned before Awake runs, because the emission module is read from it
            // here.
            emission = ps.emission;
        }

        private void LateUpdate()
        {
            // Worked example: ActivateShield(10) ticks at once (emission 10, life 8), then roughly
            // every second (6, 4, 2, 0), so the shield is destroyed about 4 seconds in. Emission
            // is set before the subtraction, so it lags one tick behind the life value.
            if (interval >= 1)
            {
                emission.rateOverTime = Life;
                Life -= 2;
                interval = 0;
                if (Life <= 0)
                {
                    // Destruction by timeout passes a null attack to the base, which still plays
                    // the sound and raises OnDestroyed.
                    this.Destroyed(null);
                }
            }
            else
            {
                interval += Time.deltaTime;
            }
        }

        public void ActivateShield(float life)
        {
            emission = ps.emission;
            this.Life = life;
            emission.rateOverTime = Life;
            this.gameObject.SetActive(true);
            // Setting interval to 1 makes the next LateUpdate tick immediately.
            interval = 1;
        }

        public override void Destroyed(Attack attack)
        {
            base.Destroyed(attack);
            shieldDestroyedEffect.StartEffect(this.cTransform.position, null, false);
        }
        
        protected override void DamageTaken(Attack attack)
        {
            Vector2 pushDir = cTransform.position - attack.transform.position;

            if (cRigidbody2D != null)
            {
                cRigidbody2D.AddForce(pushDir.normalized * cRigidbody2D.mass * 25, ForceMode2D.Impulse);
            }

            // Both punches use the same 1.1 strength over 0.2 seconds.
            cTransform.DOPunchPosition(new Vector3(1.1f, 1.1f), 0.2f);
            cTransform.DOPunchScale(new Vector3(1.1f, 1.1f), 0.2f);

            if (damagedSfx != null)
            {
                SoundManager.PlayRandomSfx(damagedSfx);
            }
        }
    }
}
