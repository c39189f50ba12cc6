using UnityEngine;
using TMPro;

namespace SolveTec
{
    /// <summary>
    /// Shown only for a completed level, with its best score and formatted best time. For any other
    /// level the panel deactivates itself on Start.
    /// </summary>
    public class RecordPanel : MonoBehaviour {

        public TextMeshProUGUI recordScore;
        public TextMeshProUGUI recordTime;
        

        // Use this for initialization
        void Start () {
            if (!LevelManager.levelProgress.isCompleted)
            {
                this.gameObject.SetActive(false);
            }
            else {
                recordScore.text = LevelManager.levelProgress.bestScore.ToString();
                recordTime.text = LevelManager.levelProgress.bestTime.FloatToFormattedTimeMS();
            }
            
        }

    }
}
