using UnityEngine;

namespace SolveTec
{
    /// <summary>
    /// An ability's icon and texts; skillName is also its PlayerPrefs key once owned.
    /// </summary>
    public class Ability : ScriptableObject
    {
        public Sprite sprite;
        public string skillName;
        public string detail;
    }
}
