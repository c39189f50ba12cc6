/*
 * Counts destroyed targets whose last attacker's creature is the Player. Until untilComplete is
 * reached, it shows how many remain as a green label at each target, then it completes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolveTec
{
    public class QuestEat : Quest
    {
        public void OnTargetDestroyed(Destructible destructible)
        {
            if (destructible.lastAttacker.creature is Player)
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
            // For example, untilComplete 5 and progress 2 gives "3 left".
            return $"{untilComplete - Progress} left";
        }
    }
}
