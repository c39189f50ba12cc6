using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolveTec
{
    /// <summary>
    /// Trigger for when an object touches the trigger. Drops all echinidaes one after another in an interval
    /// </summary>
    public class EchinidaeDrop : MonoBehaviour
    {
        // Collision layer we can interact with
        public LayerMask collisionLayers;
        public List<Echinidae> echinidaes;
        public float timeBetweenDrop = 1f;

        /// <summary>
        /// Handle trigger connection and assignment.
        /// </summary>
        /// <param name="collision"></param>
        private void OnTriggerEnter2D(Collider2D collision)
        {
            // Each matching entry starts another drop pass over the whole list.
            if (collisionLayers == (collisionLayers | (1 << collision.gameObject.layer)))
            {
                StartCoroutine(DropEchinidaes());
            }
        }

        /// <summary>
        /// Once activated, drop all echinidaes one after another in an interval
        /// </summary>
        /// <returns></returns>
        public IEnumerator DropEchinidaes()
        {
            foreach(Echinidae echinidae in echinidaes)
            {
                // Drop Echinidae
                echinidae.Drop();
                // The wait comes after each drop, so the first urchin drops at once.
                yield return new WaitForSeconds(timeBetweenDrop);
            }
        }
    }
}
