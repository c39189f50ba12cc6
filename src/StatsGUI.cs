/*
 * Fills up to four labels with player totals: time formatted by FloatToFormattedTime, available
 * adapts in the score label, total stars, and available evolves. Each label is null-checked, so a
 * scene may leave any of them unassigned. Values load on enable and in Start, and reload on every
 * passive-stat update.
 */
using TMPro;
using UnityEngine;

namespace SolveTec
{
    public class StatsGUI : MonoBehaviour
    {
        public TextMeshProUGUI evolves;
        public TextMeshProUGUI score;
        public TextMeshProUGUI time;
        public TextMeshProUGUI stars;

        /// <summary>
        /// Unity calls OnEnable before Start, so the first activation loads the stats twice.
        /// </summary>
        private void Start()
        {
            LoadStats();
        }

        private void OnEnable()
        {
            LoadStats();
            PlayerStats.OnPassiveStatUpdated += UpdateStats;
        }

        private void OnDisable()
        {
            PlayerStats.OnPassiveStatUpdated -= UpdateStats;
        }

        private void UpdateStats()
        {
            LoadStats();
        }

        public void LoadStats()
        {
            if (time != null)
            {
                time.text = PlayerStats.GetTotalTime().FloatToFormattedTime();
            }
            if (score != null)
            {
                score.text = PlayerStats.GetAvailableAdapts().ToString();
            }
            if (stars != null)
            {
                stars.text = PlayerStats.GetTotalStars().ToString();
            }
            if (evolves != null)
            {
                evolves.text = PlayerStats.GetAvailableEvolves().ToString();
            }
        }
    }

}
