using TMPro;
using UnityEngine;

namespace SolveTec
{
    /// <summary>
    /// The results panel's badge for the current level's achievement; hidden when the level has
    /// none.
    /// </summary>
    public class AchievementBadge : MonoBehaviour
    {
        public TextMeshProUGUI achievementText;
        public GameObject completedMark;

        public void InitAchievementBadge()
        {
            Achievement achievement = LevelManager.Instance.level.achievement;
            gameObject.SetActive(achievement != null);
            if (achievement == null)
            {
                return;
            }

            achievementText.text = achievement.key;
            completedMark.SetActive(achievement.IsCompleted());
        }
    }
}
