using UnityEngine;

namespace SolveTec
{
    /// <summary>
    /// Spawn point is used to trigger the spawn of a creature, belongs with SpawnRange
    /// </summary>
    public class SpawnPoint : MonoBehaviour
    {
        public CreatureAI ai;
        public SpriteRenderer sr;

        /// <summary>
        /// A spawn point activates its creature the first time a camera renders it.
        /// </summary>
        void OnBecameVisible()
        {
            SpawnAI();
        }

        public void SpawnAI()
        {
            // No AI to create, destory spawn point
            if (ai == null)
            {
                // Points with no creature remove themselves, so they cannot trigger again.
                Destroy(gameObject);
                return;
            }

            // Only an inactive creature is woken, so repeated visibility does not rerun its
            // behaviour.
            if (!ai.gameObject.activeSelf)
            {
                ai.gameObject.SetActive(true);
                ai.activeBehavior.ExecuteBehavior();
            }
        }
    }
}
