/*
 * Drives a fish level through its main play loop. Load registers Build as the scene's builder and
 * loads the scene. Build assembles the camera, walls, game-over panel, HUD, joystick, player,
 * quests and a LevelManager, and copies the HUD, joystick and second-chance references into
 * fields, so those fields are only usable after Load. Tests then step simulated time with Run and
 * check game state, UI text and physics. Prey and Jaw add creatures once the level is up: a prey
 * the player can bite, and a non-player jaw that bites the player.
 */
using System.Linq;
using ControlFreak2;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SolveTec.Scenes;

namespace SolveTec.Tests
{
    /// <summary>Start a level, swim, pause, eat, grow, be hurt and die.</summary>
    public class LevelPlayTests : EngineTest
    {
        /// <summary>
        /// One second of silent mono audio at 44.1 kHz. The start test expects this exact clip to
        /// end up looping on the music source.
        /// </summary>
        readonly AudioClip music = AudioClip.Create("music", 44100, 1, 44100, false);
        /// <summary>
        /// A tenth-of-a-second clip given to the player's life as its damage sound, so the hurt
        /// test can look for it among the sfx source's one-shots.
        /// </summary>
        readonly AudioClip ouch = AudioClip.Create("ouch", 4410, 1, 44100, false);
        /// <summary>
        /// Build fills these when the scene loads. They hold nothing until a test has called Load.
        /// </summary>
        Player player;
        PlayerLife life;
        LevelManager lm;
        TouchJoystick stick;
        TextMeshProUGUI timeText, scoreText, sizeText;
        Image sizeIcon;
        LifeGUI lifeGUI;
        ShowSecondChance chance;
        /// <summary>
        /// Key written into the Level asset. The start test saves progress under the same key to
        /// check that it is read back.
        /// </summary>
        const string levelKey = "Test Level";

        // ---- scene ----

        static GameObject Obj(string name, Transform parent = null, float x = 0)
        {
            var go = new GameObject(name);
            // Parentless objects start inactive, so Unity's startup callbacks on added components
            // wait until the caller has configured them and activates the object, as Prey and Jaw
            // do at the end. Children keep their local placement because SetParent is called with
            // worldPositionStays false.
            if (parent == null) go.SetActive(false);
            else go.transform.SetParent(parent, false);
            // Only X is offset. Y and Z are always 0, so every object built here lies on one
            // horizontal line.
            go.transform.localPosition = new Vector3(x, 0, 0);
            return go;
        }

        /// <summary>
        /// Scene builder registered by Load. Each UI reference is wired both into its component and
        /// into a field of this class, so tests read the same objects the game writes to.
        /// </summary>
        void Build()
        {
            LevelCamera();
            Walls(-20, 20);
            Effects();

            // The panel is registered as 'Gameover Panel' in category 'Player GUI'. The hurt test
            // expects that name among the shown elements after death.
            var over = Root("over");
            over.AddComponent<UIElement>().elementName = "Gameover Panel";
            over.GetComponent<UIElement>().elementCategory = "Player GUI";
            chance = over.AddComponent<ShowSecondChance>();
            chance.secondChancePanel = Obj("second", over.transform);
            chance.indicatorPanel = Obj("indicator", over.transform);
            // Three indicator hearts. The hurt test expects the first two active and the third
            // inactive at game over.
            chance.indicatorHearts = Enumerable.Range(0, 3).Select(i => Obj("h", chance.indicatorPanel.transform)).ToList();

            var gui = Root("gui");
            // The chained assignment stores the new text both on ScoreGUI and in the scoreText
            // field.
            gui.AddComponent<ScoreGUI>().scoreText = scoreText = Obj("score", gui.transform).AddComponent<TextMeshProUGUI>();
            gui.AddComponent<TimeLeftGUI>().timeText = timeText = Obj("time", gui.transform).AddComponent<TextMeshProUGUI>();
            var size = gui.AddComponent<SizeGUI>();
            size.sizeText = sizeText = Obj("size", gui.transform).AddComponent<TextMeshProUGUI>();
            // The size icon sits on the same object as the size text. Its fillAmount is what the
            // grow test reads as progress between caps.
            size.sizeIcon = sizeIcon = sizeText.gameObject.AddComponent<Image>();
            lifeGUI = Obj("hearts", gui.transform).AddComponent<LifeGUI>();
            // The heart prefab is made active so that clones made by LifeGUI start visible.
            // Hearts() counts only the active ones.
            lifeGUI.heart = Host.MakePrefab(new GameObject("heart"));
            lifeGUI.heart.SetActive(true);
            stick = gui.AddComponent<TouchJoystick>();

            player = Fish();
            life = player.playerLife;
            life.damagedSfx = ouch;
            // Speed and caps are set before Activate. With caps 100, 250 and 1000, a 120-point
            // prey crosses the first cap in the grow test.
            player.movementSpeed.baseValue = 10;
            player.levelCaps = new float[] { 100, 250, 1000 };

            var q = Root("quests");
            // Only quests 1 and 3 exist, so the start test expects LevelManager to leave quest2
            // null.
            q.AddComponent<Quest>().questNumber = 1;
            q.AddComponent<Quest>().questNumber = 3;

            var level = ScriptableObject.CreateInstance<Level>();
            level.levelKey = levelKey;
            var l = Root("level");
            lm = l.AddComponent<LevelManager>();
            lm.level = level;
            lm.levelMusic = music;
            // AddTime(60) is called after Activate, which gives the level 60 seconds on the clock.
            Activate();
            lm.AddTime(60);
        }

