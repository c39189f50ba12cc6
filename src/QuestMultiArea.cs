/*
 * Groups area quests and reports whether every one of them has been visited; an empty list counts
 * as all visited.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolveTec
{
    public class QuestMultiArea : Quest
    {
        public List<QuestArea> areaQuests;

        public bool CheckAreaQuests()
        {
            foreach (QuestArea quest in areaQuests)
            {
                if (!quest.isVisited)
                    return false;
            }

            return true;
        }
    }
}
