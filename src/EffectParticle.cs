/*
 * Plays a pooled particle effect at a world position. Each call takes an object from the pool that
 * GetPool(parent) returns, activates and places it, plays its ParticleSystem and can add a DOTween
 * spiral. Both overloads follow the same steps, and the second one also sets a rotation.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SolveTec
{
    public class EffectParticle : Effect
    {
        public void StartEffect(Vector3 effectPosition,Transform parent = null,bool spiral=false)
        {
            GameObject effect = GetPool(parent).GetPooledObject();

            // When the pool returns null, the effect is skipped entirely.
            if (effect != null)
            {
                effect.SetActive(true);
                effect.transform.position = effectPosition;
                // The pooled prefab must carry a ParticleSystem on its root object.
                ParticleSystem par = effect.GetComponent<ParticleSystem>();
                par.Play();

                if (spiral)
                {
                    // Spirals for 3 seconds around the forward axis and expands outward as it
                    // goes, with no movement along the axis because depth is 0.
                    effect.transform.DOSpiral(3f, Vector3.forward, SpiralMode.Expand, 1f, 10f, 0, false);
                }
            }
        }
        public void StartEffect(Vector3 effectPosition,Quaternion rotation, Transform parent = null, bool spiral = false)
        {
            GameObject effect = GetPool(parent).GetPooledObject();

            if (effect != null)
            {
                effect.SetActive(true);
                effect.transform.position = effectPosition;
                effect.transform.rotation= rotation;
                ParticleSystem par = effect.GetComponent<ParticleSystem>();
                par.Play();

                if (spiral)
                {
                    effect.transform.DOSpiral(3f, Vector3.forward, SpiralMode.Expand, 1f, 10f, 0, false);
                }
            }
        }
    }
}
