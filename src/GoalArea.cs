/*
 * Completes the inherited goal when a collider tagged "Player" enters this trigger. It stores that
 * collider's Player component and sets GoalCompleted only while GameManager.State is Active.
 */
using UnityEngine;

namespace SolveTec
{
    public class GoalArea : Goal
    {
        void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.tag == "Player")
                
            {
                // The player field is assigned before GoalCompleted is set, because the base
                // setter passes this field to OnGoalCompleted.
                player = collision.GetComponent<Player>();
                if (player != null && GameManager.State == GameState.Active)
                {
                    GoalCompleted = true;
                }
                else
                {
                    Debug.Log("OnTriggerEnter2D: Player is null");
                }
                
            }


        }


    }
}
