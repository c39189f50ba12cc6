/*
 * Grants a timed speed boost: a Modifier carrying the pickup's value and duration is added to the
 * player and registered with its movement speed, its removal event is wired to take it off again,
 * and a trail follows the player for the duration.
 */
using DG.Tweening;
using UnityEngine;

namespace SolveTec
{
    public class Speedup : Powerup {

        public EffectTrail trailEffect;

        public override void GetPower(Player player)
        {
            var modifier = player.gameObject.AddComponent<Modifier>();
            modifier.value = value;
            modifier.duration = duration;
            modifier.OnRemoveEvent = new ModifierEvent();

            trailEffect.StartEffect(player.cTransform,duration);

            modifier.OnRemoveEvent.AddListener(player.movementSpeed.RemoveModifier);
            player.movementSpeed.AddModifier(modifier);
        }
    }

}
