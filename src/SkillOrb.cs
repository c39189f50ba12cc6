/*
 * Shows its ability's sprite and destroys itself at start when that ability is already owned;
 * ObtainSkill stores 1 under the skill name in PlayerPrefs and shows a 3.3-second unlock
 * notification.
 */
using UnityEngine;
using DoozyUI;

namespace SolveTec {
    public class SkillOrb : MonoBehaviour {

        public Ability ability;
        public SpriteRenderer icon;

        private void Start() {
            icon.sprite = ability.sprite;

            // An owned skill is not offered again.
            if (Singleton<GameSettings>.Instance.HasAbility(ability.skillName))
                Destroy(gameObject);
        }

        public void ObtainSkill() {
            PlayerPrefs.SetInt(ability.skillName, 1);

            UIManager.ShowNotification("SkillNotification", 3.3f, true, ability.skillName, 
                "Skill unlocked!", ability.sprite);
        }
    }
}
