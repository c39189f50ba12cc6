/*
 * Grants an AdReward from a button. Purchased games receive it at once. Otherwise a loaded
 * Appodeal ad is shown and the reward follows after the ad; if no ad is loaded, a not-ready
 * message appears and nothing is granted.
 */
using AppodealAds.Unity.Api;
using TMPro;
using UnityEngine;

namespace SolveTec
{
    public class SkillAction: MonoBehaviour
    {
        public TextMeshProUGUI statusText;
        public AdReward reward;

        /// <summary>
        /// Set by the ad-shown callback and cleared on the next Update before getReward runs, so
        /// the reward is granted from Update, not inside the callback, and only once per flag.
        /// </summary>
        public bool actionAdShown=false;
        private void Update() 
        {
            if(actionAdShown)
            {
                actionAdShown = false;
                reward.getReward();
            }    
        }
        
        public void AfterActionAdShown()
        {
            actionAdShown = true;           
        }
        public void ActionButtonClicked()
        {
            if(!Singleton<GameSettings>.Instance.IsPurchased()){
                 if(Appodeal.isLoaded(128))
                {
                    // The callback is registered before show is called, so it is already in place
                    // when the ad reports that it was shown.
                    Singleton<AppodealManager>.Instance.onAdShownAction = AfterActionAdShown;
                    Appodeal.show(128);
                    
                }else
                {
                    statusText.text = "Ad not ready";
                }
            }
            else
            {
                reward.getReward();
            }
        }
    }
}
