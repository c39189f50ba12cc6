/*
 * Counts every destroyed target, whoever the attacker was. It completes at untilComplete and
 * otherwise shows the remaining count as a green label at the target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolveTec
{
    public class QuestEliminate : Quest
    {
        public void OnTargetDestroyed(Destructible destructible)
        {
            Progress++;
            if (Progress >= untilComplete)
            {
                CompleteQuest();
            }
            else
            {
                // The label is skipped on the kill that completes the quest.
                Singleton<EffectManager>.Instance.labelEffect.StartEffect(QuestObjective(), destructible.cTransform.position, null, EffectColor.Green, 2f, Direction.Down);
            }
        }

        public override string QuestObjective()
        {
            return $"{untilComplete - Progress} Left";
        }
    }
}
