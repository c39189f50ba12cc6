/*
 * Displays the sum of every bought passive stat's price as "+N"; for example, prices 200 and 300
 * show "+500", and an empty list shows "+0". The value is written in Start and recomputed on each
 * passive-stat update while the component is enabled.
 */
using UnityEngine;
using TMPro;
using System.Linq;

namespace SolveTec
{
    public class AdaptResetValue : MonoBehaviour
    {
        public TextMeshProUGUI usedAdaptText;

        private void Start()
        {
            usedAdaptText.text = string.Format("+{0}", PlayerStats.PassiveStatList.Select(x => x.price).Sum());
        }

        private void OnEnable() 
        {
            PlayerStats.OnPassiveStatUpdated += UpdateValue;
        }

        private void OnDisable()
        {
            PlayerStats.OnPassiveStatUpdated -= UpdateValue;
        }

        private void UpdateValue()
        {
            usedAdaptText.text = string.Format("+{0}", PlayerStats.PassiveStatList.Select(x => x.price).Sum());
        }
    }
}
