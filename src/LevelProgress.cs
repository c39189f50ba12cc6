/*
 * Stores a player's result on one level, found by levelKey, with stars, flags and best time and
 * score.
 */
namespace SolveTec
{
    public class LevelProgress : LocalModel
    {
        public int stars { get; set; }
        public bool peaceful { get; set; }
        public string levelKey { get; set; }
        public bool isStarUnlocked { get; set; }
        public bool isCompleted { get; set; }
        /// <summary>
        /// These best values are read and written as stored, with no comparison in this class.
        /// </summary>
        public float size { get ; set ; }
        public float bestTime { get ; set ; }
        public int bestScore { get ; set ; }
    }
}
