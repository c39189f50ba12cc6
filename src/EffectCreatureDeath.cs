using UnityEngine;


namespace SolveTec
{
    /// <summary>
    /// Effect that is played when we kill a creature, has colors per level and changes base on creature rarity,
    /// used the the creature itself.
    /// </summary>
    public class EffectCreatureDeath : Effect
    {
        // Top cloud
        public ParticleSystem clouds;
        // Root moving out
        public ParticleSystem root;

        /// <summary>
        /// Start effect on creature death
        /// </summary>
        /// <param name="creature">Creature we apply the effect to.</param>
        /// <param name="target">Target the root moves to.</param>
        public void StartEffect(CreatureLife creature, Transform target)
        {
            // Settings are written to the pooled copy, not to this template.
            GameObject currentEffect = GetPool().GetPooledObject();
            // The pool may return null, and then no effect is shown.
            if (currentEffect == null)
            {
                return;
            }
            currentEffect.transform.position = creature.cTransform.position;

            EffectCreatureDeath effect = currentEffect.GetComponent<EffectCreatureDeath>();

            var colorRootTrail = effect.root.colorOverLifetime;
            var colorClouds = effect.clouds.colorOverLifetime;
            var shapeClouds = effect.clouds.shape;
            var mainClouds = effect.clouds.main;

            // Higher scoring creatures get more cloud particles.
            mainClouds.maxParticles = creature.scorePoints;
            shapeClouds.radius = creature.effectSize;

            colorClouds.color = creature.baseGradient;

            colorRootTrail.color = creature.baseGradient;

            currentEffect.SetActive(true);
            effect.root.Play();
        }
    }
}
