/*
 * Runs a scripted talk between the player and one creature when the player touches this trigger
 * after SetReady. StartConversation locks the creature's actions and the player's input, points
 * the camera at the dialog and swaps the controls panel for the dialog panel. It then shows each
 * bubble in list order for bubbleDuration seconds, placing it at whichever side speaks.
 * CompleteDialog undoes all of that, marks the dialog delivered and returns the camera to the
 * player; called early, it also stops the running talk.
 */
using DoozyUI;
using Com.LuisPedroFonseca.ProCamera2D;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolveTec
{
    public class Dialog : MonoBehaviour
    {
        public List<BubbleExpression> bubbleExpressions;
        public Player player;
        public Transform bubblePosition;
        public CreatureAI ai;
        public ProCamera2D cam;

        public AudioClip bubbleSFX;

        public float bubbleDuration = 2.5f;

        [SerializeField]
        private bool isReady = false;
        public bool delivered;
        public GameObject exclamationMark;

        private void Start()
        {
            if (player == null)
                player = FindObjectOfType<Player>();

            if (cam == null)
                cam = Camera.main.GetComponent<ProCamera2D>();
        }

        public void SetReady()
        {
            isReady = true;
            // The exclamation mark shows that the dialog can be started, and StartConversation
            // hides it again.
            exclamationMark.SetActive(true);
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // Only starts once SetReady has been called and at most until CompleteDialog marks it
            // delivered; a started talk clears isReady, so touching again while it runs starts none.
            if (collision.gameObject.tag == "Player" && isReady && !delivered)
            {
                StartCoroutine(StartConversation());
            }
        }

        public void FixRotation()
        {
            // Each one faces the other by pointing its right axis along the vector between the two
            // positions. The controllers are then told to adopt that rotation.
            ai.cTransform.right = (player.cTransform.position - ai.cTransform.position);
            player.cTransform.right = (ai.cTransform.position - player.cTransform.position);
            player.inputController.FixPlayerRotation();
            ai.activeBehavior.FixRotation();
        }

        public IEnumerator StartConversation()
        {
            isReady = false;
            ai.actionLocked = true;
            player.inputController.enabled = false;
            cam.AddCameraTarget(gameObject.transform, 1f, 1f, 0f);
            exclamationMark.SetActive(false);

            UIManager.HideUiElement("Controls Panel", "Player GUI");
            UIManager.ShowUiElement("Dialog", "Player GUI");

            // Ten steps of 0.1 s keep both facing each other for about one second before the first
            // bubble appears.
            for (int i = 0; i < 10; i++)
            {
                FixRotation();
                yield return new WaitForSeconds(0.1f);
            }

            foreach (BubbleExpression bubble in bubbleExpressions)
            {
                // Enabling the bubble runs its OnEnable, which raises its popup event at this
                // point.
                bubble.gameObject.SetActive(true);
                FixRotation();
                SoundManager.PlayRandomSfx(new AudioClip[] { bubbleSFX });
                if (bubble.isPlayerBubble)
                {
                    player.animator.SetTrigger("Talk");
                    bubble.transform.position = player.emoji.transform.position;
                }
                else
                {
                    if (bubble.specialExpression)
                    {
                        ai.animator.SetTrigger("Happy");
                    } else
                    {
                        ai.animator.SetTrigger("Talk");
                    }
                    bubble.transform.position = bubblePosition.position;
                }
                // With bubbleDuration 2.5 and three bubbles, the talk lasts about 1 + 7.5 = 8.5
                // seconds before CompleteDialog runs.
                yield return new WaitForSeconds(bubbleDuration);
            }

            CompleteDialog();
        }

        public void CompleteDialog()
        {
            // This stops StartConversation if it is still running, so an early call ends the talk
            // without further bubbles appearing.
            StopAllCoroutines();
            ai.actionLocked = false;
            delivered = true;
            player.inputController.enabled = true;
            // All targets are dropped, including the dialog target added at the start, so the
            // camera follows only the player again.
            cam.RemoveAllCameraTargets(0f);
            cam.AddCameraTarget(player.cTransform, 1f, 1f, 0f);
            UIManager.ShowUiElement("Controls Panel", "Player GUI");
            UIManager.HideUiElement("Dialog", "Player GUI");
        }
    }
}
