/*
 * Plays the level-complete summary when a goal is reached. The goal-completed event hands over the
 * player. The handler stores the earlier record score and time, computes the final total and
 * reports it to the level manager. It then starts a chain of coroutines. HighscoreRoutine reveals
 * the three stars and the badge, then ScoreSequence counts the score up, then TimeRoutine shows
 * the time. The coroutines share the currentScore, timeLeftBonus, timeCompleted and record fields,
 * and they wait in real time.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;
using SolveTec;
using UnityEngine.SceneManagement;
using System;


namespace SolveTec
{

    public class HighscoreGUI: MonoBehaviour
    {

        [Header("Header")]
        public TextMeshProUGUI levelName;
        public string levelKey;

        [Header("Star")]
        public Image star1;
        public Image star2;
        public Image star3;

        [Header("Score")]
        public TextMeshProUGUI currentScoreText;
        public TextMeshProUGUI recordScoreText; 
        public TextMeshProUGUI sumScoreText;
        public GameObject recordScoreObject; 
        public Image currentScoreIcon;
        public Image recordScoreIcon;
        public Image sumScoreIcon;    
        public Sprite recordSprite;
        public Sprite eatBonusSprite;
        public Sprite timeBonusSprite;
        public Sprite starBonusSprite;

        [Header("Time")]
        public TextMeshProUGUI currentTimeText;
        public TextMeshProUGUI recordTimeText; 
        public TextMeshProUGUI sumTimeText; 
        public GameObject recordTimeObject; 
        public Image currentTimeIcon;
        public Image recordTimeIcon;
        public Image sumTimeIcon;    
        /// <summary>
        /// Seconds since the level loaded, taken when the goal completes; the achievement check and
        /// TimeRoutine both read it.
        /// </summary>
        public float timeCompleted;

        [Header("Clips")]
        public AudioClip countClip;
        public AudioClip timeClip;
        public AudioClip recordClip;
        public AudioClip highscoreClip;
        public AudioClip starFailClip;
        public AudioClip starSuccessClip;
        public AudioClip spriteChangeClip;
        public AudioSource audioSource;

        [Header("Bonus")]
        public int bonusPoints;
        public TextMeshProUGUI buttonLabel;
        /// <summary>
        /// Remaining level time cut to whole points by the int cast, so 12.8 seconds left gives 12.
        /// </summary>
        private int timeLeftBonus;
        private int totalScore;
        /// <summary>
        /// Running score shown on screen. It starts at zero, gains each star's points in
        /// HighscoreRoutine, then is counted upward by ScoreRoutine.
        /// </summary>
        private int currentScore;
        private Player player;
        private bool timeHasPlayed;

        /// <summary>
        /// recordScore and recordTime are copied from the level manager before CompleteLevel runs,
        /// so later comparisons use the values from before this run.
        /// </summary>
        private bool isRecordScore;
        private int recordScore;
        private float recordTime;

        [Header("Achievement")]
        public AchievementBadge badge;
        public RectTransform rectTransform;

        void Awake()
        {
            // Subscribed in Awake and removed in OnDestroy rather than on enable and disable, so a
            // disabled panel still receives the goal event.
            Goal.OnGoalCompleted += InitHighscore;
        }

        void OnDestroy()
        {
            Goal.OnGoalCompleted -= InitHighscore;
        }

        public void Start()
        {
            levelKey = LevelManager.Instance.level.levelKey;

            levelName.text = LevelManager.Instance.level.levelKey;
        }

        public void InitHighscore(Player player)
        {
            GameManager.State = GameState.LevelCompleted;
            // Unity's overloaded equality makes a destroyed component compare equal to null, so a
            // call reaching a destroyed panel stops here. The game state has already been set by
            // then.
            if (this == null)
                return;
            this.player = player;
            recordScore = LevelManager.Instance.recordScore;
            recordTime = LevelManager.Instance.recordTime;

            currentScoreText.text = "0";

            // A stored record of zero counts as no earlier record, and the record row is hidden.
            if (recordScore > 0)
            {
                recordScoreText.text = LevelManager.Instance.recordScore.ToString();
            }
            else
            {
                recordScoreObject.SetActive(false);
            }

            if (recordTime > 0)
            {
                recordTimeText.text = LevelManager.Instance.recordTime.FloatToFormattedTimeMS();
            }
            else
            {
                recordTimeObject.SetActive(false);
            }

            // The difference rows stay hidden until ScoreSequence and TimeRoutine reveal them.
            sumScoreIcon.enabled = false;
            sumScoreText.enabled = false;
            sumTimeIcon.enabled = false;
            sumTimeText.enabled = false;

            DoozyUI.UIManager.ShowUiElement("Highscore Panel", "Player GUI");
            DoozyUI.UIManager.HideUiElement("Interface Panel", "Player GUI");
            DoozyUI.UIManager.HideUiElement("Controls Panel", "Player GUI");

            timeCompleted = Time.timeSinceLevelLoad;
            timeLeftBonus = (int)LevelManager.Instance.GetTimeLeft();
            // Final total is the player's eaten score plus the time bonus plus all star points.
            // ScoreSequence later counts currentScore up through the same three parts.
            totalScore = player.GetScore() + timeLeftBonus + LevelManager.Instance.GetAllStarPoints();

            // Called only after the record fields were copied, so the summary can still compare
            // against the previous record.
            LevelManager.Instance.CompleteLevel(totalScore, timeCompleted, LevelManager.Instance.GetNumberOfStarsCompleted(), player.GetSize());

            // Needs to run after timeCompleted and totalScore are set above, because the Time and
            // Adapts checks read them.
            SetAchievement();

            // The reveal runs on its own while this handler returns.
            StartCoroutine(HighscoreRoutine(player));
        }

        /// <summary>
        /// Each achievement type checks a different measure against untilComplete. Time passes when
        /// the completion time is at or under it. Adapts passes when the total score reaches it,
        /// and Size when the player's size level reaches it. Find passes when the player's animator
        /// is grabbing at that moment.
        /// </summary>
        private void SetAchievement()
        {
            Level currentLevel = LevelManager.Instance.level;

            if (currentLevel.achievement != null)
            {
                if (currentLevel.achievement.type == AchievementType.Time)
                {
                    if (timeCompleted <= currentLevel.achievement.untilComplete)
                    {
                        currentLevel.achievement.UpdateAchievement(currentLevel.achievement.untilComplete, true);
                    }

                }

                if (currentLevel.achievement.type == AchievementType.Adapts)
                {
                    if (totalScore >= currentLevel.achievement.untilComplete)
                    {
                        currentLevel.achievement.UpdateAchievement(currentLevel.achievement.untilComplete, true);
                    }
                }

                if (currentLevel.achievement.type == AchievementType.Size)
                {
                    if (player.GetSizeLevel() >= currentLevel.achievement.untilComplete)
                    {
                        currentLevel.achievement.UpdateAchievement(currentLevel.achievement.untilComplete, true);
                    }
                }

                if (currentLevel.achievement.type == AchievementType.Find)
                {
                    if (player.animator.GetBool("IsGrabbing"))
                    {
                        currentLevel.achievement.UpdateAchievement(currentLevel.achievement.untilComplete, true);
                    }
                }
            }

        }

        /// <summary>
        /// Every star gets a punch. A completed quest turns it yellow and updates the score text.
        /// currentScore already includes this star's points, because the caller adds them first. A
        /// missing or unfinished quest fades the star to 20% alpha.
        /// </summary>
        private void StarCompleteEffect(Quest quest, Image starImage)
        {
            starImage.rectTransform.DOPunchScale(new Vector3(1.2f, 1.2f, 1.2f), .5f, 2, 1);

            if (quest != null && quest.IsCompleted)
            {
                starImage.DOColor(Color.yellow, .3f);
                SoundManager.PlaySingle(starSuccessClip);
                currentScoreText.text = currentScore.ToString();
                currentScoreIcon.rectTransform.DOPunchScale(new Vector3(1.1f, 1.1f, 1.1f), .5f, 7, .2f);

            }
            else
            {
                starImage.DOColor(new Color(1, 1, 1, .2f), .3f);
                SoundManager.PlaySingle(starFailClip);
            }
        }

        IEnumerator HighscoreRoutine(Player player)
        {
            // The two waits add up to 1.4 seconds of real time before the first star.
            yield return new WaitForSecondsRealtime(.1f);
            yield return new WaitForSecondsRealtime(1.3f);

            // Points are added before the effect so the score text it shows includes this star.
            currentScore += LevelManager.Instance.GetStarPoints(LevelManager.Instance.quest1);
            StarCompleteEffect(LevelManager.Instance.quest1, star1);
            yield return new WaitForSecondsRealtime(.3f);


            currentScore += LevelManager.Instance.GetStarPoints(LevelManager.Instance.quest2);
            StarCompleteEffect(LevelManager.Instance.quest2, star2);
            yield return new WaitForSecondsRealtime(.3f);

            currentScore += LevelManager.Instance.GetStarPoints(LevelManager.Instance.quest3);
            StarCompleteEffect(LevelManager.Instance.quest3, star3);
            yield return new WaitForSecondsRealtime(1.5f);

            badge.InitAchievementBadge();
            rectTransform.DOPunchScale(new Vector3(1.2f, 1.2f, 1.2f), .5f, 2, 1);
            SoundManager.PlayRandomSfx(spriteChangeClip);
            yield return new WaitForSecondsRealtime(1.0f);


            // Started without yield, so HighscoreRoutine ends here while ScoreSequence keeps
            // running.
            StartCoroutine(ScoreSequence());

        }

        IEnumerator ScoreSequence()
        {

            yield return new WaitForSecondsRealtime(.5f);
            // First count goes from the star points to those plus the player's score. The second
            // count adds the time bonus on top.
            yield return StartCoroutine(ScoreRoutine(currentScore + player.GetScore(), eatBonusSprite));
            yield return new WaitForSecondsRealtime(.5f);
       
            yield return StartCoroutine(ScoreRoutine(currentScore + timeLeftBonus, timeBonusSprite));

            yield return new WaitForSecondsRealtime(1f);
            currentScoreIcon.DOFade(0, .5f);
            yield return new WaitForSecondsRealtime(1f);
            bool isRecord = false;


            // Strictly greater, so equalling the old record does not count as a new one.
            if (currentScore > recordScore)
            {
                isRecord = true;
                currentScoreText.DOColor(Color.yellow, .3f);
                currentScoreIcon.sprite = recordSprite;
                currentScoreIcon.DOFade(1, .5f);
                recordScoreIcon.DOFade(0, .5f);
                currentScoreIcon.rectTransform.DOPunchScale(new Vector3(1.1f, 1.1f, 1.1f), .5f, 7, .2f);
                SoundManager.PlayRandomSfx(recordClip);

                yield return new WaitForSecondsRealtime(1.0f);
            }

            sumScoreIcon.enabled = true;
            sumScoreText.enabled = true;

            // The gain never shows as negative. A score of 1200 against a record of 900 shows
            // "+300", while 850 against 900 shows "+0".
            int scoreDiff = currentScore - recordScore;
            sumScoreText.text = String.Format("+{0}", (scoreDiff < 0) ? 0 : scoreDiff);

            sumScoreText.rectTransform.DOPunchScale(new Vector3(1.1f, 1.1f, 1.1f), .5f, 7, .2f);
            sumScoreIcon.rectTransform.DOPunchScale(new Vector3(1.1f, 1.1f, 1.1f), .5f, 7, .2f);

            if (isRecord)
            {
                SoundManager.PlaySingle(starSuccessClip);
            }
            else
            {
                SoundManager.PlayRandomSfx(starFailClip);
            }

            yield return new WaitForSecondsRealtime(2f);
            StartCoroutine(TimeRoutine());
        }

        /// <summary>
        /// Counts currentScore up to toScore in real-time steps of 0.2 seconds. Each step adds
        /// interval, which grows by 10 every step (3, 13, 23 and so on). From 0 to 20, the first
        /// step shows 3 and the next lands on 20.
        /// </summary>
        IEnumerator ScoreRoutine(int toScore, Sprite sprite)
        {
            int interval = 3;
            bool countingComplete = false;

            SoundManager.PlayRandomSfx(spriteChangeClip);
            currentScoreIcon.sprite = sprite;
            currentScoreIcon.rectTransform.DOPunchScale(new Vector3(1.1f, 1.1f, 1.1f), .5f, 7, .2f);
            yield return new WaitForSecondsRealtime(.3f);
    


            audioSource.clip = countClip;
            audioSource.Play();

            while (!countingComplete)
            {
                currentScore += interval;
                currentScoreText.rectTransform.DOPunchScale(new Vector3(-0.1f, 0.1f), .2f, 2, 1);

                // Stops when the next step would reach the target, and snaps to it. A target below
                // currentScore + 3, as with a zero bonus, ends on the first step at exactly
                // toScore.
                if ((currentScore + interval) >= toScore)
                {
                    currentScore = toScore;
                    countingComplete = true;
                    currentScoreText.text = currentScore.ToString();
                }
                else
                {
                    if (!countingComplete)
                    {
                        interval += 10;
                    }
                    currentScoreText.text = currentScore.ToString();
                }


                yield return new WaitForSecondsRealtime(.2f);
            }

            audioSource.Stop();
        }

        IEnumerator TimeRoutine()
        {
            // This local hides the field and reads the level manager again, now after
            // CompleteLevel has run.
            float recordTime = LevelManager.Instance.recordTime;

            audioSource.clip = timeClip;

            audioSource.PlayOneShot(timeClip);
            // Scrambles numerals into the finished time over 3 seconds, and the wait below matches
            // that length.
            currentTimeText.DOText(timeCompleted.FloatToFormattedTimeMS(), 3f, false, ScrambleMode.Numerals, null);
            yield return new WaitForSecondsRealtime(3f);


            bool isRecord = false;
            // A stored time of zero means no earlier clear, so any time counts as a record.
            if (((timeCompleted < recordTime) || (recordTime == 0)))
            {
                isRecord = true;
                currentTimeText.DOColor(Color.yellow, .3f);
                currentTimeIcon.DOFade(1, .5f);
                recordTimeIcon.DOFade(0, .5f);
                currentTimeIcon.rectTransform.DOPunchScale(new Vector3(1.5f, 1.5f, 1.5f), 1f, 3, 1);

                SoundManager.PlayRandomSfx(recordClip);
            }

            yield return new WaitForSecondsRealtime(.5f);
            sumTimeText.enabled = true;
            sumTimeIcon.enabled = true;


            // With a record of 75 s and a finish at 62 s, the text shows "-" and 13 s. With no
            // record, timeDiff equals the finish time and shows with "+". A time that is not a
            // record shows zero.
            float timeDiff = timeCompleted - recordTime;
            if (isRecord)
            {
                if (recordTime == 0)
                {
                    sumTimeText.text = String.Format("+{0}", Math.Abs(timeDiff).FloatToFormattedTimeMS());
                }
                else
                {
                    sumTimeText.text = String.Format("-{0}", Math.Abs(timeDiff).FloatToFormattedTimeMS());
                }
             
                SoundManager.PlaySingle(starSuccessClip);
            }
            else
            {
                sumTimeText.text = (0.0f).FloatToFormattedTimeMS();
                SoundManager.PlayRandomSfx(starFailClip);
            }

            sumTimeText.rectTransform.DOPunchScale(new Vector3(1.1f, 1.1f, 1.1f), .5f, 7, .2f);
            sumTimeIcon.rectTransform.DOPunchScale(new Vector3(1.1f, 1.1f, 1.1f), .5f, 7, .2f);


            yield return new WaitForSecondsRealtime(2f);
            // Set only once the whole summary has finished playing.
            timeHasPlayed = true;
        }
    }
}
