/*
 * Base for pickups: when a Player enters the trigger it plays the effect and sound, applies the
 * subclass's GetPower, shows a "+ value" label with the icon at the player for two seconds, and
 * deactivates itself.
 */
using DG.Tweening;
using UnityEngine;

namespace SolveTec {
    public abstract class Powerup : MonoBehaviour {
        /// effect
        public EffectParticle collectEffect;

        /// icon
        public Sprite icon;

        /// sound
        public AudioClip soundEffect;

        // player
        public Player player;

        /// <summary>
        /// value is both the amount GetPower applies and the number shown in the label; duration is
        /// read by subclasses such as Speedup.
        /// </summary>
        public int value;
        public float duration;

        
        void OnTriggerEnter2D(Collider2D collision) {
            var player = collision.gameObject.GetComponent<Player>();

            if (player != null) {
                collectEffect.StartEffect(transform.position);
                SoundManager.PlaySingle(soundEffect);

                GetPower(player);

                Singleton<EffectManager>.Instance.labelEffect.StartEffect(string.Format("+ {0}", value), 
                    player.cTransform.position, icon, EffectColor.White, 2f, Direction.Up);

                gameObject.SetActive(false);
            }
        }

        public abstract void GetPower(Player player);
    }
}
