/*
 * StartEffect takes an object from the pool, sets linkedObject and pool on its EffectEmoji
 * component and then activates it. Separately, on each FixedUpdate this object moves to its own
 * linkedObject's position.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SolveTec
{
    public class ScaleEffect : Effect
    {
        public GameObject linkedObject;

        private void FixedUpdate()
        {
            Track();
        }
        void Track()
        {
            // Unity's null check also treats a destroyed object as null, so tracking stops once
            // the linked object is gone.
            if (linkedObject != null)
            {
                transform.position = linkedObject.transform.position;
            }
        }   
        public virtual void StartEffect(GameObject linkedObject)
        {
            GameObject effect = GetPool(null).GetPooledObject();

            if (effect != null)
            {
                var etmoji = effect.GetComponent<EffectEmoji>();
                etmoji.linkedObject = linkedObject;
                etmoji.pool = pool;
                effect.SetActive(true);
            }
        }
    }
}
