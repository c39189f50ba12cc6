using UnityEngine;
using TMPro;
using SolveTec;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;

namespace SolveTec
{
    /// <summary>
    /// Shows one quest, chosen by questNumber, as a name, a status line and a star. The quest
    /// events are static and fire for every quest, so each handler ignores quests with another
    /// number.
    /// </summary>
    public class QuestGUI : MonoBehaviour {

        private Quest quest;
        public Image starUI;
        public TextMeshProUGUI todoUI;
        public TextMeshProUGUI questName;
        public int questNumber;

        void OnEnable()
        {
            Quest.OnQuestProgressed += UpdateQuestUI;
            Quest.OnQuestCompleted += CompleteQuestUI;

            // Picks the first Quest in the scene with this number. When none matches, the panel
            // stays blank until an event arrives.
            quest = FindObjectsOfType<Quest>()
          .Where(x => x.questNumber == questNumber)
          .FirstOrDefault();

            if (quest != null) {
                UpdateQuestUI(quest);
                UpdateName(quest);
                // Runs after UpdateQuestUI, so an already finished quest ends up with the yellow
                // star and "Completed!" text.
                CompleteQuestUI(quest);
            }
        }



        void OnDisable()
        {
            Quest.OnQuestProgressed -= UpdateQuestUI;
            Quest.OnQuestCompleted -= CompleteQuestUI;

        }

        public void UpdateName(Quest qb)
        {
            if (this.questNumber == qb.questNumber)
            {
                if (this.questName != null)
                {
                    this.questName.text = qb.questName;
                }
            }
        }

        public void UpdateQuestUI(Quest qb)
        {
            // A completed quest keeps its "Completed!" text.
            if (this.questNumber == qb.questNumber && !qb.IsCompleted)
            {
                todoUI.text = qb.QuestStatus();
            }
        }

        public void CompleteQuestUI(Quest qb)
        {

            if (this.questNumber == qb.questNumber && qb.IsCompleted)
            {
                if (this.starUI != null && this.todoUI != null)
                {
                    starUI.color = Color.yellow;
                    todoUI.text = "Completed!";
                }


            }
        }
    }
}
