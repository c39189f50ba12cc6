using UnityEngine;

namespace SolveTec
{
    /// <summary>
    /// Emoji effect that has a duration and follows the linked object.
    /// </summary>
    public class EffectEmoji : Effect
    {
        // Parent object this effect needs to follow
        public GameObject linkedObject;
        // Time until the emoji is destroyed, used with custom pool to allow
        // for multiple values since its somewhat random
        public float deActivationTime = 1f;

        public void FixedUpdate()
        {
            Track();
        }

        /// <summary>
        /// Tracks linked object position, and disables on no linked position or timer.
        /// </summary>
        private void Track()
        {
            if (linkedObject != null)
            {
                transform.position = linkedObject.transform.position;
            }
            else
            {
                // With no linked object it counts down from the time StartEffect set on this use.
                deActivationTime -= Time.deltaTime;

                if (deActivationTime < 0)
                {
                    gameObject.SetActive(false);
                }
            }
        }


        /// <summary>
        /// Start effect with object pooling 
        /// </summary>
        /// <param name="linkedObject">Object the emote tracks.</param>
        /// <param name="duration">Duration of emote.</param>
        public virtual void StartEffect(GameObject linkedObject, float duration)
        {
            var newEmoji = GetPool().GetPooledObject();

            // The pool may return null, and then no emoji is shown.
            if (newEmoji != null)
            {
                var newEmojiEffect = newEmoji.GetComponent<EffectEmoji>();
                // Duration is set before SetActive, since OnEnable reads it to schedule the
                // disable.
                newEmojiEffect.displayDuration = duration;
                newEmojiEffect.linkedObject = linkedObject;
                newEmojiEffect.deActivationTime = deActivationTime;
                // Shares the template's pool so later calls from the copy reuse the same objects.
                newEmojiEffect.pool = this.pool;

                newEmoji.SetActive(true);
            }
        }
    }
}
