using UnityEngine;
using UnityEngine.UI;

namespace SolveTec
{
    public class EffectTrail : Effect
    {
         public void StartEffect(Transform parent, float duration)
        {
            GameObject effect = GetPool(parent).GetPooledObject();
            // The pool may return null, and then no trail is shown.
            if (effect == null)
            {
                return;
            }
            EffectTrail trail = effect.GetComponent<EffectTrail>();
            // The duration is written onto the pooled instance before SetActive, so it is already
            // set when the object becomes active.
            trail.displayDuration = duration;
           
            // The pooled copy may still hang under an earlier scene's parent; a zero local
            // position then puts the trail at the given parent's origin.
            effect.transform.SetParent(parent);
            effect.transform.localPosition = new Vector3(0, 0);

            effect.SetActive(true);
        }

    }
}
