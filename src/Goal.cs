/*
 * Abstract base for level goals. Setting GoalCompleted to true raises the static OnGoalCompleted
 * event with the current player. The event fires on each true assignment, while setting false only
 * stores the flag.
 */
using UnityEngine;

namespace SolveTec
{
    public abstract class Goal : MonoBehaviour
    {
        public Player player;

        [SerializeField]
        bool goalCompleted = false;

        public delegate void GoalComplete(Player player);
        public static event GoalComplete OnGoalCompleted;
        public bool GoalCompleted
        {
            get { return goalCompleted; }
            set
            {
                goalCompleted = value;
                // Because the check is on the new value, assigning true again while already
                // completed raises the event again.
                if (goalCompleted)
                {
                    if (OnGoalCompleted != null)
                    {
                        OnGoalCompleted(player);  
                    }
                }
            }
        }
    }
}
