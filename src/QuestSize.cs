/*
 * Counts score changes reported by Player.OnScoreChanged, completes after untilComplete of them,
 * and then stops listening.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolveTec
{
    public class QuestSize : Quest
    {
        private void Start()
        {
            Player.OnScoreChanged += CheckSizeChanged;
        }

        private void OnDisable()
        {
            // After completion the handler has already been removed in CheckSizeChanged.
            if (!IsCompleted)
                Player.OnScoreChanged -= CheckSizeChanged;
        }

        public void CheckSizeChanged (Player player)
        {
            Progress++;
            // This holds once progress reaches untilComplete, for example 4 / 4 = 1. With
            // untilComplete 0, the first change completes the quest, since the division gives
            // infinity.
            if (Progress / untilComplete >= 1f)
            {
                CompleteQuest();
                Player.OnScoreChanged -= CheckSizeChanged;
            }
        }

        public override string QuestObjective()
        {
            return $"{Progress}/{untilComplete}";
        }

        public override string QuestStatus()
        {
            return $"{Progress}/{untilComplete}";
        }
    }
}
