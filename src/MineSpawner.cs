/*
 * Launches mine prefabs with a physics impulse. When onlyOneActiveMine is set, enabling the
 * spawner launches a single mine. Otherwise a coroutine launches one mine every spawnTime seconds
 * while isSpawning stays true and the object is active. Each mine receives its life value, can
 * optionally animate in from depth, and can start its own timer.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace SolveTec
{
    public class MineSpawner : MonoBehaviour
    {
        [MinMaxRange(0f, 100f)]
        public MinMaxRange force;

        public GameObject mine;
        public Transform target;

        public float spawnTime;
        public bool onlyOneActiveMine;
        public bool zDistanceEffect;
        public int mineLife = 10;

        public bool isSpawning = true;

        public bool startTicking = true;

        private void OnEnable()
        {
            isSpawning = true;
            if (onlyOneActiveMine)
            {
                InitiateMine();
            } else {
                StartCoroutine(SpawnRoutine());
            }
        }

        private void OnDisable()
        {
            // Stopping coroutines here ends SpawnRoutine. Timers started on a MineLife belong to
            // that mine and keep running.
            StopAllCoroutines();
        }

        public void InitiateMine()
        {
            Debug.Log("InitiateMine");
            var _mine = Instantiate(mine, transform.position, transform.rotation);

            var rigidbody = _mine.GetComponent<Rigidbody2D>();

            Vector3 forceVector;
            if (target != null)
            {
                forceVector = (target.position - rigidbody.transform.position).normalized;
            } else {
                forceVector = transform.up.normalized;
            }
            
            // The impulse is scaled by the mine's mass, so the change in velocity equals the
            // direction times a random value from the force range, whatever the mass.
            rigidbody.AddForce(forceVector * force.GetRandomValue() * rigidbody.mass, ForceMode2D.Impulse);

            var mineLife = _mine.GetComponent<MineLife>();

            if (zDistanceEffect)
            {
                // With the depth effect, the mine resets to scale 1 and then tweens its z position
                // to 0 and its scale to 4 over one second.
                rigidbody.transform.localScale = new Vector3(1, 1, 1);
                rigidbody.transform.DOMoveZ(0, 1);
                rigidbody.transform.DOScale(4, 1);
            }
            
                mineLife.Life = this.mineLife;
            
            

            if (onlyOneActiveMine)
            {
                // The spawner reference is handed to the mine only in single-mine mode.
                mineLife.mineSpawner = this;
            }


            if (startTicking)
            {
                // The coroutine is started on mineLife, so it belongs to the mine and is not
                // stopped when this spawner is disabled.
                mineLife.StartCoroutine(mineLife.StartTimer());
            }

        }

        private IEnumerator SpawnRoutine()
        {
            // The wait comes before each spawn, so the first mine appears after spawnTime. Setting
            // isSpawning to false during a wait still lets that one mine spawn before the loop
            // ends.
            while (isSpawning && gameObject.activeInHierarchy)
            {
                yield return new WaitForSeconds(spawnTime);
                InitiateMine();
            }

        }
    }
}
