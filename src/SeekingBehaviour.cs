using UnityEngine;

namespace SolveTec
{
    /// <summary>
    /// Turns toward the predicted position of the target and swims; back to Idle once the target
    /// is gone or out of the view radius.
    /// </summary>
    public class SeekingBehaviour : CreatureBehaviour
    {
        public override void ExecuteBehavior()
        {
            CreatureAI ai = AI;
            Creature target = ai.targetCreature;
            if (TargetLost(target))
                return;

            Vector3 predicted = CreatureAction.TargetPrediction(target.transform, target.cRigidBody2D.velocity, ai.predictionTime);
            CreatureAction.RotateToward(ai, ai.cTransform.position, predicted);
            CreatureAction.MoveForward(ai);
            FixRotation();
        }
    }
}
