/*
 * Shows a "+N" evolve total. Start and passive-stat updates recompute it as the sum of evolvePrice
 * over every bought passive stat. The evolves-changed event instead writes the number it carries
 * directly.
 */
using UnityEngine;
using TMPro;
using System.Linq;

namespace SolveTec
{
    public class EvolveResetValue : MonoBehaviour
    {
        public TextMeshProUGUI usedEvolvesText;

        private void Start() 
        {
            UpdateValue();
        }

        private void OnEnable() 
        {
            GameSettings.OnEvolvesChanged += UpdateValue;
            PlayerStats.OnPassiveStatUpdated += UpdateValue;
        }

        private void OnDisable() 
        {
            GameSettings.OnEvolvesChanged -= UpdateValue;
            PlayerStats.OnPassiveStatUpdated -= UpdateValue;
        }
        /// <summary>
        /// This overload is the one bound to the int-argument evolves event. It shows the passed
        /// number, not the summed prices, so the label can differ from the recomputed sum until the
        /// next passive-stat update.
        /// </summary>
        private void UpdateValue(int newValue)
        {
            usedEvolvesText.text = string.Format("+{0}",newValue);
        }
        private void UpdateValue()
        {
            usedEvolvesText.text = string.Format("+{0}", PlayerStats.PassiveStatList.Select(x => x.evolvePrice).Sum());
        }
    }
}
