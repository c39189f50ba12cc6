namespace SolveTec
{
    /// <summary>
    /// Turns away from the target and swims; back to Idle once out of its range.
    /// </summary>
    public class FleeingBehaviour : CreatureBehaviour
    {
        public override void ExecuteBehavior()
        {
            CreatureAI ai = AI;
            Creature target = ai.targetCreature;
            if (TargetLost(target))
                return;

            CreatureAction.RotateAway(ai, ai.cTransform.position, target.transform.position);
            CreatureAction.MoveForward(ai);
            FixRotation();
        }
    }
}
