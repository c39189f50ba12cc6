using UnityEngine;
using TMPro;
using SolveTec;
using UnityEngine.UI;

namespace SolveTec
{
    /// <summary>
    /// Each frame, copies the player's progress string into the indicator text.
    /// </summary>
    public class ProgressIndicator : MonoBehaviour {

        public TextMeshProUGUI indicatorText;

        public Player player;

        // Update is called once per frame
        void Update()
        {
            indicatorText.text = player.getPlayerProgress();
        }
    }
}
