/*
 * Holds the game's persistent player settings and progress counters, mirrored from PlayerPrefs
 * into private fields and written back on every change. Awake first pulls a few tuning numbers
 * from RemoteSettings and then loads each stored value through its property setter. Every setter
 * stores the field, calls PlayerPrefs.Save immediately, and for some properties raises a static
 * event that other components subscribe to. Other code reads and writes these values through
 * Singleton<GameSettings>.Instance, as LevelManager does when a level is completed.
 */
using UnityEngine;

namespace SolveTec
{
    public class GameSettings : Singleton<GameSettings>
    {
        #region Singleton

        /// <summary>
        /// base.Awake runs first, then the remote values are read, and then the stored player
        /// values.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            // These RemoteSettings reads replace the inspector defaults of the fields below; when
            // no remote value exists, the fallbacks 5, 5 and 4 are used rather than the field
            // initialisers.
            retryPerAd  = RemoteSettings.GetInt("RETRY_PER_AD", 5);
            evolvesPerAd  = RemoteSettings.GetInt("EVOLVE_PER_AD", 5);
            rateInterval  = RemoteSettings.GetInt("RATE_INTERVAL", 4);

            // Loading goes through the property setters, not the fields, so each stored value is
            // written back and saved again. The setters also raise their events: the music, SFX
            // and evolve events always fire, OnNoRetryLeft fires when the stored retry count is
            // zero or less, and OnPurchasedAdFree fires when AD_FREE is 1. Any subscribers
            // attached before this Awake receive them.
            LastPlayedLevel = PlayerPrefs.GetString("LAST_PLAYED", "Cave Entrance");
            SFXSetting      = PlayerPrefs.GetInt("SETTING_SFX", 1);
            MusicSetting    = PlayerPrefs.GetInt("SETTING_MUSIC", 1);
            AdFree          = PlayerPrefs.GetInt("AD_FREE", 0);
            UnlockLevels    = PlayerPrefs.GetInt("UNLOCK_LEVELS", 0);
            EvolvePoints    = PlayerPrefs.GetInt("EVOLVE_POINTS", 5);
            RetryLeft       = PlayerPrefs.GetInt("RETRY_LEFT", 5);
            SamSamsGrace    = PlayerPrefs.GetInt("SAMSAMS_GRACE", 3);
            ShareCount      = PlayerPrefs.GetInt("SHARE_COUNT", 0);
            ShowRateDialogCount = PlayerPrefs.GetInt("SHOW_RATE_DIALOG", 0);
            HasRated        = PlayerPrefs.GetInt("HAS_RATED", 0);

            // The ability flags use the same PlayerPrefs keys that HasAbility reads, so
            // HasAbility("DASH") reflects the Dash value.
            Dash            = PlayerPrefs.GetInt("DASH", 0);
            Blaster         = PlayerPrefs.GetInt("BLASTER", 0);
            Bubble          = PlayerPrefs.GetInt("BUBBLE", 0);
            Spin            = PlayerPrefs.GetInt("SPIN", 0);
            PrimaryAbility  = PlayerPrefs.GetString("PRIMARY_ABILITY", string.Empty);
            SecondaryAbility = PlayerPrefs.GetString("SECONDARY_ABILITY", string.Empty);
            LastCompletedLevel = PlayerPrefs.GetString("LAST_COMPLETED_PLAYED", string.Empty);
        }

        #endregion

        #region Settings items

        /// <summary>
        /// questScore is the point value of one completed quest. LevelManager.GetStarPoints returns
        /// it for each finished quest, so three quests give 90 with the default of 30.
        /// </summary>
        public int questScore = 30;
        public int retryPerAd = 3;
        public int evolvesPerAd = 3;
        public int rateInterval = 4;

        #endregion

        #region Variables (Events and Properties)

