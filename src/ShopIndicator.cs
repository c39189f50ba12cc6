/*
 * On enable, shows and animates the shop indicator when the player has adapts to spare. If passive
 * stats have been bought, available adapts must exceed 1.5 times the cheapest bought price. If
 * none have been bought, they must exceed 150. Otherwise the indicator object is hidden. For
 * example, a cheapest price of 200 needs more than 300 adapts.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace SolveTec
{
    public class ShopIndicator : MonoBehaviour
    {
        public RectTransform shopTransform;
        public GameObject shopObject;
        public AudioClip sfx;

        private void OnEnable() 
        {
            Debug.Log(PlayerStats.PassiveStatList.Count);
            if(PlayerStats.PassiveStatList.Count > 0)
            {
                var min= PlayerStats.PassiveStatList.Min(ps=>ps.price);
                if(PlayerStats.GetAvailableAdapts() > min*1.5)
                {
                     shopIndicatorEffect();
                }
                else 
                {
                    shopObject.SetActive(false);
                }
                     
                
            }
            else if (PlayerStats.GetAvailableAdapts() > 150)
            {
                 shopIndicatorEffect();
            }
            else
            {
                shopObject.SetActive(false);
            }
            
        }

        private void shopIndicatorEffect()
        {
            shopObject.SetActive (true);
            // Punches the scale outward for 1 s with 5 vibrations and then plays a random variant
            // of the sound.
            shopTransform.DOPunchScale(new Vector3(1.2f, 1.2f, 1.2f),1f,5,2.0f);
            SoundManager.PlayRandomSfx(sfx);
        }
    }
}
