/*
 * Completes when the specific key object enters this trigger; other colliders are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolveTec
{
    public class QuestObjectToArea : Quest
    {
        public GameObject key;

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.gameObject == key)
            {
                IsCompleted = true;
            }
        }
    }
}
