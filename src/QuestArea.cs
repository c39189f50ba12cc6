/*
 * Completes when anything enters its trigger. When it belongs to a multi-area quest, it instead
 * marks itself visited and is completed only once every listed area has been visited.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolveTec
{
    public class QuestArea : Quest
    {
        public QuestMultiArea multiAreaQuest;
        public bool isVisited;

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (multiAreaQuest == null)
            {
                IsCompleted = true;
            } else
            {
                isVisited = true;
                IsCompleted = multiAreaQuest.CheckAreaQuests();
            }
        }
    }
}