        void Load()
        {
            // The level is loaded in the Ready state with the clock stopped. The start test
            // expects the level start to switch these to Active and a time scale of 1.
            GameManager.State = GameState.Ready;
            Time.timeScale = 0;
            Host.RegisterScene("Level", Build);
            SceneManager.LoadScene("Level");
        }

        /// <summary>
        /// Builds an inactive prey at x 10, sets its armor, life, points and death effect, then
        /// activates it.
        /// </summary>
        CreatureLife Prey(int points, DamageType armor, float hp = 1)
        {
            var go = Obj("prey", null, 10);
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<CircleCollider2D>();
            var c = go.AddComponent<CreatureLife>();
            c.armorType = armor;
            c.Life = hp;
            c.scorePoints = points;
            // The death effect comes from EffectPrefab, so killing the prey has an effect to play.
            c.creatureDeathEffect = (EffectCreatureDeath)EffectPrefab(typeof(EffectCreatureDeath), "death");
            go.SetActive(true);
            return c;
        }

        /// <summary>A creature that is not the player, with a bite collider (its jaw).</summary>
        static Attack Jaw(float damage)
        {
            var go = Obj("shark", null, -10);
            go.AddComponent<Creature>();
            var jaw = Obj("jaw", go.transform);
            jaw.AddComponent<CircleCollider2D>().isTrigger = true;
            jaw.GetComponent<CircleCollider2D>().radius = 0.3f;
            var a = jaw.AddComponent<Attack>();
            a.attackType = DamageType.Bite;
            a.damage = damage;
            go.SetActive(true);
            return a;
        }

        // ---- start a level ----

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void StartLevel_LoadsProgressAndQuests_GoesActive_PlaysMusic_TicksTimer(bool saved)
        {
            // The record is only inserted when saved is true. Otherwise the test expects zero
            // records and isNewProgress set.
            var old = new LevelProgress { levelKey = levelKey, bestScore = 42, bestTime = 30 };
            if (saved) LocalRepository.Instance.Insert(old);
            Load();
            Assert.Equal(saved ? 42 : 0, lm.recordScore);
            Assert.Equal(saved ? 30f : 0f, lm.recordTime);
            Assert.Equal(!saved, lm.isNewProgress);
            Assert.Equal(levelKey, LevelManager.levelProgress.levelKey);
            Assert.Equal(1, lm.quest1.questNumber);
            Assert.Null(lm.quest2);
            Assert.Equal(3, lm.quest3.questNumber);
            Assert.Equal(GameState.Active, GameManager.State);
            Assert.Equal(1f, Time.timeScale);
            Assert.Contains("Interface Panel", UIManager.shownElements);
            Assert.Contains("Controls Panel", UIManager.shownElements);
            var source = Singleton<SoundManager>.Instance.musicSource;
            Assert.Same(music, source.clip);
            Assert.True(source.isPlaying && source.loop);

            // 60 s minus 1.5 s leaves 58.5, which the test expects to show as '59' in white.
            Run(1.5f);
            Assert.Equal("59", timeText.text);
            Assert.Equal(Color.white, timeText.color);
            Assert.Empty(Host.Exceptions);
        }

