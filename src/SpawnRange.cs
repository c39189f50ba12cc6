using UnityEngine;

namespace SolveTec
{
    /// <summary>
    /// Spawn range is a parent class for handling when a creature should spawn in, powered by SpawnPoint
    /// </summary>
    public class SpawnRange : MonoBehaviour
    {
        public void OnTriggerEnter2D(Collider2D collision)
        {
            // Other colliders entering the range are ignored; only spawn points trigger a spawn.
            SpawnPoint spawnPoint = collision.gameObject.GetComponent<SpawnPoint>();
            if (spawnPoint != null)
            {
                Debug.Log(spawnPoint);
                spawnPoint.SpawnAI();
            }
        }

        public void OnTriggerExit2D(Collider2D collision)
        {
            CreatureAI creatureAI = collision.gameObject.GetComponent<CreatureAI>();
            if (creatureAI != null)
            {

            }
        }
    }
}
