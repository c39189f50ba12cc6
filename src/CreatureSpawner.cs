/*
 * Spawns pooled creatures at a set of points on a timer. Start builds a pool for each prefab and
 * adds it to pools, then starts spawning if spawnOnStart is set. The spawn coroutine walks through
 * the pools and points, activating a pooled object at each point and launching its Rigidbody2D
 * toward target, or roughly along the point's up when there is no target. The isSpawning flag is
 * shared by the coroutine and the start and stop methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolveTec
{
    public class CreatureSpawner : MonoBehaviour
    {
        /// <summary>
        /// Pools created in Start are appended after any assigned beforehand.
        /// </summary>
        public List<ObjectPooler> pools;
        public List<GameObject> creaturesToSpawn;

        public float spawnInterval;
        public bool isSpawning;
        /// <summary>
        /// 0 means no time limit.
        /// </summary>
        public float spawnDuration;

        [MinMaxRange(0, 100)]
        public MinMaxRange spawnForce;
        public bool spawnOnStart;

        public Transform target;

        public List<Transform> spawnTransforms;

        void Start()
        {
            foreach (GameObject creatureToSpawn in creaturesToSpawn)
            {
                pools.Add(ObjectPooler.CreatePool(creatureToSpawn, creatureToSpawn.name, this.gameObject.transform, true));
            }

            if (spawnOnStart)
            {
                StartSpawning();
            }
        }

        public void StartSpawning()
        {
            isSpawning = true;
            // Each call starts another routine, and every running routine spawns.
            StartCoroutine(SpawnRoutine());
        }

        public void StopSpawning()
        {
            isSpawning = false;
            // This stops every coroutine on this component, not only the spawn routine.
            StopAllCoroutines();
        }

        /// <summary>
        /// Visits every pool in turn and every spawn point within it, waiting spawnInterval after
        /// each. A spawnDuration of 0 means it runs until stopped; with no pool or no spawn point it
        /// ends at once, as a pass would never wait.
        /// </summary>
        public IEnumerator SpawnRoutine()
        {
            float duration = 0;
            while (isSpawning && pools.Count > 0 && spawnTransforms.Count > 0)
            {
                foreach (ObjectPooler pool in pools)
                {
                    foreach (Transform spawnTransform in spawnTransforms)
                    {
                        // If the duration runs out mid-pass, the remaining points are still
                        // visited and waited on but spawn nothing. For example, with 1 pool, 4
                        // points, an interval of 1 and a duration of 2.5, points 1 to 3 spawn,
                        // duration reaches 3 after the third wait, and point 4 costs a wait with
                        // no spawn.
                        if (isSpawning)
                        {
                            GameObject pooledObject = pool.GetPooledObject();
                            pooledObject.transform.position = spawnTransform.position;
                            pooledObject.SetActive(true);

                            // Every pooled prefab needs a Rigidbody2D for the launch below.
                            Rigidbody2D body = pooledObject.GetComponent<Rigidbody2D>();
                            Vector3 forceDirection;

                            if (target != null)
                            {
                                // The direction is normalized, so the velocity change equals the
                                // random spawnForce value.
                                forceDirection = (target.position - body.transform.position).normalized;
                            }
                            else
                            {
                                // This direction is not normalized, so its length, and therefore
                                // the launch speed, varies with the random offsets.
                                forceDirection = (spawnTransform.up + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0));
                            }

                            body.AddForce(forceDirection * spawnForce.GetRandomValue() * body.mass, ForceMode2D.Impulse);
                        }
                        yield return new WaitForSeconds(spawnInterval);
                        duration += spawnInterval;
                        if (spawnDuration != 0 && duration > spawnDuration)
                        {
                            isSpawning = false;
                        }
                    }
                }
            }
        }
        public void SpawnRandomCreature()
        {
            // The integer Range excludes its maximum, so any pool can be picked; at least one pool
            // must exist for the index to be valid.
            ObjectPooler pool = pools[UnityEngine.Random.Range(0, pools.Count)];
            GameObject pooledObject = pool.GetPooledObject();
            pooledObject.transform.position = transform.position;
            pooledObject.SetActive(true);
        }
    }
}
