/*
 * Counts hits on targets, optionally only those by an attacker whose object name matches
 * damagedBy. Until the count is reached, it shows progress as a green label at each target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolveTec
{
    public class QuestDamage : Quest
    {
        /// <summary>
        /// "none" accepts any attacker.
        /// </summary>
        public string damagedBy = "none";

        public void OnTargetDamaged(Destructible destructible)
        {
            if (damagedBy == "none" || damagedBy == destructible.lastAttacker.name)
            {
                Progress++;
                if (Progress >= untilComplete)
                {
                    CompleteQuest();
                }
                else
                {
                    Singleton<EffectManager>.Instance.labelEffect.StartEffect(QuestObjective(), destructible.cTransform.position, null, EffectColor.Green, 2f, Direction.Down);
                }
            }
        }

        public override string QuestObjective()
        {
            return $"{Progress} / {untilComplete}";
        }
    }
}
