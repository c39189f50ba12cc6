using UnityEngine;

namespace SolveTec
{
    /// <summary>
    /// An achievement's settings; its progress is the AchievementProgress saved under its key and
    /// held in AchievementManager.achievementMap.
    /// </summary>
    public class Achievement : ScriptableObject
    {
        public string key;
        public string category;
        public int order;
        public int scoreReward;
        public AchievementType type;
        public int untilComplete;

        /// <summary>
        /// Adds value to the progress, or sets it, and completes the achievement at untilComplete.
        /// A first change is saved at once, later ones on the next game state change; a key the map
        /// lacks changes nothing.
        /// </summary>
        public void UpdateAchievement(int value, bool add = false)
        {
            AchievementProgressPair pair;
            if (AchievementManager.achievementMap == null || !AchievementManager.achievementMap.TryGetValue(key, out pair))
            {
                return;
            }

            bool isNew = pair.progress == null;
            if (isNew)
            {
                pair.progress = new AchievementProgress();
                pair.progress.key = key;
                pair.progress.name = name;
                pair.progress.category = category;
                pair.progress.achievementPoints = scoreReward;
            }

            pair.progress.progress = add ? pair.progress.progress + value : value;

            if (pair.progress.progress >= untilComplete)
            {
                pair.progress.isCompleted = true;
                pair.isCompleted = true;
            }

            // A first update is saved at once with its progress; later ones wait for the state change.
            if (isNew)
            {
                LocalRepository.Instance.Insert(pair.progress);
            }

            if (!AchievementManager.updatedProgress.Contains(pair.progress))
            {
                AchievementManager.updatedProgress.Add(pair.progress);
            }
        }

        public bool IsCompleted()
        {
            AchievementProgressPair pair;
            return AchievementManager.achievementMap != null && AchievementManager.achievementMap.TryGetValue(key, out pair) && pair.isCompleted;
        }
    }
}
