/*
 * Counts collectables of one type while enabled, by listening to the static
 * Collectable.OnCollected event, and completes once the count reaches untilComplete. Collected
 * fragments are also kept in a list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolveTec
{
    public class QuestCollect : Quest
    {
        public CollectableType questCollectType;
        public List<Collectable> collectedFragments;

        private void Start()
        {
            collectedFragments = new List<Collectable>();
        }

        private void OnEnable()
        {
            Collectable.OnCollected += CheckCollectable;
        }

        private void OnDisable()
        {
            // Unsubscribing on disable keeps a disabled quest from counting.
            Collectable.OnCollected -= CheckCollectable;
        }

        public void CheckCollectable(Collectable collectable, Vector3 position)
        {
            if (questCollectType == collectable.type)
            {
                // Progress keeps counting past untilComplete, but CompleteQuest fires events only
                // on the first completion.
                Progress++;
                if (Progress >= untilComplete)
                {
                    CompleteQuest();
                }

                if (questCollectType == CollectableType.Fragment)
                {
                    collectedFragments.Add(collectable);
                }
            }
        }

        public override string QuestObjective()
        {
            return $"{base.QuestObjective()}";
        }
    }
}