        // ---- swim ----

        [Fact]
        public void Swim_JoystickTurnsAndPushesFishOnCooldown_UpsideDownMirrorsY()
        {
            Load();
            // The stick points straight up with the button held. The test expects the fish to face
            // 90 degrees, with velocity along +Y only.
            stick.vector = new Vector2(0, 1);
            CF2Input.SetMouseButton(0, true);
            Run(1);
            Assert.Equal(90f, player.transform.eulerAngles.z, 2);
            var v = player.GetComponent<Rigidbody2D>().velocity;
            Assert.True(v.y > 0 && System.Math.Abs(v.x) < 0.01f);
            Assert.InRange(Swims(), 6, 7); // every 0.15 s, not every frame

            // Down-left points the fish at 225 degrees, past vertical, so the test expects the Y
            // scale to flip to -1. Pointing right again restores +1.
            stick.vector = new Vector2(-1, -1);
            Run(0.1f);
            Assert.Equal(225f, player.transform.eulerAngles.z, 2);
            Assert.Equal(-1f, player.transform.localScale.y, 3);
            stick.vector = new Vector2(1, 0);
            Run(0.2f);
            Assert.Equal(1f, player.transform.localScale.y, 3);

            // Once the button is released, the swim count must stop growing even though the stick
            // is still held right.
            CF2Input.SetMouseButton(0, false);
            int swims = Swims();
            Run(0.5f);
            Assert.Equal(swims, Swims());
            Assert.Empty(Host.Exceptions);
        }

        // ---- pause and resume ----

        [Fact]
        public void Escape_PausesAndResumes_HoldingTogglesOnce()
        {
            Load();
            // The key stays held for 0.2 s, yet the state must flip only once: to Paused, with
            // time stopped, the quest panel shown and the controls hidden.
            CF2Input.SetKey(KeyCode.Escape, true);
            Run(0.2f);
            Assert.Equal(GameState.Paused, GameManager.State);
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains("Quest Panel", UIManager.shownElements);
            Assert.DoesNotContain("Controls Panel", UIManager.shownElements);

            // Resuming needs a release and then a fresh press. The key held on its own does not
            // toggle the state back.
            CF2Input.SetKey(KeyCode.Escape, false);
            Run(0.1f);
            CF2Input.SetKey(KeyCode.Escape, true);
            Run(0.1f);
            Assert.Equal(GameState.Active, GameManager.State);
            Assert.Equal(1f, Time.timeScale);
            Assert.DoesNotContain("Quest Panel", UIManager.shownElements);
            Assert.Empty(Host.Exceptions);
        }

        [Theory]
        [InlineData(GameState.GameOver)]
        [InlineData(GameState.LevelCompleted)]
        public void Escape_DoesNothing_WhenTheLevelIsOver(GameState over)
        {
            Load();
            // The state is forced after loading. Escape must then leave both the state and the
            // zero time scale alone.
            GameManager.State = over;
            CF2Input.SetKey(KeyCode.Escape, true);
            Run(0.1f);
            Assert.Equal(over, GameManager.State);
            Assert.Equal(0f, Time.timeScale);
        }

        // ---- eat ----

