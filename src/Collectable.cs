/*
 * A pickup that, when a Player's collider enters its trigger, plays its effect and sound, may show
 * a tease emote on the player, hides itself, then notifies listeners through a static event
 * carrying the player's position and through its UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;


namespace SolveTec
{
    // Instance of a specific collectable type
	public class Collectable : MonoBehaviour {

        public UnityEvent OnCollectedUE;

		public CollectableType type;

		public int orderNumber;

        /// <summary>
        /// Static, so subscribers hear from every collectable in the scene.
        /// </summary>
        public static event Collected OnCollected;
        public delegate void Collected(Collectable collectable, Vector3 position);

        /// effect       
        public EffectParticle collectEffect;

        /// sound
        public AudioClip soundEffect;

        public void Collect(Player player)
        {
            player.randomTeaseEmote(33f);

            collectEffect.StartEffect(transform.position);
            SoundManager.PlaySingle(soundEffect);
            // Deactivating the object does not stop this method, so both notifications below still
            // fire.
            gameObject.SetActive(false);

			if (OnCollected != null) {
				OnCollected(this, player.cTransform.position);
			}

            if(OnCollectedUE != null)
            {
                OnCollectedUE.Invoke();
            }
        }

        void OnTriggerEnter2D(Collider2D collision) {
			Player player = collision.gameObject.GetComponent<Player> ();

			if (player != null) {
				Collect (player);
			}
        }
    }
}
