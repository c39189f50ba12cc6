/*
 * A barrier that first unlocks, with a color change, a scale punch, a sound and an optional camera
 * focus. It then opens when the player collides with it. Unlocking happens through UnlockQuestWall
 * or, with gameManagerEvents set, when the game enters the Paused state. Opening makes the body
 * dynamic, shows effects, shakes the camera and invokes OnQuestWallOpened, and the hasBeenOpened
 * flag limits it to once.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace SolveTec
{
    public class QuestWall : MonoBehaviour
    {
        public UnityEvent OnQuestWallOpened;
        public bool isLocked = true;
        public Rigidbody2D body;
        public AudioClip iconSFX;
        public AudioClip crumbleSFX;
        public GameObject openEffects;
        public Player player;
        public ProCamera2D cam;
        public bool gameManagerEvents;
        public bool cameraFocusOnComplete = true;
        public bool hasBeenOpened;
        public List<SpriteRenderer> spriteRenderers;
        public Color activatedColor;

        private void Start()
        {
            if (gameManagerEvents)
            {
                GameManager.OnStateChanged += OnStateChanged;
            }

            if (cam == null)
                cam = Camera.main.GetComponent<ProCamera2D>();

            if (player == null)
                player = FindObjectOfType<Player>();
        }

        private void OnDestroy()
        {
            // In C#, removing a handler that was never added has no effect, so this runs whether
            // or not gameManagerEvents subscribed.
            GameManager.OnStateChanged -= OnStateChanged;
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.tag == "Player" && !isLocked && !hasBeenOpened)
            {
                hasBeenOpened = true;
                OpenQuestWall();
            }
        }

        public void OnStateChanged(GameState newState)
        {
            if (newState == GameState.Paused)
            {
                UnlockQuestWall();
            }
        }

        public void UnlockQuestWall()
        {
            // Only the first unlock has effects; later calls, such as further pauses, do nothing.
            if (isLocked)
            {
                isLocked = false;
                if (cameraFocusOnComplete)
                {
                    // The camera is pointed at the wall alone, and FocusBack returns it to the
                    // player two seconds later.
                    cam.RemoveAllCameraTargets(0f);
                    cam.AddCameraTarget(transform, 1f, 1f, 0f);
                    StartCoroutine(FocusBack());
                }
                foreach (SpriteRenderer rend in spriteRenderers)
                {
                    rend.DOColor(activatedColor, 1f);
                    // The tweens run together: the color changes over 1 s, and the scale punches
                    // by 0.2 over 2 s with 5 vibrations.
                    rend.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 2f, 5, 0.5f);
                }

                SoundManager.PlayRandomSfx(new AudioClip[] { iconSFX });
            }
        }

        public IEnumerator FocusBack()
        {
            yield return new WaitForSeconds(2f);
            cam.RemoveAllCameraTargets(0f);
            cam.AddCameraTarget(player.cTransform, 1f, 1f, 0f);
        }

        public void OpenQuestWall()
        {
            // Turning off kinematic lets forces and gravity move the body.
            body.isKinematic = false;
            openEffects.SetActive(true);
            SoundManager.PlayRandomSfx(new AudioClip[] { iconSFX });
            SoundManager.PlayRandomSfx(new AudioClip[] { crumbleSFX });
            ProCamera2DShake.Instance.Shake(0);

            if (OnQuestWallOpened != null)
                OnQuestWallOpened.Invoke();
        }
    }
}
