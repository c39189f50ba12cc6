/*
 * Runs one level scene. Awake registers the static Instance, clamps the camera between the tagged
 * walls, and finds the player. When a non-Home scene loads, the stored LevelProgress and the
 * scene's quests are loaded and the game is set Active. A once-per-second coroutine compares the
 * time since level load with levelTime, switches to GameOver when time runs out, and broadcasts a
 * tick. On completion, CompleteLevel merges the run's results into the level's best values, saves
 * them through LocalRepository, and updates achievements and GameSettings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Plugins.SmartLevelsMap.Scripts;
using DG.Tweening;
using DoozyUI;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;

namespace SolveTec
{
    public class LevelManager : MonoBehaviour
    {

        public delegate void LevelTimeChanged(float time);
        public static event LevelTimeChanged OnLevelTimeChanged;
        public delegate void LevelProgressLoaded();
        public static event LevelProgressLoaded OnLevelProgressLoaded;
        public delegate void TimerTick(float time);
        public static event TimerTick OnTimerTick;
        public delegate void StartTimeChanged(float time);
        public static event StartTimeChanged OnStartTimeChanged;
        public float timeUntilStart = 3f;
        public Player player;
        /// <summary>
        /// Instance is set in Awake, so the most recently awakened LevelManager wins.
        /// GetAllStarPoints and CompleteLevel read quests and the level key through it.
        /// </summary>
        public static LevelManager Instance;
        public Transform leftWall;
        public Transform rightWall;
        public Level level;
        public int recordScore;
        public float recordTime;
        public int sumScore;
        public float sumTime;

        public AudioClip levelMusic;
        public AudioClip bossMusic;
        [SerializeField]
        private float levelTime;
        public Quest quest1;
        public Quest quest2;
        public Quest quest3;

        /// <summary>
        /// levelProgress is static and is replaced by each LoadLevelProgress call. CompleteLevel
        /// and BonusUpdate modify this shared object.
        /// </summary>
        public static LevelProgress levelProgress;

        /// <summary>
        /// isNewProgress decides whether CompleteLevel inserts a new repository record or updates
        /// the existing one.
        /// </summary>
        public bool isNewProgress;

        private void Awake()
        {
            Instance = this;
            leftWall = GameObject.FindWithTag("LeftWall").transform;
            rightWall = GameObject.FindWithTag("RightWall").transform;

            // The camera limits sit 5 units inside each wall. For example, walls at x = -20 and x
            // = 30 give boundaries of -15 and 25.
            Camera.main.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DNumericBoundaries>().LeftBoundary = leftWall.position.x + 5;
            Camera.main.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DNumericBoundaries>().RightBoundary = rightWall.position.x - 5;



            // Music fades in over 5 seconds only when the music setting is 1.
            if (Singleton<GameSettings>.Instance.MusicSetting == 1)
            {
                Singleton<SoundManager>.Instance.musicSource.DOFade(1, 5);
            }

            if (player == null)
            {
               player = FindObjectOfType<Player>();
            }
        }


        public void AddTime(float extraTime)
        {
            // Adding time moves the deadline later. With levelTime 60, AddTime(15) gives 75, so
            // after 50 seconds GetTimeLeft returns 25 instead of 10.
            levelTime += extraTime;
            if (OnLevelTimeChanged != null)
            {
                OnLevelTimeChanged(levelTime);
            }
        }

        public float GetTime()
        {
            return levelTime;
        }

        // Start is called before the first frame update
        private void Start()
        {
            StartCoroutine(LevelTimer());
        }


        public float GetTimeLeft()
        {
            // The remaining time is rounded to the nearest whole second and can go negative. For
            // example, 60 - 42.6 = 17.4 gives 17.
            return Mathf.RoundToInt(levelTime - Time.timeSinceLevelLoad);
        }

        public delegate void StageReward(int reward);
        public static event StageReward OnStageReward;

        public void CheckTime()
        {
            // Requiring the Active state means the game-over and analytics step runs only once,
            // since the state changes to GameOver right away.
            if (levelTime - Time.timeSinceLevelLoad <= 0 && GameManager.State == GameState.Active)
            {
                GameManager.State = GameState.GameOver;
            
                // Track Analytics
                string eventName = "DEATH_" + Instance.level.levelKey;
                // The analytics event is named after the level key and records the player's
                // progress, position and "time" as the cause.
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"progress", player.getPlayerProgress() },
                    { "position", player.cTransform.position },
                    { "attack", "time" }
                }; 
                Analytics.CustomEvent(eventName, parameters);
            }
        }

        public int GetStarPoints (Quest quest)
        {
            // A missing quest or an unfinished one gives 0 points.
            if (quest != null && quest.IsCompleted){
                return Singleton<GameSettings>.Instance.questScore;
            }
            return 0;
        }

        public int GetNumberOfStarsCompleted()
        {
            // Missing quests count as not completed, so the result is always between 0 and 3.
            var bools = new[] {quest1 != null && quest1.IsCompleted, quest2 != null && quest2.IsCompleted, quest3 != null && quest3.IsCompleted};
            var result = bools.Count(x => x == true);
            
            return result;
        }

        public int GetAllStarPoints()
        {
            // The quests are read from Instance rather than this object. With two completed quests
            // and questScore 30, the result is 60.
            return GetStarPoints(Instance.quest1) + GetStarPoints(Instance.quest2) + GetStarPoints(Instance.quest3);
        }

        public IEnumerator LevelTimer()
        {
            // CheckTime only runs while OnTimerTick has a subscriber, so with no listener the time
            // limit never triggers GameOver. WaitForSeconds uses scaled time, so the ticks stop
            // while Time.timeScale is 0.
            while (true)
            {
                if (OnTimerTick != null)
                {
                    CheckTime();
                    OnTimerTick(Time.timeSinceLevelLoad);
                }
                yield return new WaitForSeconds(1);

            }
        }

        private void OnEnable()
        {
            // Every subscription here is removed in OnDisable, so a disabled or destroyed manager
            // receives no more scene, state or quest callbacks.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
            GameManager.OnStateChanged += this.OnStateChanged;
            Quest.OnQuestCompleted += OnQuestCompleted;
        }

        private void OnDisable()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
            Quest.OnQuestCompleted -= OnQuestCompleted;
            GameManager.OnStateChanged -= this.OnStateChanged;
        }
        public void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
        {
            // Progress is loaded before the quests and before the state becomes Active, so
            // listeners of OnLevelProgressLoaded and the timer see the current level's data.
            if (scene.name != "Home"){
                LoadLevelProgress();
                LoadQuests();
                GameManager.State = GameState.Active;
            }
            // The music restarts with levelMusic on every scene load, including the Home scene.
            Singleton<SoundManager>.Instance.musicSource.Stop();
            Singleton<SoundManager>.Instance.PlayMusic(levelMusic, true);
           
        }

        private IEnumerator StartTimer()
        {
            // If there is time left, play start timer
            while (timeUntilStart > 0)
            {
                Debug.Log(timeUntilStart);
                yield return new WaitForSecondsRealtime(1);

                timeUntilStart--;
                if (OnStartTimeChanged != null)
                {
                    OnStartTimeChanged(timeUntilStart);
                }
            }

            // Remove Ready and start game
            UIManager.HideUiElement("Quest Panel", "Player GUI");
            GameManager.State = GameState.Active;

        }

        public void OnStateChanged(GameState newState)
        {
            switch (newState)
            {
                case GameState.GameOver:
                    return;

                case GameState.Active:
                    return;

                case GameState.Paused:
                    return;

                case GameState.LevelCompleted:
                    return;
            }
        }

        public void LoadLevelProgress()
        {
            // The first stored record whose levelKey matches is used. If there is none, a fresh
            // record is created for this key and marked new, so CompleteLevel will insert it.
            levelProgress = LocalRepository.Instance.SearchFor<LevelProgress>(x => x.levelKey == level.levelKey).FirstOrDefault();

            if (levelProgress == null)
            {
                levelProgress = new LevelProgress();
                levelProgress.levelKey = level.levelKey;
                isNewProgress = true;
            } else
            {
                isNewProgress = false;
            }

            // The record values come from the stored best results for this level, while the sums
            // come from PlayerStats totals across all levels.
            recordScore = levelProgress.bestScore;
            recordTime = levelProgress.bestTime;
            sumScore = PlayerStats.GetTotalScore();
            sumTime = PlayerStats.GetTotalTime();

            if (OnLevelProgressLoaded != null)
            {
                OnLevelProgressLoaded();
            }

        }

        public void LoadQuests()
        {
            // Each quest is the first object in the scene with the matching questNumber. If no
            // match is found the quest stays null, which the star-counting methods treat as not
            // completed.
            quest1 = FindObjectsOfType<Quest>().Where(x => x.questNumber == 1).FirstOrDefault();
            if (quest1 == null)
            {
                Debug.Log("Quest1 not found");
            }
            quest2 = FindObjectsOfType<Quest>().Where(x => x.questNumber == 2).FirstOrDefault();
            if (quest2 == null)
            {
                Debug.Log("Quest2 not found");
            }
            quest3 = FindObjectsOfType<Quest>().Where(x => x.questNumber == 3).FirstOrDefault();
            if (quest3 == null)
            {
                Debug.Log("Quest3 not found");
            }
        }


        public void OnQuestCompleted(Quest qb)
        {
            if (qb.playEffect)
            {
            }

        }

       
        public void CompleteLevel(int totalScore, float timeCompleted, int stars, float size)
        {
            if (levelProgress != null)
            {
                // A bestTime of 0 counts as no time recorded yet. For example, a first run of 48.2
                // is stored, a later run of 52 leaves it at 48.2, and a run of 45 replaces it.
                if (levelProgress.bestTime > timeCompleted || levelProgress.bestTime == 0)
                {
                    levelProgress.bestTime = timeCompleted;
                }

                // Score, stars and size each keep the highest value seen, so a weaker run never
                // lowers them.
                if (levelProgress.bestScore < totalScore)
                {
                    levelProgress.bestScore = totalScore;
                }

                if (levelProgress.stars < stars)
                {
                    levelProgress.stars = stars;
                }

                if (levelProgress.size < size)
                {
                    levelProgress.size = size;
                }

                levelProgress.isCompleted = true;
                
                string eventName = "COMPLETED_" + Instance.level.levelKey;
                Dictionary<string, object> parameters = new Dictionary<string, object>
                    {
                        {"score", totalScore },
                        {"time", timeCompleted },
                        { "stars", stars },
                        { "size", size }
                    }; 
                Analytics.CustomEvent(eventName, parameters);
            }
            else
            {
                Debug.Log("CompleteLevel: levelProgress is null...?");
            }

            // The record is inserted or updated depending on whether LoadLevelProgress found an
            // existing one.
            if (isNewProgress)
            {
                LocalRepository.Instance.Insert<LevelProgress>(levelProgress);
            }
            else
            {
                LocalRepository.Instance.Update<LevelProgress>(levelProgress);
            }
            
            // Once the repository holds at least as many progress records as there are levels in
            // LevelsMap, the score achievement is updated. The time achievement is updated only
            // when its untilComplete value is at most the total time truncated to whole seconds.
            if (LocalRepository.Instance.GetAll<LevelProgress>().Count() >= LevelsMap.levelKeyMap.Count)
            {
                Singleton<AchievementManager>.Instance.richestFin.UpdateAchievement(PlayerStats.GetTotalScore());
                if (Singleton<AchievementManager>.Instance.justInTime.untilComplete <= (int)PlayerStats.GetTotalTime())
                {
                    Singleton<AchievementManager>.Instance.justInTime.UpdateAchievement((int)PlayerStats.GetTotalTime());
                }
            }

            // The level whose editorNumber is one higher is saved as LastCompletedLevel. For
            // example, finishing editor number 4 stores the key of number 5. Nothing is written
            // when no such level exists.
            if (LevelsMap.editorNumberMap != null && LevelsMap.editorNumberMap.ContainsKey(LevelsMap.levelKeyMap[level.levelKey].editorNumber + 1))
            {
                Singleton<GameSettings>.Instance.LastCompletedLevel = LevelsMap.editorNumberMap[LevelsMap.levelKeyMap[level.levelKey].editorNumber + 1].level.levelKey;
            }

            // Each completion records this level as the last played and increases the rate-dialog
            // counter by one.
            Singleton<GameSettings>.Instance.LastPlayedLevel = level.levelKey;
            Singleton<GameSettings>.Instance.ShowRateDialogCount += 1;

            Singleton<AchievementManager>.Instance.allthestarfish.UpdateAchievement(PlayerStats.GetTotalStars());
            
        }

        public void BonusUpdate(int totalScore)
        {
            // The record changes only when the new score is higher, and it is saved with Update
            // only, never Insert.
            if (levelProgress != null)
            {
                if (levelProgress.bestScore < totalScore)
                {
                    levelProgress.bestScore = totalScore;
                    LocalRepository.Instance.Update<LevelProgress>(levelProgress);
                }
            }
            else
            {
                Debug.Log("CompleteLevel: levelProgress is null...?");
            }
        }
    }
}
