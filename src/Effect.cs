using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

namespace SolveTec
{
    /// <summary>
    /// Abstract class for Effect, an Effect is something like score text, or effects played on death of a creature like sand.
    /// </summary>
    public abstract class Effect : MonoBehaviour
    {
        // Duration the effect will stay on screen
        public float displayDuration;
        // Name for object pooler
        public string cgName;

        // Pool of objects
        public ObjectPooler pool = null;

        public void StopEffect()
        {
            // Disabling returns the object to its pool for reuse.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Gets the current object pool, if this effect doesnt have an object pool, create one.
        /// </summary>
        /// <returns></returns>
        public ObjectPooler GetPool(Transform parentTransform = null)
        {
            if (pool == null)
            {
                // The pool is built lazily from this object as the template; parentTransform only
                // matters on that first call.
                pool = ObjectPooler.CreatePool(this.gameObject, cgName, parentTransform);
            }

            return pool;
        }

        /// <summary>
        /// If duration is above 0, start coroutine on start.
        /// </summary>
        public virtual void OnEnable()
        {
            // A duration of 0 keeps the effect active until something else disables it.
            if (displayDuration != 0)
            {
                StartCoroutine(SetDisable());
            }
        }

        /// <summary>
        /// Wait on current time left.
        /// </summary>
        /// <returns></returns>
        private IEnumerator SetDisable()
        {
            yield return new WaitForSeconds(displayDuration);
            gameObject.SetActive(false);
        }
    }
}
