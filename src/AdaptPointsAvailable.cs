/*
 * Shows the player's available adapts in a label and keeps it up to date. OnEnable writes the
 * value immediately and then subscribes to passive-stat updates. A passive row's
 * insufficient-adapts event makes both the number and its icon shake. OnDisable removes both
 * handlers.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

namespace SolveTec
{
    public class AdaptPointsAvailable : MonoBehaviour
    {
        public TextMeshProUGUI availableAdaptsText;
        public RectTransform iconTransform;

        private void OnEnable()
        {
            UpdateValue();
            PlayerStats.OnPassiveStatUpdated += UpdateValue;
            PassiveRowGUI.OnInsufficientAdapts += AdaptNotifyEffect;
        }

        private void OnDisable()
        {
            PlayerStats.OnPassiveStatUpdated -= UpdateValue;
            PassiveRowGUI.OnInsufficientAdapts -= AdaptNotifyEffect;
        }

        private void UpdateValue()
        {
            availableAdaptsText.text = PlayerStats.GetAvailableAdapts().ToString();
            
        }

        private void AdaptNotifyEffect()
        {
            // Both punches use the same offset, duration and vibrato, so the text and the icon
            // move in step for 1.5 s.
            availableAdaptsText.rectTransform.DOPunchPosition(new Vector3(1.5f, 1.5f),1.5f,8,1.0f,false);
            iconTransform.DOPunchPosition(new Vector3(1.5f, 1.5f),1.5f,8,1.0f,false);
        }
    }
}
