using UnityEngine;

namespace SolveTec
{
    /// <summary>
    /// Handles the attch and detaching of the player when grabbing the pearl.
    /// </summary>
    public class PearlAttach : MonoBehaviour
    {
        /// <summary>
        /// Cooldown after a detach before the pearl can attach again; timeDetached counts up only
        /// while unattached.
        /// </summary>
        public float timeUntilAttachable = 0.5f;
        public float timeDetached = 0f;
        /// <summary>
        /// Compared against squared speed, so 400 allows speeds below 20.
        /// </summary>
        public float maxVelocity = 400f;

        public Player player;
        public CircleCollider2D pearlCollider;
        public Rigidbody2D cRigidBody2D;

        /// <summary>
        /// If the time until attachable elapsed and the player has been seen, attach.
        /// </summary>
        /// <param name="collision"></param>
        private void OnCollisionEnter2D(Collision2D collision)
        {

            if (timeDetached >= timeUntilAttachable)
            {
                // Any collision past the cooldown overwrites player, and a non-player collision
                // sets it back to null.
                player = collision.gameObject.GetComponent<Player>();
                if (player != null)
                {
                    Attach();
                }

            }
        }

        /// <summary>
        /// Update position to players when player is alive
        /// allow the player to break off if too much velocity is achieved.
        /// </summary>
        private void Update()
        {
            if (player != null)
            {
                // Fast movement breaks the grab, letting the player shake the pearl off.
                if (player.cRigidBody2D.velocity.sqrMagnitude < maxVelocity)
                {
                    transform.position = player.cTransform.position;
                }
                else
                {
                    Detach();
                }
            }
            else
            {
                timeDetached += Time.deltaTime;
            }
        }

        /// <summary>
        /// Attach to the player, disable collider and set controller settings
        /// </summary>
        public void Attach()
        {
            pearlCollider.enabled = false;
            // Attach and Detach must stay paired: each subtracts or restores the same 50 speed.
            player.movementSpeed.AddValue(-50);
            player.animator.SetBool("IsGrabbing", true);
            Debug.Log("ATTACHED");
        }

        /// <summary>
        /// Detach from player, enable collider on object and reset controller settings
        /// </summary>
        public void Detach()
        {
            // The pearl flies off at half the player's velocity.
            cRigidBody2D.velocity = player.cRigidBody2D.velocity/2f;
            player.movementSpeed.AddValue(50);
            pearlCollider.enabled = true;
            timeDetached = 0f;
            player.animator.SetBool("IsGrabbing", false);
            // Cleared last, because the lines above still read the player.
            player = null;
            Debug.Log("DETACHED");
        }
    }

}
