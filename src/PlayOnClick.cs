/*
 * Handles the map's play button. A level with a star lock and no progress either opens the unlock
 * panel when enough stars are earned, or shakes the star counter. A level with no lock or with
 * progress is loaded at once for purchased games. Otherwise an interstitial ad is shown when one
 * is loaded and no retries are left, and the load happens after it. When neither holds, a retry is
 * used up and the level loads.
 */
using System.Collections;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;
using SolveTec;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using static Assets.Plugins.SmartLevelsMap.Scripts.LevelsMap;
using UnityEngine.UI;

namespace SolveTec
{
    public class PlayOnClick: MonoBehaviour
    {

        public LevelProgress levelProgress;
        public TextMeshProUGUI starLabel;
        public RectTransform starIcon;
        public bool adShown;

        /// <summary>
        /// The ad callback only sets adShown, and loading begins on the next frame that sees the
        /// flag.
        /// </summary>
        void Update() {
            if (adShown) {
                adShown = false;
                StartCoroutine(StartLoadingRoutine());
            }
        }

        public void OnPlayClicked() {
           
            if (CharacterLevel.level.starLock && CharacterLevel.levelProgress == null)
            {
                
                if (PlayerStats.GetTotalStars() >= CharacterLevel.level.starLock.starsRequired) {
                    DoozyUI.UIManager.ShowUiElement("UnlockLevel", "Main Menu");
                    DoozyUI.UIManager.HideUiElement("Menu", "Main Menu");
                    DoozyUI.UIManager.HideUiElement("Upgrades", "Main Menu");
                    DoozyUI.UIManager.HideUiElement("Settings", "Main Menu");
                    DoozyUI.UIManager.HideUiElement("Left Menu", "Main Menu");
                    ButtonController.mapIsLocked = true;
                }
                else
                {
                    starLabel.rectTransform.DOPunchPosition(new Vector3(1.5f, 1.5f), 1.5f, 8, 1);
                    starIcon.DOPunchPosition(new Vector3(1.5f, 1.5f), 1.5f, 8, 1);
                }
            }
            else
            {
                if (GameSettings.Instance.IsPurchased())
                {
                    StartCoroutine(StartLoadingRoutine());
                }
                else
                {
                    if (AppodealAds.Unity.Api.Appodeal.isLoaded(AppodealAds.Unity.Api.Appodeal.INTERSTITIAL) && !GameSettings.Instance.HasRetryLeft)
                    {
                        
                        AppodealManager.Instance.onAdShownAction = OnAdShown;
                        AppodealAds.Unity.Api.Appodeal.show(AppodealAds.Unity.Api.Appodeal.INTERSTITIAL);
                    }
                    else
                    {

                        // Each load without an ad spends one retry, and StartLoadingRoutine resets
                        // the count to 5 before the scene loads.
                        GameSettings.Instance.RetryLeft -= 1;
                        StartCoroutine(StartLoadingRoutine());
                    }
                }
            }
        }

        public void OnAdShown()
        {
            adShown = true;
        }

        /// <summary>
        /// Fades the music, hides the menu panels and plays the camera exit transition. It waits
        /// 0.33 s of scaled time to match the fade, then stores the level key as last played and
        /// loads the scene of that name.
        /// </summary>
        IEnumerator StartLoadingRoutine() {

            SoundManager.Instance.musicSource.DOFade(0, .33f);
            DoozyUI.UIManager.HideUiElement("Stats", "Main Menu");
            DoozyUI.UIManager.HideUiElement("Menu", "Main Menu");
            DoozyUI.UIManager.HideUiElement("Upgrades", "Main Menu");
            DoozyUI.UIManager.HideUiElement("Settings", "Main Menu");
            DoozyUI.UIManager.HideUiElement("Left Menu", "Main Menu");
            Camera.main.GetComponent<ProCamera2DTransitionsFX>().TransitionExit();


            yield return new WaitForSeconds(.33f);
            GameSettings.Instance.RetryLeft = 5;
            GameSettings.Instance.LastPlayedLevel = CharacterLevel.level.levelKey;

            SceneManager.LoadScene(CharacterLevel.level.levelKey);
        }


    }
}
