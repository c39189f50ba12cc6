using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

namespace SolveTec
{
    /// <summary>
    /// Effect label on the GUI
    /// </summary>
    public class EffectGUI : Effect
    {

        /// <summary>
        /// Start effect with object pooling 
        /// </summary>
        /// <param name="value">Display value</param>
        /// <param name="parent">Parent the label is placed at.</param>
        public void StartEffect(string value, Transform parent)
        {
            var pool = GetPool(parent);

            var currentLabel = pool.GetPooledObject();
            // The pool may return null, and then no label is shown.
            if (currentLabel == null)
            {
                return;
            }
            currentLabel.SetActive(true);
            currentLabel.transform.position = parent.position;
            TextMeshProUGUI tmpText = currentLabel.GetComponent<TextMeshProUGUI>();
            tmpText.text = value;

            // Temporary timer for how long fade in takes
            float tempTimer = displayDuration / 4;

            // Play tween
            Sequence tween = DOTween.Sequence();
            tween.Insert(0f, currentLabel.transform.DOScale(1, tempTimer));
            tween.Insert(0f, tmpText.DOFade(1, tempTimer));
            tween.Insert(0f, currentLabel.transform.transform.DOMoveY(parent.position.y + 30, displayDuration));
            // Fade out starts at 1 second regardless of duration, running three quarters of it.
            tween.Insert(1f, tmpText.DOFade(0, tempTimer * 3));
            tween.SetEase(Ease.OutFlash);
            tween.Play();
        }
    }
}
