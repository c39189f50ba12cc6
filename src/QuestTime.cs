/*
 * Counts whole seconds since the level loaded, and completes when the goal is reached within
 * untilComplete seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolveTec
{
    public class QuestTime : Quest
    {
        private float interval = 1f;

        private void OnEnable()
        {
            Goal.OnGoalCompleted += CheckTime;
        }

        private void OnDisable()
        {
            Goal.OnGoalCompleted -= CheckTime;
        }

        private void Update()
        {
            // interval grows one second at a time, so Progress holds the whole seconds elapsed;
            // after a long frame, it adds one per frame until it catches up.
            if (Time.timeSinceLevelLoad >= interval && !IsCompleted)
            {
                interval++;
                Progress++;
            }
        }

        private void CheckTime(Player player)
        {
            // For example, with untilComplete 60, finishing at 60 seconds still completes and
            // finishing at 61 does not.
            if (Progress <= untilComplete)
            {
                CompleteQuest();
            }
        }

        public override string QuestObjective()
        {
            if (untilComplete - Progress >= 0)
            {
                return $"{untilComplete - Progress} seconds left";
            }
            else
            {
                return string.Format($"Time expired");
            }
        }
    }
}