        [Fact]
        public void Eat_BiteKillsCreature_ScoresAndShowsLabelDeathEffectAndScoreGUI()
        {
            Load();
            // One frame runs before the prey appears. At x 0.7 the test expects it to be eaten,
            // and Unity's == null is true for the destroyed object.
            Run(0.1f);
            var prey = Prey(10, DamageType.Bite);
            prey.transform.position = new Vector3(0.7f, 0, 0);
            Run(0.1f);
            Assert.True(prey == null);
            Assert.Equal(10, player.GetScore());
            Assert.Equal("10", scoreText.text);
            Assert.Contains("10", Labels());
            var death = Object.FindObjectOfType<EffectCreatureDeath>();
            Assert.True(death.root.isPlaying);
            // The death effect's cloud count is expected to be 10, the same as the prey's points
            // here.
            Assert.Equal(10, death.clouds.main.maxParticles);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TakeDamage_NeedsASharedArmourBit_WaitsOutTheInterval_IgnoreArmorBypassesAll()
        {
            Load();
            // This prey is armored only against Spin and has 3 life. A bite shares no armor bit
            // with it, so the bite is refused and life stays 3.
            var prey = Prey(10, DamageType.Spin, 3);
            int damaged = 0;
            prey.OnDamaged.AddListener(d => damaged++);
            Assert.False(prey.TakeDamage(player.biteAttack));
            Assert.Equal(3f, prey.Life);

            // With the Bite bit added, the bite lands. Life drops from 3 to 2, OnDamaged fires
            // once and the prey is pushed toward +X. An immediate second bite is refused until the
            // damage interval has passed, and 0.25 s is enough.
            prey.armorType = DamageType.Spin | DamageType.Bite;
            Assert.True(prey.TakeDamage(player.biteAttack));
            Assert.Equal(2f, prey.Life);
            Assert.Equal(1, damaged);
            Assert.True(prey.cRigidbody2D.velocity.x > 0); // knocked away from the bite
            Assert.False(prey.TakeDamage(player.biteAttack));
            Run(0.25f);
            Assert.True(prey.TakeDamage(player.biteAttack));
            Assert.Equal(1f, prey.Life);

            // isDamageable false refuses a normal bite. Even with armorType 0, passing true as the
            // second argument still applies the hit, which takes the last point of life and scores
            // 10.
            Run(0.25f);
            prey.isDamageable = false;
            Assert.False(prey.TakeDamage(player.biteAttack));
            prey.armorType = 0;
            Assert.True(prey.TakeDamage(player.biteAttack, true));
            Assert.True(prey == null);
            Assert.Equal(10, player.GetScore());
        }

        [Fact]
        public void CreatureDeath_ScoresOnlyForThePlayer_NullAttackChangesNothing()
        {
            Load();
            var prey = Prey(10, DamageType.Bite);
            // The jaw's creature is not the player, so the kill plays the death effect but scores
            // nothing.
            var jaw = Jaw(1);
            Assert.True(prey.TakeDamage(jaw));
            Assert.True(prey == null);
            Assert.Equal(0, player.GetScore());
            Assert.True(Object.FindObjectOfType<EffectCreatureDeath>().root.isPlaying);

            var other = Prey(10, DamageType.Bite);
            // Calling Destroyed with a null attack must leave the creature alive and its object
            // active.
            other.Destroyed(null);
            Assert.True(other != null && other.gameObject.activeSelf);
        }

        [Fact]
        public void AddScore_ComboAddsOneMorePerQuickScoreUpToThree_AndEndsAfterTwoSeconds()
        {
            Load();
            // A single high cap keeps these scores from making the fish grow.
            player.levelCaps = new float[] { 1000 };
            // Five quick scores of 10. The combo adds 0, 1, 2, 3 and then stays at 3, giving
            // 10+11+12+13+13 = 59. The labels show the base value with the bonus in smaller text.
            for (int i = 0; i < 5; i++) player.AddScore(10);
            Assert.Equal(10 + 11 + 12 + 13 + 13, player.GetScore());
            Assert.Contains("10", Labels());
            Assert.Contains("10<size=70%>+1</size>", Labels());
            Assert.Contains("10<size=70%>+3</size>", Labels());

            // After 2.5 s the combo has ended, so one more score of 10 adds exactly 10: 59 + 10 =
            // 69.
            Run(2.5f);
            Assert.False(player.isCombo);
            player.AddScore(10);
            Assert.Equal(69, player.GetScore());
        }

        // ---- grow ----

        [Fact]
        public void Grow_PassingACapScalesFishRaisesLevelAddsLife_SizeGUIShowsLevelAndFill()
        {
            Load();
            Run(0.1f);
            // 120 points pass the first cap of 100. The test expects size level 1, scale 1.25,
            // life going from 3 to 4, size text '1', and an emoji linked to the player.
            var prey = Prey(120, DamageType.Bite);
            prey.transform.position = new Vector3(0.7f, 0, 0);
            Run(0.1f);
            Assert.Equal(1, player.GetSizeLevel());
            Assert.Equal(1.25f, player.transform.localScale.x, 3);
            Assert.Equal(1.25f, player.GetSize(), 3);
            Assert.Equal(4f, life.Life);
            Assert.Equal("1", sizeText.text);
            Assert.Contains(Object.FindObjectsOfType<EffectEmoji>(), e => e.linkedObject == player.gameObject);

            // The wait ends 1.6 s after the prey was eaten. That is still inside the combo window,
            // so the next score gets its bonus.
            Run(1.5f);
            player.AddScore(54); // + combo 1 = 175: half of the band 100..250
            Run(0.5f);
            Assert.Equal(175, player.GetScore());
            Assert.Equal(0.5f, sizeIcon.fillAmount, 3);
            Assert.Equal("1", sizeText.text);

            // Size level is expected to stop at 3, the number of caps, with the icon full.
            for (int i = 0; i < 3; i++)
            {
                player.AddScore(1000); // past the last cap (1000), then once more
            }
            Run(0.5f);
            Assert.Equal(3, player.GetSizeLevel());
            Assert.Equal("3", sizeText.text);
            Assert.Equal(1f, sizeIcon.fillAmount, 3);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Grow_KeepsAMirroredFishMirrored()
        {
            Load();
            // A mirrored fish that grows to 1.25 must keep its negative Y. The test also expects Z
            // to come out as -1.
            player.transform.localScale = new Vector3(1, -1, 1);
            player.AddScore(100);
            Assert.Equal(new Vector3(1.25f, -1.25f, -1), player.transform.localScale);
        }

        // ---- be hurt and die ----

        [Fact]
        public void Hurt_CreatureAttackTakesLifeAndHearts_AtZeroGameOverPanelShows()
        {
            // Changed before Load, so the level is built with this setting already in place.
            Singleton<GameSettings>.Instance.SamSamsGrace = 1;
            Load();
            Run(0.1f);
            Assert.Equal(3, Hearts());
            // The jaw at -0.5 reaches the player at 0. Life drops from 3 to 2, two hearts remain,
            // the player is pushed toward +X away from the jaw, and the ouch clip plays.
            var jaw = Jaw(1);
            jaw.transform.position = new Vector3(-0.5f, 0, 0);
            Run(0.05f);
            Assert.Equal(2f, life.Life);
            Assert.Equal(2, Hearts());
            Assert.True(player.GetComponent<Rigidbody2D>().velocity.x > 0);
            Assert.Contains(ouch, Singleton<SoundManager>.Instance.sfxSource.oneShots);

            // Damage is raised to 5, and the 0.3 s wait lets the damage interval pass before the
            // jaw is moved onto the player for the killing bite.
            jaw.damage = 5;
            Run(0.3f);
            jaw.transform.position = player.transform.position; // it flies on 0.5 a step
            Run(0.05f);
            // At zero life the test expects game over with the clock stopped and no hearts. The
            // player object stays alive and active.
            Assert.Equal(GameState.GameOver, GameManager.State);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(0, Hearts());
            Assert.True(player != null && player.gameObject.activeSelf);
            Assert.Contains("Gameover Panel", UIManager.shownElements);
            Assert.True(chance.gameObject.activeSelf && chance.indicatorPanel.activeSelf);
            Assert.False(chance.secondChancePanel.activeSelf);
            Assert.Equal(new[] { true, true, false }, chance.indicatorHearts.Select(h => h.activeSelf));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void LifeGUI_ShowsAHeartPerStartedPoint_AndPassivesAddOnlyMissingHearts()
        {
            Load();
            Run(0.1f);
            // 1.5 life shows 2 hearts because any started point counts. Raising MaxLife to 5 and
            // reloading passives must bring the list to 5 hearts in total.
            life.Life = 1.5f;
            Assert.Equal(2, Hearts());
            life.MaxLife = 5;
            player.LoadPassiveStats();
            Assert.Equal(5, lifeGUI.hearts.Count);
        }

        /// <summary>
        /// Counts the Swim triggers recorded by the animator.
        /// </summary>
        int Swims() => player.animator.triggersSet.Count(t => t == "Swim");
        /// <summary>
        /// Only active hearts count; the list can also hold inactive ones.
        /// </summary>
        int Hearts() => lifeGUI.hearts.Count(h => h.activeSelf);
        /// <summary>
        /// Reads the text of every active label effect; FindObjectsOfType skips inactive objects.
        /// </summary>
        string[] Labels() => Object.FindObjectsOfType<EffectLabel>().Select(l => l.label.text).ToArray();
    }
}
