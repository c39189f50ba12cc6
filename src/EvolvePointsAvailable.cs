/*
 * Shows the available evolve count and animates changes to it. OnEnable writes the value without
 * animation and then subscribes to events. Passive-stat updates and evolve-count changes both
 * refresh the text and play a small scale punch. An insufficient-evolves event plays a sound and
 * then a punch-then-shake sequence on the number, the icon and the evolve button.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace SolveTec
{
    public class EvolvePointsAvailable : MonoBehaviour
    {
        public TextMeshProUGUI availableEvolvesText;
        public RectTransform iconTransform;
        public RectTransform evolveButton;
        public AudioClip notifySFX;

        private void OnEnable()
        {
            SetAvailableEvolves();
            PlayerStats.OnPassiveStatUpdated += UpdateValue;
            GameSettings.OnEvolvesChanged += UpdateValue;
            GameSettings.OnInsufficientEvolves += NotifyEffect;
            
        }

        private void OnDisable()
        {
            PlayerStats.OnPassiveStatUpdated -= UpdateValue;
            GameSettings.OnEvolvesChanged -= UpdateValue;
            GameSettings.OnInsufficientEvolves -= NotifyEffect;

        }

        private void SetAvailableEvolves()
        {
            availableEvolvesText.text = PlayerStats.GetAvailableEvolves().ToString();
            
        }

        private void UpdateValue()
        {
            SetAvailableEvolves();
            IncreaseEffect();
            
        }

        /// <summary>
        /// Adapter that matches the int signature of the evolves-changed event. The argument is
        /// ignored and the count is read again from PlayerStats.
        /// </summary>
        private void UpdateValue(int newValue)
        {
            UpdateValue();
        }

        private void NotifyEffect()
        {
                SoundManager.PlayRandomSfx(notifySFX);
                // Insert at 0 makes the icon punch start together with the text punch. The button
                // shake is appended after them, so it starts only when that first 1 s block has
                // ended.
                var sequence = DOTween.Sequence();
                 sequence
                .Append(availableEvolvesText.rectTransform.DOPunchPosition(new Vector3(1.5f, 1.5f),1.0f,10,1.0f,false))
                .Insert(0f, iconTransform.DOPunchPosition(new Vector3(1.5f, 1.5f),1.0f,10,1.0f,false))
                .Append(evolveButton.DOShakeAnchorPos(1.5f, 10f, 5, 10, false))
                .SetEase(Ease.InSine)
                .Play();
            
        }

        private void IncreaseEffect()
        {
            // The negative x and positive y make the label squash horizontally while it stretches
            // vertically, over 0.3 s.
            availableEvolvesText.rectTransform.DOPunchScale(new Vector3(-0.1f, 0.1f),0.3f,2,1.0f);
        }




    }
}
