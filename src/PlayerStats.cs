/*
 * Static helpers that read saved level, achievement and passive-stat records from LocalRepository
 * and work out the player's spendable totals. Passive stats are cached in a list that is loaded on
 * first access. Add and remove calls write to the repository first, then update that cache, then
 * raise OnPassiveStatUpdated. Score earned across levels pays for adapts, while a fixed evolve
 * budget from GameSettings pays for evolves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;

namespace SolveTec
{
    public class PlayerStats
    {
        public delegate void PassiveStatUpdated();

        public static event PassiveStatUpdated OnPassiveStatUpdated;

        /// <summary>
        /// Lazily filled cache: null means it is not yet loaded, and PassiveStatList fills it on
        /// the first read.
        /// </summary>
        private static List<PassiveStat> passiveStatList;

        public static List<PassiveStat> PassiveStatList
        {
            get
            {
                if (passiveStatList == null)
                {
                    passiveStatList = LocalRepository.Instance.GetAll<PassiveStat>().ToList();
                }

                return passiveStatList;
            }
        }

        public static float GetTotalTime()
        {
            // Sums each level's best time; with no saved levels the result is 0.
            return LocalRepository.Instance.GetAll<LevelProgress>().ToList().Select(x => x.bestTime).Sum();
        }

        public static int GetTotalScore()
        {
            return LocalRepository.Instance.GetAll<LevelProgress>().ToList().Select(x => x.bestScore).Sum();
        }

        public static int GetAvailableAdapts()
        {
            // The price of each owned passive stat is spent from the sum of best scores. For
            // example, best scores 120 and 80 with stats costing 50 and 30 leave 200 - 80 = 120.
            int adapts = PassiveStatList.Select(x => x.price).Sum();
            int scorePoints = LocalRepository.Instance.GetAll<LevelProgress>().ToList().Select(x => x.bestScore).Sum();
            return scorePoints - adapts;
        }

        public static int GetAvailableEvolves()
        {
            if (PassiveStatList.Count() > 0)
            {
                // The evolve budget minus the evolvePrice of each owned stat. For example, 10
                // points with stats costing 3 and 2 leave 5.
                return Singleton<GameSettings>.Instance.EvolvePoints - PassiveStatList.Select(x => x.evolvePrice).Sum();
            }

            return Singleton<GameSettings>.Instance.EvolvePoints;
        }

        public static List<PassiveStat> GetPassiveStats(string type)
        {
            // Filters by the exact type string and returns a new list sorted cheapest first.
            return PassiveStatList.Where(p => p.type == type).OrderBy(x => x.price).ToList();
        }

        public static int GetTotalStars()
        {
            int stars = 0;
            foreach (LevelProgress item in LocalRepository.Instance.GetAll<LevelProgress>().ToList())
            {
                stars += item.stars;
            }
            return stars;
        }

        public static void AddPassiveStat(PassiveStat passiveStat)
        {
            LocalRepository.Instance.Insert<PassiveStat>(passiveStat);
            // The cache is emptied and reloaded from the repository so it matches the stored
            // records after the insert.
            PassiveStatList.Clear();
            passiveStatList = LocalRepository.Instance.GetAll<PassiveStat>().ToList();
            if (OnPassiveStatUpdated != null)
            {
                OnPassiveStatUpdated();
            }
        }

        public static void RemovePassiveStat(PassiveStat passiveStat)
        {
            LocalRepository.Instance.Delete<PassiveStat>(passiveStat);
            PassiveStatList.Remove(passiveStat);
            if (OnPassiveStatUpdated != null)
            {
                OnPassiveStatUpdated();
            }
        }

        public static void RemoveAllPassiveStat()
        {
            LocalRepository.Instance.DeleteAll<PassiveStat>();
            PassiveStatList.Clear();
            passiveStatList = LocalRepository.Instance.GetAll<PassiveStat>().ToList();
            if (OnPassiveStatUpdated != null)
            {
                OnPassiveStatUpdated();
            }
        }

        public static int GetAchievementPoints()
        {
            // Only claimed achievements count.
            return LocalRepository.Instance.GetAll<AchievementProgress>().ToList().Where(y => y.isClaimed).Select(x => x.achievementPoints).Sum();
        }
    }
}
