/*
 * Plays the ending once: StartEnding sets the game Active, swaps in the outro music, frees the
 * love creature, shows the hungry creature, frames the camera on both, hides the player and HUD
 * panels, then starts OutroRoutine. The routine waits five seconds, shows the outro panel, and
 * every three seconds spawns one of each baby at the love creature with a scale punch and a sound,
 * spawnCount times.
 */
using System.Collections;
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;
using UnityEngine;

namespace SolveTec {
    public class Ending : MonoBehaviour {
        public bool endingStarted;
        public CreatureAI love;
        public CreatureAI hungryFin;
        public ProCamera2D cam;

        public AudioClip outroMusic;
        public AudioClip spawnClip;

        public GameObject hungryBaby;
        public GameObject loveBaby;
        public int spawnCount = 15;

        // Start is called before the first frame update
        void Start() {

        }

        public void StartEnding() {
            if (!endingStarted) {
                // Setting Active resumes time, so the WaitForSeconds delays in OutroRoutine
                // advance; it also starts level music, which the next line replaces.
                GameManager.State = GameState.Active;
                Singleton<SoundManager>.Instance.PlayMusic(outroMusic, true);

                endingStarted = true;
                love.actionLocked = false;

                hungryFin.gameObject.SetActive(true);

                cam.RemoveAllCameraTargets();
                cam.AddCameraTarget(love.cTransform);
                cam.AddCameraTarget(hungryFin.cTransform);

                Player.currentPlayer.gameObject.SetActive(false);

                DoozyUI.UIManager.HideUiElement("Interface Panel", "Player GUI");
                DoozyUI.UIManager.HideUiElement("Highscore Panel", "Player GUI");
                DoozyUI.UIManager.HideUiElement("Controls Panel", "Player GUI");

                StartCoroutine(OutroRoutine());
            }
        }

        public IEnumerator OutroRoutine() {
            yield return new WaitForSeconds(5f);

            DoozyUI.UIManager.ShowUiElement("Outro Panel", "Player GUI");

            // With the default 15, thirty babies appear over 45 seconds after the first five.
            for (int i = 0; i < spawnCount; i++) {
                yield return new WaitForSeconds(3f);

                Instantiate(hungryBaby, love.cTransform.position, love.cTransform.rotation);
                Instantiate(loveBaby, love.cTransform.position, love.cTransform.rotation);

                love.cTransform.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 1f, 10, 1f);
                SoundManager.PlayRandomSfx(spawnClip);

            }
        }
    }
}