        public delegate void MusicSettingChanged(int newValue);
        /// <summary>
        /// The event is static, so subscribers attach to the type and not to a particular instance,
        /// and they stay attached until they unsubscribe.
        /// </summary>
        public static event MusicSettingChanged OnMusicSettingChanged;
        public int MusicSetting
        {
            get { return musicSetting; }
            set
            {
                // The order is store, save, notify. A listener that reads MusicSetting inside the
                // callback therefore already sees the new value.
                musicSetting = value;
                PlayerPrefs.SetInt("SETTING_MUSIC", value);
                PlayerPrefs.Save();

                if (OnMusicSettingChanged != null)
                {
                    OnMusicSettingChanged(value);
                }
            }
        }

        public delegate void SFXSettingChanged(int newValue);
        public static event SFXSettingChanged OnSFXSettingChanged;
        public int SFXSetting
        {
            get { return sfxSetting; }
            set
            {
                sfxSetting = value;
                PlayerPrefs.SetInt("SETTING_SFX", value);
                PlayerPrefs.Save();

                if (OnSFXSettingChanged != null)
                {
                    OnSFXSettingChanged(value);
                }
            }
        }

        public string LastPlayedLevel
        {
            get { return lastPlayedLevel; }
            set
            {
                lastPlayedLevel = value;
                PlayerPrefs.SetString("LAST_PLAYED", value);
                PlayerPrefs.Save();
            }
        }

        public string LastCompletedLevel
        {
            get { return lastCompletedLevel; }
            set
            {
                lastCompletedLevel = value;
                PlayerPrefs.SetString("LAST_COMPLETED_PLAYED", value);
                PlayerPrefs.Save();
            }
        }

        public delegate void EvolveChanged();
        /// <summary>
        /// The event has no arguments, so listeners read EvolvePoints themselves after the change.
        /// </summary>
        public static event EvolveChanged OnEvolvesChanged;
        public int EvolvePoints
        {
            get { return evolvePoints; }
            set
            {   
                evolvePoints = value;
                PlayerPrefs.SetInt("EVOLVE_POINTS", value);
                PlayerPrefs.Save();

                if (OnEvolvesChanged != null)
                {
                    OnEvolvesChanged();
                }
            }
        }

        public delegate void InsufficientEvolves();
        public static event InsufficientEvolves OnInsufficientEvolves;
        /// <summary>
        /// Only checks the evolves left; it never deducts, as the spent evolves are the saved stats'
        /// evolve prices. A cost equal to what is left passes.
        /// </summary>
        public bool ConsumeEvolves(int cost)
        {
            // Subscribers to OnInsufficientEvolves are notified before false is returned, so a
            // prompt can be shown without the caller doing anything else.
            if (cost > PlayerStats.GetAvailableEvolves())
            {
                if (OnInsufficientEvolves != null)
                {
                    OnInsufficientEvolves();
                }
                return false;
            }

            return true;
        }

        public delegate void NoRetryLeft();
        public static event NoRetryLeft OnNoRetryLeft;
        public int RetryLeft
        {
            get { return retryLeft; }
            set
            {
                // There is no clamping. The event fires on every set at or below zero, so setting
                // 0 twice or going to -1 notifies each time.
                retryLeft = value;
                PlayerPrefs.SetInt("RETRY_LEFT", value);
                PlayerPrefs.Save();

                if (retryLeft <= 0)
                {
                    if (OnNoRetryLeft != null)
                    {
                        OnNoRetryLeft();
                    }
                }
            }
        }
        public bool HasRetryLeft
        {
            // HasRetryLeft reads through the property, so it matches the saved value: 1 gives
            // true, 0 or a negative value gives false.
            get { return RetryLeft > 0; }
        }

        public delegate void PurchasedAdFree();
        public static event PurchasedAdFree OnPurchasedAdFree;
        public int AdFree
        {
            get { return adFree; }
            set
            {
                adFree = value;
                PlayerPrefs.SetInt("AD_FREE", value);
                PlayerPrefs.Save();

                // Only the exact value 1 counts as purchased and fires the event. Any other value,
                // such as 2, is saved but both the event and IsPurchased treat it as not
                // purchased.
                if (adFree == 1)
                {
                    if (OnPurchasedAdFree != null)
                    {
                        OnPurchasedAdFree();
                    }
                }
            }
        }
        public bool IsPurchased()
        {
            // IsPurchased reads the cached field, so it is only correct after Awake has loaded
            // AD_FREE.
            return adFree == 1;
        }

