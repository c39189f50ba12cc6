using UnityEngine;
using UnityEngine.UI;

namespace SolveTec
{
    /// <summary>
    /// Sets a toggle from a saved preference, where a missing key counts as on. Its handlers write
    /// 1 or 0 into the music, sound-effect and level-unlock settings.
    /// </summary>
    public class SettingGUI : MonoBehaviour {

        public string prefKey;
        public Toggle toggle;

        public void Start()
        {
            if (PlayerPrefs.GetInt(prefKey, 1) == 1)
            {
                toggle.isOn = true;
            }
            else
            {
                toggle.isOn = false;
            }
        }

        public void ToggleMusic(bool isActive)
        {
            GameSettings.Instance.MusicSetting = isActive ? 1 : 0;


        }

        public void ToggleSFX(bool isActive)
        {
            GameSettings.Instance.SFXSetting = isActive ? 1 : 0;

        }

        public void ToggleLevels(bool isActive)
        {
            GameSettings.Instance.UnlockLevels = isActive ? 1 : 0;

        }
    }
}
