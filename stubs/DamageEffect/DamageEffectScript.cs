// Stand-in for the DamageEffect plugin (hit flash): blinks the object's renderers for a while.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DamageEffect
{
    public class DamageEffectScript : MonoBehaviour
    {
        const float blinkInterval = 0.1f;

        List<Renderer> blinking;
        List<bool> wasEnabled;

        /// <summary>After delay seconds, toggles the renderers every blinkInterval for duration seconds,
        /// then leaves them as they were.</summary>
        public void Blink(float delay, float duration)
        {
            StopAllCoroutines();
            Restore();
            StartCoroutine(BlinkRoutine(delay, duration));
        }

        IEnumerator BlinkRoutine(float delay, float duration)
        {
            if (delay > 0f) yield return new WaitForSeconds(delay);
            List<Renderer> list = new List<Renderer>(GetComponentsInChildren<Renderer>());
            blinking = list;
            wasEnabled = new List<bool>();
            foreach (Renderer r in list) wasEnabled.Add(r.enabled);
            for (float t = 0f; t < duration; t += blinkInterval)
            {
                if (blinking != list) yield break;
                foreach (Renderer r in list)
                {
                    if (r != null) r.enabled = !r.enabled;
                }
                yield return new WaitForSeconds(blinkInterval);
            }
            if (blinking == list) Restore();
        }

        void OnDisable()
        {
            Restore();
        }

        void Restore()
        {
            if (blinking == null) return;
            for (int i = 0; i < blinking.Count; i++)
            {
                if (blinking[i] != null) blinking[i].enabled = wasEnabled[i];
            }
            blinking = null;
        }
    }
}
