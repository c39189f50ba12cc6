using UnityEngine;

namespace SolveTec
{
    /// <summary>
    /// What a CreatureAI runs in one state; CreatureAI ticks ExecuteBehavior once per interval
    /// drawn from actionRangeInterval.
    /// </summary>
    public abstract class CreatureBehaviour : MonoBehaviour
    {
        [MinMaxRange(0f, 10f)]
        public MinMaxRange actionRangeInterval = new MinMaxRange { rangeStart = 1f, rangeEnd = 2f };
        public float lastActionInterval;
        // Shown over the creature when the behaviour starts, if set
        public EffectEmoji emoji;

        private CreatureAI ai;

        /// <summary>
        /// The creature this behaviour belongs to, found on this object or a parent.
        /// </summary>
        public CreatureAI AI
        {
            get
            {
                if (ai == null)
                    ai = GetComponentInParent<CreatureAI>();
                return ai;
            }
        }

        public virtual void StartBehavior()
        {
            if (emoji != null)
                emoji.StartEffect(AI.emojiPosition, 2f);
        }

        public abstract void ExecuteBehavior();

        /// <summary>
        /// Mirrors the Y scale of a creature that is upside down, as
        /// InputController.FixPlayerRotation does for the player.
        /// </summary>
        public void FixRotation()
        {
            Transform t = AI.cTransform;
            if (Vector3.Dot(t.up, Vector3.down) > 0)
            {
                if (t.localScale.y > 0)
                    t.localScale = new Vector3(t.localScale.x, Mathf.Abs(t.localScale.y) * -1, t.localScale.z);
            }
            else if (Vector3.Dot(t.up, Vector3.up) > 0)
            {
                if (t.localScale.y < 0)
                    t.localScale = new Vector3(t.localScale.x, Mathf.Abs(t.localScale.y), t.localScale.z);
            }
        }

        /// <summary>
        /// True when the behaviour gives up its target: the target is farther than the view radius
        /// and the creature goes back to Idle, or it is gone or inactive. Without an idle behaviour a
        /// creature keeps after a target that is only far off.
        /// </summary>
        protected bool TargetLost(Creature target)
        {
            bool gone = target == null || !target.gameObject.activeInHierarchy;
            if (!gone && Vector2.Distance(AI.cTransform.position, target.transform.position) <= AI.addScaleX(AI.viewRadius))
                return false;
            return AI.SetState(CreatureState.Idle) || gone;
        }
    }
}
