using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolveTec
{
    /// <summary>
    /// Class that holds all player logic.
    /// </summary>
    public class Player : Creature
    {
        /* Player is the class for holding all player logic functionality. It contains things like 
         * overridden logic from Creature such as Awake, 
         * scoreing, 
         * and leveling up.
         */

        // Current player object
        public static Player currentPlayer;

        /// <summary>
        /// Each emote is a pooled effect spawned at the emote transform, paired with its own clip
        /// in the emote methods below.
        /// </summary>
        [Header("Effects")]
        // Effects related to the player
        public EffectEmoji sizeLevelEffect;
        public EffectParticle starEffect;

        public AudioClip sizeLevelSFX;
        public AudioClip starSFX;

        // Player body game object
        public GameObject body;
        // The Transform for where the emoji will be placed
        public Transform emoji;
        // The Transform for where the emote will be placed
        public Transform emote;

        /// <summary>
        /// Score only rises through AddScore, so growth checks and the score event always run
        /// together.
        /// </summary>
        [Header("Score")]
        [SerializeField]
        private int score = 0;

        /// <summary>
        /// Bonus added on top of each score during a combo, capped at 3.
        /// </summary>
        public int comboPoints = 0;
        /// <summary>
        /// Seconds left in the current combo; AddScore resets it to 2 on each call.
        /// </summary>
        public float comboTimeLeft = 0;
        public bool isCombo = false;

        [Header("Size")]
        [SerializeField]
        private float size = 0;
        /// <summary>
        /// Index into levelCaps; past the last cap it equals levelCaps.Length and scoring raises it
        /// no further.
        /// </summary>
        private int sizeLevel = 0;
        // Caps for each level, cap being the score required to reach the next level
        public float[] levelCaps;
        // If a size change effect is playing currently
        public bool sizeEffectIsPlaying = false;

        [Header("Skills")]
        [SerializeField]
        public ShieldLife shieldLife;

        /// <summary>
        /// Summed from saved "Ability" passives, one abilityMultiplier per entry.
        /// </summary>
        public float cooldownReduction = 0;

        public float abilityMultiplier = 0.07f;

        public BlasterParticle blaster;

        [Header("General")]
        public PlayerLife playerLife;
        public BiteAttack biteAttack;
        public BiteAttack spinAttack;

        public AudioClip angryEmoteSFX;
        public AudioClip coolEmoteSFX;
        public AudioClip cryEmoteSFX;
        public AudioClip dissapointedEmoteSFX;
        public AudioClip droolEmoteSFX;
        public AudioClip happyEmoteSFX;
        public AudioClip kissEmoteSFX;
        public AudioClip sadEmoteSFX;
        public AudioClip shockedEmoteSFX;
        public AudioClip sickEmoteSFX;
        public AudioClip sillyEmoteSFX;
        public AudioClip smileEmoteSFX;

        [Header("Passives")]
        public int sizeMultiplier = 25;
        public int speedMultiplier = 22;
        public int timeMultiplier = 5;
        public float damageMultiplier = 0.4f;

        public InputController inputController;

        /// <summary>
        /// Assign player and grab components.
        /// </summary>
        public override void Awake()
        {
            // Base Awake runs first so cTransform is set before the camera target is added.
            base.Awake();
            playerLife = GetComponent<PlayerLife>();
            var camera = Camera.main.GetComponent<ProCamera2D>();
            camera.AddCameraTarget(cTransform);
            // Assign so we reference specifically this player
            currentPlayer = this;
        }

        private void Start()
        {
            // Run in Start, not Awake, so LevelManager and the stat components have initialised
            // before upgrades are applied.
            LoadPassiveStats();
        }

        /// <summary>
        /// Subscribe and unsubscribe in pairs so a disabled player gets no quest callbacks.
        /// </summary>
        public void OnEnable()
        {
            Quest.OnQuestCompleted += PlayStarfishEffect;
        }

        public void OnDisable()
        {
            Quest.OnQuestCompleted -= PlayStarfishEffect;
        }

        public void PlayStarfishEffect(Quest q)
        {
            // A chance of 100 means the emote always plays.
            randomPositiveEmote(100);
        }

        #region Score
        public delegate void ScoreChanged(Player player);

        public static event ScoreChanged OnScoreChanged;

        /// <summary>
        /// Ticks the combo timer down in 0.1 second steps; once it runs out the combo and its bonus
        /// reset to zero.
        /// </summary>
        IEnumerator StartCombo()
        {
            while (isCombo && comboTimeLeft > 0)
            {
                comboTimeLeft -= 0.1f;
                yield return new WaitForSeconds(0.1f);
            }

            isCombo = false;
            comboPoints = 0;
        }

        /// <summary>
        /// Add score to player and notify system score was updated.
        /// </summary>
        /// <param name="addedScore"></param>
        public void AddScore(int addedScore)
        {
            // Every score refreshes the combo window, so scores under 2 seconds apart keep the
            // combo alive.
            comboTimeLeft = 2;
            // The first score starts the timer coroutine and shows no bonus; later scores raise
            // the bonus by 1 each, up to 3.
            if (!isCombo)
            {
                isCombo = true;
                StartCoroutine(StartCombo());
                Singleton<EffectManager>.Instance.labelEffect.StartEffect($"{addedScore}", cTransform.position, Singleton<EffectManager>.Instance.goldIcon, EffectColor.White, 2);
            }
            else
            {
                if (comboPoints < 3)
                {
                    comboPoints++;
                }
                Singleton<EffectManager>.Instance.labelEffect.StartEffect($"{addedScore}" + $"<size=70%>+{comboPoints}</size>", cTransform.position, Singleton<EffectManager>.Instance.goldIcon, EffectColor.White, 2);
            }

            // Example: a fourth quick score of 10 adds 10 + 3 = 13.
            score += addedScore + comboPoints;
            if (OnScoreChanged != null)
            {
                // The event fires before any level up, so listeners see the new score at the old
                // size level.
                OnScoreChanged(this);
            }

            // Check if player has exceeded the cap for the next level yet.
            if (sizeLevel < levelCaps.Length && score >= levelCaps[sizeLevel])
            {
                // Add size for growth
                AddSize(this.sizeMultiplier);
                // Change level of size for next level cap
                ChangeSizeLevel(sizeLevel + 1);
            }
        }

        /// <summary>
        /// Returns the current score of the player.
        /// </summary>
        public int GetScore()
        {
            return score;
        }
        #endregion Score

        #region Size
        public delegate void SizeChanged(float addedSize, Player player);
        public static event SizeChanged OnSizeChanged;

        public delegate void SizeLevelChanged(Player player);
        public static event SizeLevelChanged OnSizeLevelChanged;

        /// <summary>
        /// Add visual size to player and size variable.
        /// </summary>
        /// <param name="addedSize"></param>
        public void AddSize(float addedSize)
        {
            // Growth uses absolute scale so a flipped (negative) facing does not shrink the fish.
            var currentTransformX = Mathf.Abs(cTransform.localScale.x);
            var currentTransformY = Mathf.Abs(cTransform.localScale.y);
            // Example: scale 1 with addedSize 25 becomes 1.25.
            var newXSize = currentTransformX + addedSize / 100f;
            var newYSize = currentTransformY + addedSize / 100f;

            // Stores the unsigned X scale, so GetSize is never negative.
            this.size = newXSize;

            // Bring back negative after operation completes
            if (cTransform.localScale.x < 0)
                newXSize = newXSize * -1;
            if (cTransform.localScale.y < 0)
                newYSize = newYSize * -1;

            if (OnSizeChanged != null)
            {
                OnSizeChanged(addedSize, this);
            }

            // Z is forced to -1 on every resize.
            cTransform.localScale = new Vector3(newXSize, newYSize, -1);
        }

        /// <summary>
        /// Grabs the variable size that is set when calling AddSize.
        /// </summary>
        public float GetSize()
        {
            return size;
        }
        #endregion Size

        #region Size Level
        /// <summary>
        /// Changes the level of a player object, triggering effect when level increases and score is above 0.
        /// </summary>
        /// <param name="newSizeLevel">new size level value </param>
        /// <param name="noEffect">play effect</param>
        public void ChangeSizeLevel(int newSizeLevel, bool noEffect = false)
        {
            sizeLevel = newSizeLevel;
            // Every size level also grants one life, even when noEffect is set.
            playerLife.Life++;

            // Skips a second effect while the shake is still running, but the level still changes.
            if (!noEffect && !sizeEffectIsPlaying)
            {
                sizeEffectIsPlaying = true;
                sizeLevelEffect.StartEffect(gameObject, 2);
                SoundManager.PlayRandomSfx(sizeLevelSFX);

                // Shake effect
                body.transform.DOShakeScale(1, 4, 10, 90, true).OnComplete(() =>
                {
                    sizeEffectIsPlaying = false;
                });
                randomPositiveEmote(100);
            }

            if (OnSizeLevelChanged != null)
            {
                OnSizeLevelChanged(this);
            }
        }

        /// <summary>
        /// Returns current size level.
        /// </summary>
        /// <returns></returns>
        public int GetSizeLevel()
        {
            return sizeLevel;
        }
        #endregion Size Level

        #region Passives
        public delegate void PassivesLoaded();
        public static event PassivesLoaded OnPassivesLoaded;

        public void LoadPassiveStats()
        {
            // Total seconds from "Size" upgrades, added to the level timer in one call after the
            // loop.
            int time = 0;
            foreach (PassiveStat stat in PlayerStats.PassiveStatList)
            {
                switch (stat.type)
                {
                    // Each saved stat entry counts as one upgrade step, so duplicate entries
                    // stack.
                    case "Life":
                        playerLife.MaxLife += 1;
                        // Life refills to the new maximum after each Life upgrade.
                        playerLife.Life = playerLife.MaxLife;
                        break;
                    case "Attack":
                        biteAttack.damage += damageMultiplier;
                        spinAttack.damage += damageMultiplier;
                        break;
                    case "Speed":
                        movementSpeed.AddValue(speedMultiplier);
                        break;
                    case "Size":
                        // Size upgrades grow the fish directly and do not change sizeLevel.
                        AddSize(sizeMultiplier);
                        time += timeMultiplier;
                        break;
                    case "Ability":
                        cooldownReduction += abilityMultiplier;
                        break;
                }
            }
            LevelManager.Instance.AddTime(time);

            if (OnPassivesLoaded != null)
            {
                OnPassivesLoaded();
            }
        }
        #endregion Passives

        #region Player Stats Query
        public string getPlayerProgress()
        {
            // Progress is the straight-line distance from the left wall, as a fraction of the
            // distance between the walls.
            var totalSize = Vector2.Distance(LevelManager.Instance.leftWall.transform.position, LevelManager.Instance.rightWall.transform.position);
            var currentSize = Vector2.Distance(cTransform.position, LevelManager.Instance.leftWall.transform.position);


            // Example: 30 units from the left wall with walls 120 apart gives 0.25, which reports
            // "< 50%".
            float percentage = currentSize / totalSize;

            if (percentage < .25f)
            {
                return "< 25%";
            }
            else if (percentage < .5f)
            {
                return "< 50%";
            }
            else if (percentage < .75f)
            {
                return "< 75%";
            }
            else if (percentage < 1)
            {
                return "< 100%";
            }
            else
            {
                // Reached at a fraction of 1 or more, such as when the distance from the left wall
                // is at least the wall gap.
                return "No progress?";
            }
        }
        #endregion

        #region Emote Functions

        public void angryEmote()
        {
            Singleton<EffectManager>.Instance.emojiAngry.StartEffect(emote.gameObject, 2);
            SoundManager.PlayRandomSfx(angryEmoteSFX);
        }

        public void coolEmote()
        {
            Singleton<EffectManager>.Instance.emojiCool.StartEffect(emote.gameObject, 2);
            SoundManager.PlayRandomSfx(coolEmoteSFX);
        }

        public void cryEmote()
        {
            Singleton<EffectManager>.Instance.emojiCry.StartEffect(emote.gameObject, 2);
            SoundManager.PlayRandomSfx(cryEmoteSFX);
        }

        public void dissapointedEmote()
        {
            Singleton<EffectManager>.Instance.emojiDisappointed.StartEffect(emote.gameObject, 2);
            SoundManager.PlayRandomSfx(dissapointedEmoteSFX);
        }

        public void droolEmote()
        {
            Singleton<EffectManager>.Instance.emojiDrool.StartEffect(emote.gameObject, 2);
            SoundManager.PlayRandomSfx(droolEmoteSFX);
        }

        public void happyEmote()
        {
            Singleton<EffectManager>.Instance.emojiHappy.StartEffect(emote.gameObject, 2);
            SoundManager.PlayRandomSfx(happyEmoteSFX);
        }

        public void kissEmote()
        {
            Singleton<EffectManager>.Instance.emojiKiss.StartEffect(emote.gameObject, 2);
            SoundManager.PlayRandomSfx(kissEmoteSFX);
        }

        public void sadEmote()
        {
            Singleton<EffectManager>.Instance.emojiSad.StartEffect(emote.gameObject, 2);
            SoundManager.PlayRandomSfx(sadEmoteSFX);
        }

        public void shockedEmote()
        {
            Singleton<EffectManager>.Instance.emojiShocked.StartEffect(emote.gameObject, 2);
            SoundManager.PlayRandomSfx(shockedEmoteSFX);
        }

        public void sickEmote()
        {
            Singleton<EffectManager>.Instance.emojiSick.StartEffect(emote.gameObject, 2);
            SoundManager.PlayRandomSfx(sickEmoteSFX);
        }

        public void sillyEmote()
        {
            Singleton<EffectManager>.Instance.emojiSilly.StartEffect(emote.gameObject, 2);
            SoundManager.PlayRandomSfx(sillyEmoteSFX);
        }

        public void smileEmote()
        {
            Singleton<EffectManager>.Instance.emojiSmile.StartEffect(emote.gameObject, 2);
            SoundManager.PlayRandomSfx(smileEmoteSFX);
        }


        /// <summary>
        /// Random chance to display a random emote that would be considered "positive". 
        /// Cool, Smile, Happy
        /// </summary>
        /// <param name="chance"></param>
        public void randomPositiveEmote(float chance)
        {
            // Random.Range with ints excludes the top, so the roll is 0 to 99; any chance of 99 or
            // more always passes.
            int chanceCheck = Random.Range(0, 100);
            if (chanceCheck <= chance)
            {
                int emoteNum = Random.Range(0, 100);

                // The three emotes split the 0 to 99 roll into 34, 33 and 33 values.
                if (emoteNum >= 66)
                {
                    smileEmote();
                }
                else if (emoteNum >= 33)
                {
                    happyEmote();
                }
                else
                {
                    coolEmote();
                }
            }
        }

        /// <summary>
        /// Random chance to display a random emote that would be considered "negative". 
        /// Cry, Disappointed, Angry, Sad
        /// </summary>
        /// <param name="chance"></param>
        public void randomNegativeEmote(float chance)
        {
            int chanceCheck = Random.Range(0, 100);
            if (chanceCheck <= chance)
            {
                int emoteNum = Random.Range(0, 100);

                // Four equal 25-value bands over the 0 to 99 roll.
                if (emoteNum >= 75)
                {
                    cryEmote();
                }
                else if (emoteNum >= 50)
                {
                    dissapointedEmote();
                }
                else if (emoteNum >= 25)
                {
                    angryEmote();
                }
                else
                {
                    sadEmote();
                }
            }
        }

        /// <summary>
        /// Random chance to display a random emote that would be considered for "teasing". 
        /// Silly, Cool, Happy, Drool
        /// </summary>
        /// <param name="chance"></param>
        public void randomTeaseEmote(float chance)
        {
            int chanceCheck = Random.Range(0, 100);
            if (chanceCheck <= chance)
            {
                int emoteNum = Random.Range(0, 100);

                // Four equal 25-value bands over the 0 to 99 roll.
                if (emoteNum >= 75)
                {
                    sillyEmote();
                }
                else if (emoteNum >= 50)
                {
                    coolEmote();
                }
                else if (emoteNum >= 25)
                {
                    happyEmote();
                }
                else
                {
                    droolEmote();
                }
            }
        }

        #endregion Emote Functions
    }
}