        public int UnlockLevels
        {
            get { return unlockLevels; }
            set
            {
                unlockLevels = value;
                PlayerPrefs.SetInt("UNLOCK_LEVELS", value);
                PlayerPrefs.Save();
            }
        }

        public string PrimaryAbility
        {
            get { return primaryAbility; }
            set
            {
                primaryAbility = value;
                PlayerPrefs.SetString("PRIMARY_ABILITY", value);
                PlayerPrefs.Save();
            }
        }

        public string SecondaryAbility
        {
            get { return secondaryAbility; }
            set
            {
                secondaryAbility = value;
                PlayerPrefs.SetString("SECONDARY_ABILITY", value);
                PlayerPrefs.Save();
            }
        }

        public int ShareCount
        {
            get { return shareCount; }
            set
            {
                shareCount = value;
                PlayerPrefs.SetInt("SHARE_COUNT", value);
                PlayerPrefs.Save();
            }
        }

        public int SamSamsGrace
        {
            get { return samsamsGrace; }
            set
            {
                samsamsGrace = value;
                PlayerPrefs.SetInt("SAMSAMS_GRACE", value);
                PlayerPrefs.Save(); 
            }
        }
        
        public int ShowRateDialogCount
        {
            get { return showRateDialogCount; }
            // ShowRateDialogCount is increased by one in LevelManager.CompleteLevel each time a
            // level is finished.
            set
            {
                showRateDialogCount = value;
                PlayerPrefs.SetInt("SHOW_RATE_DIALOG", value);
                PlayerPrefs.Save(); 
            }
        }

        public int HasRated
        {
            get { return hasRated; }
            set
            {
                hasRated = value;
                PlayerPrefs.SetInt("HAS_RATED", value);
                PlayerPrefs.Save(); 
            }
        }
        public int Dash
        {
            get { return dash; }
            set
            {
                dash = value;
                PlayerPrefs.SetInt("DASH", value);
                PlayerPrefs.Save();
            }
        }

        public int Blaster
        {
            get { return blaster; }
            set
            {
                blaster = value;
                PlayerPrefs.SetInt("BLASTER", value);
                PlayerPrefs.Save();
            }
        }

        public int Bubble
        {
            get { return bubble; }
            set
            {
                bubble = value;
                PlayerPrefs.SetInt("BUBBLE", value);
                PlayerPrefs.Save();
            }
        }

        public int Spin
        {
            get { return spin; }
            set
            {
                spin = value;
                PlayerPrefs.SetInt("SPIN", value);
                PlayerPrefs.Save();
            }
        }

        // Private Vars
        private int musicSetting;
        /// <summary>
        /// These are the backing fields for the properties above. They hold zero or null until
        /// Awake loads them.
        /// </summary>
        private int sfxSetting;
        private string lastPlayedLevel;
        private string lastCompletedLevel;
        private int evolvePoints;
        private int retryLeft;
        private int adFree;
        private int unlockLevels;
        private string primaryAbility;
        private string secondaryAbility;
        private int shareCount;
        private int samsamsGrace;
        private int showRateDialogCount;
        private int hasRated;
        private int dash;
        private int blaster;
        private int bubble;
        private int spin;

        #endregion

        public string playStoreUrl;
        public string IOSUrl;

        /// <summary>
        /// HasAbility reads PlayerPrefs directly instead of a cached field. It returns true only
        /// when the stored integer is exactly 1. For example, after Dash = 1, HasAbility("DASH") is
        /// true, but with Dash = 2 it is false. Keys that were never stored read as 0 and return
        /// false.
        /// </summary>
        public bool HasAbility(string abilityType)
        {
            if (PlayerPrefs.GetInt(abilityType, 0) == 1)
            {
                return true;
            }
            
            return false;
        }
    }
}
