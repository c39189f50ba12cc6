/*
 * Keeps one static game state for the whole game; assigning State runs the matching handler,
 * raises OnStateChanged and only then stores the value, so handlers and subscribers still read the
 * old state. Active sets the time scale to 1, starts boss or level music and shows the gameplay
 * panels, while Paused, GameOver and LevelCompleted set it to 0 and adjust panels. Assigning the
 * same state again repeats all of this.
 */
using UnityEngine;
using DoozyUI;
using UnityEngine.SceneManagement;

namespace SolveTec {
    public class GameManager : Singleton<GameManager> {
        public delegate void StateChanged(GameState state);
        public static event StateChanged OnStateChanged;

        static GameState state;
        public static GameState State {
            get {
                return state;
            }
            set {
                OnStateChange(value);
                state = value;
            }
        }

        void Start() {
            // Tweens ignore Time.timeScale, so UI animation keeps running while the game is paused
            // at scale 0.
            DG.Tweening.DOTween.defaultTimeScaleIndependent = true;
        }

        static void OnStateChange(GameState newState) {
            switch (newState) {
                case GameState.Active:
                    OnGameActive();
                    break;
                case GameState.Paused:
                    OnGamePaused();
                    break;
                case GameState.GameOver:
                    OnGameOver();
                    break;
                case GameState.LevelCompleted:
                    OnLevelCompleted();
                    break;
                // Other states change nothing here but still raise the event below.
                default:
                    break;
            }

            if (OnStateChanged != null) {
                OnStateChanged(newState);
            }
        }

        static void OnLevelCompleted() {

            PausGame();
        }

        static void OnGameOver() {
            PausGame();
            DoozyUI.UIManager.ShowUiElement("Gameover Panel", "Player GUI");
        }

        static void OnGamePaused() {
            PausGame();

            DoozyUI.UIManager.ShowUiElement("Quest Panel", "Player GUI");
            DoozyUI.UIManager.HideUiElement("Controls Panel", "Player GUI");
        }

        static void OnGameActive() {
            ContinueGame();

            // Without a LevelManager the current music is left playing.
            if(LevelManager.Instance != null) {
                // Boss music takes priority whenever it is assigned.
                if (LevelManager.Instance.bossMusic != null) {
                    Singleton<SoundManager>.Instance.PlayMusic(LevelManager.Instance.bossMusic, true);
                }
                else {
                    Singleton<SoundManager>.Instance.PlayMusic(LevelManager.Instance.levelMusic, true);
                }
            }

            DoozyUI.UIManager.HideUiElement("Gameover Panel", "Player GUI");
            DoozyUI.UIManager.HideUiElement("Quest Panel", "Player GUI");

            DoozyUI.UIManager.ShowUiElement("Interface Panel", "Player GUI");
            DoozyUI.UIManager.ShowUiElement("Controls Panel", "Player GUI");
        }

        static void PausGame() {
            Time.timeScale = 0f;
        }

        static void ContinueGame() {
            Time.timeScale = 1f;
        }

        public void RestartLevel() {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }
}
