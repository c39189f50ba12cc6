/*
 * Stores one player's progress on a single achievement as a SQLite row, with completion and claim
 * flags and the points it gives.
 */
namespace SolveTec
{
    public class AchievementProgress : LocalModel {
        /// <summary>
        /// Indexed so that rows can be found by achievement key without a full table scan.
        /// </summary>
        [SQLite4Unity3d.Indexed]
        public string key { get ; set ; }
        public string name { get; set; }
        public string category { get; set; }
        public int progress { get; set; }
        public bool isCompleted { get; set; }
        public bool isClaimed { get; set; }
        public int achievementPoints { get; set; }
        public int evolvePoints { get ; set ; }
    }
}
