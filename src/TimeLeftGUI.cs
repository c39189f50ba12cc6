using DG.Tweening;
using UnityEngine;
using TMPro;

namespace SolveTec
{
    /// <summary>
    /// Shows the level's remaining time and pulses the text red and yellow with a sound on each
    /// update once time drops under timeAlertStart.
    /// </summary>
    public class TimeLeftGUI : MonoBehaviour
    {

        public AudioClip timeClip;
        public TextMeshProUGUI timeText;
        public float timeAlertStart = 15;

        void OnEnable()
        {
            LevelManager.OnLevelTimeChanged += UpdateTime;
            LevelManager.OnTimerTick += UpdateTime;
        }

        void OnDisable()
        {
            LevelManager.OnLevelTimeChanged -= UpdateTime;
            LevelManager.OnTimerTick -= UpdateTime;

        }

        public void UpdateTime(float time)
        {

            // The float argument is ignored and the time left is read again. The "00" format
            // rounds to at least two digits, so 7.6 shows as "08".
            timeText.text = string.Format("{0:00}", LevelManager.Instance.GetTimeLeft());
         
            if (LevelManager.Instance.GetTimeLeft() < timeAlertStart && GameManager.State != default(GameState))
            {
                PlayTimeSequence();
            }
            else if(timeText.color != Color.white) {
                timeText.color = Color.white;
            }

        }

        void PlayTimeSequence() {
            SoundManager.PlaySingle(timeClip);

            // The prepended interval moves the first pair to start at 0.01 s. Size 40 and red come
            // in over 0.2 s, then at 1 s the text eases back to 30 and yellow.
            var sequence = DOTween.Sequence();
            sequence.Insert(0f, timeText.DOFontSize(40, .2f)).
                Insert(0f, timeText.DOColor(Color.red, .2f)).
                PrependInterval(0.01f).
                Insert(1f, timeText.DOFontSize(30, .3f)).
                Insert(1f, timeText.DOColor(Color.yellow, .3f));
        }


       

    }
}
