/*
 * Base for all quests. It holds progress toward untilComplete and a completed flag, and raises
 * static events that let any listener follow every quest. Setting Progress raises
 * OnQuestProgressed even when the value is unchanged. Completion events fire only when the flag
 * changes from not completed to completed; subclasses count progress and call CompleteQuest or set
 * IsCompleted.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SolveTec
{
    public class Quest : MonoBehaviour
    {
        public string questName;
        public int questNumber;
        public bool playEffect;
        public float untilComplete;
        [SerializeField]
        private float progress;
        [SerializeField]
        private bool isCompleted;
        public delegate void QuestComplete(Quest qb);
        public static event QuestComplete OnQuestCompleted;
        public delegate void QuestProgress(Quest qb);
        public static event QuestProgress OnQuestProgressed;
        public UnityEvent OnQuestCompletedEvent;

        public float Progress
        {
            get
            {
                return progress;
            }

            set
            {
                progress = value;
                if (OnQuestProgressed != null)
                    OnQuestProgressed(this);
            }
        }

        public bool IsCompleted
        {
            get
            {
                return isCompleted;
            }

            set
            {
                // Setting true on an already completed quest fires nothing. Setting false just
                // clears the flag, so a later true fires the events again.
                if (value == true && isCompleted != value)
                {
                    // Stored before the events, so their listeners see the quest completed.
                    isCompleted = value;
                    if (OnQuestCompleted != null)
                        OnQuestCompleted(this);
                    if (OnQuestCompletedEvent != null)
                        OnQuestCompletedEvent.Invoke();
                }
                   
                isCompleted = value;
            }
        }

        public virtual string QuestObjective()
        {
            // For example, progress 3 of 5 gives "3 / 5".
            return $"{Progress} / {untilComplete}";
        }

        public virtual string QuestStatus()
        {
            return $"{Progress} / {untilComplete}";
        }

        public void CompleteQuest()
        {
            IsCompleted = true;
        }
    }
}
