using UnityEngine;

namespace SolveTec
{
    /// <summary>
    /// Swims forward, turns back at an obstacle ahead, and goes Seeking (or Fleeing when the
    /// creature has no seeking behaviour) on seeing another creature.
    /// </summary>
    public class IdleBehaviour : CreatureBehaviour
    {
        public override void ExecuteBehavior()
        {
            CreatureAI ai = AI;
            if (ai.hasVision)
            {
                foreach (Transform target in ai.GetVisibleTargets())
                {
                    Creature creature = target.GetComponentInParent<Creature>();
                    // Its own colliders are in range too, and objects without a creature are
                    // not targets.
                    if (creature == null || creature == ai)
                        continue;
                    if (ai.SetState(CreatureState.Seeking, creature) || ai.SetState(CreatureState.Fleeing, creature))
                        return;
                }
            }

            if (ai.canFlip && ai.HasObstacleInRange())
                CreatureAction.FlipHorizontally(ai);

            CreatureAction.MoveForward(ai);
            FixRotation();
        }
    }
}
