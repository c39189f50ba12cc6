/*
 * Builds a static map from each configured achievement's key to a pair holding its saved progress,
 * completion flag, category and sort order, while summing the points on offer and the points
 * already claimed. Awake loads the map and subscribes UpdateProgress to game state changes, so
 * pending progress is written to the local repository and cleared on every change. The map and
 * pending list are static and outlive the instance, and reloading writes pending entries out
 * before replacing the list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SolveTec {

    public class AchievementProgressPair {
        public Achievement achievement;
        public AchievementProgress progress;

        public bool isCompleted;
        public string category;
        public float order;

        public bool hasProgress {
            get { return progress != null; }
        }
    }

    public class AchievementManager : Singleton<AchievementManager> {
        public Achievement richestFin;
        public Achievement justInTime;
        public Achievement allthestarfish;
        public Achievement share;
        /// <summary>
        /// Rebuilt from scratch on each LoadAchievements call.
        /// </summary>
        public static Dictionary<string, AchievementProgressPair> achievementMap;
        public List<Achievement> achievements;

        public static List<AchievementProgress> updatedProgress;

        public float totalAvailablePoints;
        public float currentTotalScore;

        public override void Awake() {
            base.Awake();

            LoadAchievements();

            GameManager.OnStateChanged += UpdateProgress;
        }

        public void UpdateProgress(GameState state) {
            // The new state is ignored; any state change writes out and empties the pending list.
            LocalRepository.Instance.UpdateAll(updatedProgress);
            updatedProgress.Clear();
        }

        public void LoadAchievements() {
            // Progress still pending from the last scene is saved before the list is replaced.
            if (updatedProgress != null) {
                LocalRepository.Instance.UpdateAll(updatedProgress);
            }
            updatedProgress = new List<AchievementProgress>();

            achievementMap = new Dictionary<string, AchievementProgressPair>();
            totalAvailablePoints = 0;
            currentTotalScore = 0;

            var savedProgress = LocalRepository.Instance.GetAll<AchievementProgress>().ToList();

            // Without a list the map stays empty and both totals stay zero.
            if (achievements == null) {
                return;
            }

            foreach (var item in achievements) {
                var newPair = new AchievementProgressPair();

                newPair.achievement = item;
                newPair.category = item.category;
                newPair.order = item.order;

                // Dictionary.Add throws on a duplicate key, so every configured key must be
                // unique.
                achievementMap.Add(item.key, newPair);

                totalAvailablePoints += item.scoreReward;
            }

            foreach (var item in savedProgress) {
                // Saved entries with no matching configured achievement are skipped.
                if (achievementMap.ContainsKey(item.key)) {

                    achievementMap[item.key].progress = item;

                    if (item.isCompleted) {
                        achievementMap[item.key].isCompleted = true;
                        // Only entries that are both completed and claimed add score: rewards 10
                        // and 20, with the first claimed and the second only completed, give
                        // currentTotalScore 10 out of 30 available.
                        if (item.isClaimed) {
                            currentTotalScore += achievementMap[item.key].achievement.scoreReward;
                        }
                    }
                }
            }

            Debug.Log("Achievements loaded");
        }

        public List<AchievementProgressPair> GetAchievementPairsByCategory(string category) {
            var list = achievementMap.Values.Where(x => x.category == category).ToList();

            // order by
            list.Sort((order1, order2) => order1.order.CompareTo(order2.order));

            return list;
        }
    }
}
