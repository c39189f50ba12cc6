using UnityEngine;
using TMPro;
using DG.Tweening;

namespace SolveTec
{
    /// <summary>
    /// Keeps the score text in step with the player's score through the score-changed event.
    /// </summary>
    public class ScoreGUI : MonoBehaviour
    {

        private Player player;
        public TextMeshProUGUI scoreText;

        void Start()
        {
            player = (Player)FindObjectOfType(typeof(Player));
        }

        void OnEnable()
        {
            Player.OnScoreChanged += UpdateScore;

            // Unity runs OnEnable before Start on the first enable, so player is still null then.
            // Only later re-enables refresh the text here.
            if (player != null)
            {
                UpdateScore(player);
            }
        }

        
        void OnDisable()
        {
            Player.OnScoreChanged -= UpdateScore;
        }


        public void UpdateScore(Player player)
        {
            scoreText.text = player.GetScore().ToString();
        }


    }
}
