/*
 * Lets the player unlock the level currently selected on the map, LevelsMap.CharacterLevel.
 * Enabling the panel fills in that level's key, icon and ad label. A click logs an analytics event
 * and then either shows an Appodeal ad, whose callback leads to the unlock on the next Update, or
 * unlocks at once when the game is purchased or no ad is loaded. Unlocking saves a LevelProgress
 * with the star unlocked, then runs a coroutine that swaps the menus, re-enables the map and plays
 * the level's unlock effect and sound.
 */
using System.Collections;
using System.Collections.Generic;
using AppodealAds.Unity.Api;
using Assets.Plugins.SmartLevelsMap.Scripts;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

namespace SolveTec
{
    public class UnlockLevelGUI : MonoBehaviour
    {
        public Image icon;
        public TextMeshProUGUI bossName;
        public TextMeshProUGUI adStatus;

        /// <summary>
        /// Set by AfterUnlockAdShown and cleared by Update before it calls UnlockLevel, so each
        /// callback leads to one unlock on the next frame.
        /// </summary>
        public bool unlockAdShown=false;

        private void Update() 
        {
            if(unlockAdShown)
            {
                unlockAdShown = false;
                UnlockLevel();
            }    
        }

        private void OnEnable() 
        {
            // With no selected level, the labels and icon keep whatever they showed before.
            if (LevelsMap.CharacterLevel != null)
            {
                bossName.text = LevelsMap.CharacterLevel.level.levelKey;
                adStatus.text = "PLAY AD";
                
                icon.sprite = LevelsMap.CharacterLevel.level.spriteIcon;
            }      
        }
        
        public void UnlockLevelClicked()
        {   
            //Logs the event for seeing how many players are buying the full version
            Analytics.CustomEvent("UNLOCK_LEVEL", new Dictionary<string, object>
            {
                    { "levelKey", LevelsMap.CharacterLevel.level.levelKey },
                    { "isPurchased", Singleton<GameSettings>.Instance.IsPurchased().ToString() }
            });

            // A missing ad does not block the unlock here; the level unlocks anyway.
            if(!Singleton<GameSettings>.Instance.IsPurchased()){
                if(Appodeal.isLoaded(128))
                {
                    Singleton<AppodealManager>.Instance.onAdShownAction = AfterUnlockAdShown;
                    Appodeal.show(128);
                }else
                {
                    UnlockLevel();
                }
            }
            else
            {
                UnlockLevel();
            }
         }
        public void AfterUnlockAdShown()
        {
            unlockAdShown = true;           
        }
        public void UnlockLevel()
        {
            var levelToRemove = LevelsMap.CharacterLevel;
            LevelProgress levelProgress = new LevelProgress();
            levelProgress.levelKey = levelToRemove.level.levelKey;
            levelProgress.isStarUnlocked = true;
            // Progress is saved before the coroutine starts, so it is stored even if the effect is
            // interrupted.
            LocalRepository.Instance.Insert(levelProgress);
            StartCoroutine(UnlockEffect(levelProgress));
        }
        private IEnumerator UnlockEffect(LevelProgress lp)
        {
            // The first 0.2 s wait delays the menu swap and the map re-enable. The second delays
            // the level state update and the unlock effect and sound, which play at the selected
            // level's position.
            yield return new WaitForSeconds(0.2f);
            
            UIManager.HideUiElement("UnlockLevel", "Main Menu");
            UIManager.ShowUiElement("Menu", "Main Menu");
            UIManager.ShowUiElement("Settings", "Main Menu");
            UIManager.ShowUiElement("Left Menu", "Main Menu");

            ButtonController.mapIsLocked = false;
            yield return new WaitForSeconds(0.2f);
            LevelsMap.CharacterLevel.UpdateState(lp,false);
            LevelsMap.CharacterLevel.level.starLock.unlockEffect.StartEffect(LevelsMap.CharacterLevel.transform.position);
            SoundManager.PlayRandomSfx(LevelsMap.CharacterLevel.level.starLock.unlockClip);
        }
    }

}
