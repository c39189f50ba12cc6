using UnityEngine;
using UnityEngine.Playables;

namespace SolveTec
{
    /// <summary>
    /// Tracks the step the player has reached; the tutorial timeline is paused by PauseTimeline
    /// and resumed here.
    /// </summary>
    public class Tutorial : MonoBehaviour
    {
        public TutorialStep state;
        public PlayableDirector playableDirector;

        /// <summary>
        /// For UnityEvents: moves to the next step and resumes the timeline.
        /// </summary>
        public void NextStep()
        {
            state++;
            playableDirector.Resume();
        }
    }
}
