using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;

namespace SolveTec
{
    /// <summary>
    /// Shows the player's size level as a number and an icon that fills toward the next level cap.
    /// It punches and drains the icon on level-up.
    /// </summary>
    public class SizeGUI : MonoBehaviour
    {

        public TextMeshProUGUI sizeText;
        public Image sizeIcon;
        private bool effectIsPlaying = false;

        void OnEnable()
        {
            Player.OnScoreChanged += UpdateFillIcon;
            Player.OnSizeLevelChanged += LevelUpEffect;

        }

        void OnDisable()
        {
            Player.OnScoreChanged -= UpdateFillIcon;
            Player.OnSizeLevelChanged -= LevelUpEffect;
        }

        public void LevelUpEffect(Player player)
        {
            // Blocks a second level-up effect until the drain tween completes and clears the flag.
            // The text still updates every time.
            if (!effectIsPlaying)
            {
                effectIsPlaying = true;
                var sequence = DOTween.Sequence();
                sequence.Append(sizeIcon.rectTransform.DOPunchScale(new Vector3(1.5f, 1.5f, 1.5f), 1f, 10, 2f)).
                    Append(
                        sizeIcon.DOFillAmount(0, .3f).OnComplete(()=> effectIsPlaying = false));
            }

            sizeText.text = player.GetSizeLevel().ToString();
        }

        public void UpdateFillIcon(Player player)
        { 
            SizeLevelChanged(player.GetSizeLevel());

            // The font grows to 40 while the fill moves, both starting at zero. It shrinks back to
            // 30 once they finish.
            var sequence = DOTween.Sequence();
            sequence.Insert(0f, sizeText.DOFontSize(40, .2f)).
                Insert(0f, sizeIcon.DOFillAmount(CalculateFill(player), .3f)).
                Append(
                    sizeText.DOFontSize(30, .3f));
        }

        float CalculateFill(Player player)
        {
            float fill;
            float toCount;

            // Past the last cap there is no next band, so the icon shows full.
            if (player.GetSizeLevel() >= player.levelCaps.Length)
            {
                return 1;
            }

            // The fill is the progress inside the current band. With caps 100, 250 and 500, a
            // score of 175 at level 1 gives 75 / 150 = 0.5, and a score of 40 at level 0 gives 40
            // / 100 = 0.4.
            if (player.GetSizeLevel() == 0)
            {
                toCount = player.GetScore();
                fill = player.levelCaps[player.GetSizeLevel()];

            }
            else
            {
                toCount = player.GetScore() - player.levelCaps[player.GetSizeLevel() - 1];
                fill = player.levelCaps[player.GetSizeLevel()] - player.levelCaps[player.GetSizeLevel() - 1];
            }

            return toCount / fill;
        }


        public void SizeLevelChanged(int newSizeLevel)
        {
            sizeText.text = newSizeLevel.ToString();
        }
    }
}
