using UnityEngine;

namespace SolveTec
{
    public class ButtonController : MonoBehaviour
    {
        // While set, the level map ignores level selection
        public static bool mapIsLocked;
    }
}
