/*
 * Pauses a timeline from the tutorial flow. Each time this component is enabled, a counter goes
 * up, and the director pauses once its time is past 0.1 seconds and the counter has reached the
 * tutorial state's integer value.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.Playables;

namespace SolveTec
{
    public class PauseTimeline : MonoBehaviour
    {
        public int timelineProgress;

        public PlayableDirector playableDirector;

        public Tutorial tutorial;

        private void OnEnable()
        {
            Pause();
        }

        public void Pause()
        {
            timelineProgress++;

            Debug.Log(timelineProgress);
            Debug.Log((int)tutorial.state);
            Debug.Log(timelineProgress >= (int)tutorial.state);

            // For example, with a tutorial state value of 2, the first enable raises the counter
            // to 1 and does not pause, while the second raises it to 2 and pauses, provided the
            // director is past 0.1 seconds.
            if (playableDirector.time > 0.1 && timelineProgress >= (int)tutorial.state)
            {
                playableDirector.Pause();
            }
            
        }
        

        

    }
}
