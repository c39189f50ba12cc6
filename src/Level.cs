using UnityEngine;

namespace SolveTec
{
    public class Level : ScriptableObject
    {
        public string levelKey;
        public Achievement achievement;
        /// <summary>
        /// Unset for a level that needs no stars.
        /// </summary>
        public StarLock starLock;
        public Sprite spriteIcon;
    }
}
