using UnityEngine;

namespace SolveTec {
    /// <summary>
    /// The player's life: hits knock the fish back, blink it and sound as CreatureLife does; at
    /// zero the game is over and the fish stays in place.
    /// </summary>
    public class PlayerLife : Destructible {
        public delegate void PlayerLifeChanged(float life);
        public static event PlayerLifeChanged OnPlayerLifeChanged;

        [HideInInspector]
        public Rigidbody2D cRigidbody2D;

        public DamageEffect.DamageEffectScript damageEffect;

        void Awake() {
            cRigidbody2D = GetComponent<Rigidbody2D>();
            cTransform = GetComponent<Transform>();
        }

        /// <summary>
        /// Every change is announced, whether from a hit, a pickup or a level up.
        /// </summary>
        public override float Life {
            get { return base.Life; }
            set {
                base.Life = value;
                if (OnPlayerLifeChanged != null) {
                    OnPlayerLifeChanged(value);
                }
            }
        }

        protected override void DamageTaken(Attack attack) {
            Vector2 pushDir = cTransform.position - attack.transform.position;

            if (cRigidbody2D != null) {
                cRigidbody2D.AddForce(pushDir.normalized * cRigidbody2D.mass * 25, ForceMode2D.Impulse);
            }

            if (damageEffect != null) {
                damageEffect.Blink(0, damageInterval);
            }

            if (OnAttacked != null) {
                OnAttacked.Invoke(attack);
            }

            if (damagedSfx != null) {
                SoundManager.PlayRandomSfx(damagedSfx);
            }
        }

        /// <summary>
        /// Ends the game instead of removing the object.
        /// </summary>
        public override void Destroyed(Attack attack) {
            SoundManager.PlaySingle(destroyedSfx);
            if (OnDestroyed != null) {
                OnDestroyed.Invoke(this);
            }
            GameManager.State = GameState.GameOver;
        }
    }
}
