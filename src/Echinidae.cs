using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace SolveTec
{
    /// <summary>
    /// Echinidae is custom class that handles the sticking functionality of the echinidae and detaching from whatever
    /// surface it is stuck to.
    /// </summary>
    public class Echinidae : MonoBehaviour
    {
        // Rigidbody of the object
        public Rigidbody2D body;
        // Animator of the object
        public Animator animator;
        // The layers we can attach to
        public LayerMask attachableLayers;
        public AudioSource stickSFX;
        // Can stick
        public bool sticky = false;
        // Time until we can stick
        public float timeUntilSticky = 0f;

        private void Start()
        {
            // Grab Rigidbody if it doesnt exist.
            if (body == null)
            {
                body = GetComponent<Rigidbody2D>();
            }
        }

        /// <summary>
        /// Handle fixing to a rigidbody and attachment to destroy / activated events if any exist.
        /// </summary>
        /// <param name="collision"></param>
        public void OnCollisionEnter2D(Collision2D collision)
        {
            if (sticky)
            {
                // True only when the collided object's layer bit is set in the mask.
                if (attachableLayers == (attachableLayers | (1 << collision.gameObject.layer)))
                {
                    // Grab destructible and activated rigidbody script if it exists
                    Destructible destructible = collision.gameObject.GetComponent<Destructible>();
                    ActivateRigidbody activateRigidbody = collision.gameObject.GetComponent<ActivateRigidbody>();
                    if (destructible != null)
                    {
                        // Listeners are added on every stick and never removed, so repeated sticks
                        // on one surface add more Drop calls.
                        destructible.OnDestroyed.AddListener(Drop);
                    }

                    if (activateRigidbody != null)
                    {
                        activateRigidbody.OnActivated.AddListener(Drop);
                    }

                    body.velocity = new Vector3(0, 0, 0);
                    body.angularVelocity = 0;
                    // Kinematic with zero velocity pins the urchin where it touched.
                    body.isKinematic = true;
                    animator.SetTrigger("Stick");
                    stickSFX.Play();
                }
            }
        }

        /// <summary>
        /// Restart forces and remove kinematics
        /// </summary>
        public void Drop()
        {
            // The destroyed check guards listeners that outlive this object; an inactive urchin
            // ignores the drop.
            if (this != null && gameObject.activeInHierarchy)
            {
                sticky = false;
                body.isKinematic = false;

                // If time until sticky is lower than 0, ignore coroutine
                if (timeUntilSticky > 0)
                {
                    StartCoroutine(MakeSticky());
                }
            }
        }

        /// <summary>
        /// Drop when the destructible we are stuck to gets destroyed
        /// </summary>
        /// <param name="destructible"></param>
        public void Drop(Destructible destructible)
        {
            Drop();
        }

        /// <summary>
        /// MAke sticky once again
        /// </summary>
        /// <returns></returns>
        private IEnumerator MakeSticky()
        {
            yield return new WaitForSeconds(timeUntilSticky);
            sticky = true;
        }
    }
}
