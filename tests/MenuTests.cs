/*
 * Tests the menu-side game code. Each test builds its components on inactive GameObjects, fills
 * their fields, then activates them so enable-time logic sees a complete setup. Saved state flows
 * through LocalRepository, GameSettings and PlayerStats, and the score from a saved LevelProgress
 * funds the adapt points that upgrades spend. Run advances simulated time so punches, ad callbacks
 * and scene loads finish. Sfx, the UIManager lists and the Appodeal flags record the side effects
 * that the assertions read. The static map lock is cleared before and after every test because it
 * outlives a test instance.
 */
using System.Collections.Generic;
using System.Linq;
using AppodealAds.Unity.Api;
using Assets.Plugins.SmartLevelsMap.Scripts;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SolveTec.Tests
{
    // Upgrades, settings, level map, ads and rewards, skill orbs.
    public class MenuTests : EngineTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so clearing the static map lock here keeps
        /// one test's unlock dialog from leaking into the next test.
        /// </summary>
        public MenuTests()
        {
            ButtonController.mapIsLocked = false;
        }

        /// <summary>
        /// Clears the lock again before the base teardown, because a star-lock test leaves it true
        /// when its unlock panel opens.
        /// </summary>
        public override void Dispose()
        {
            ButtonController.mapIsLocked = false;
            base.Dispose();
        }

        /// <summary>
        /// Creates an inactive object, so components added to it do not run Awake or OnEnable until
        /// the caller has filled their fields and activates it.
        /// </summary>
        static GameObject Off(string name) { var go = new GameObject(name); go.SetActive(false); return go; }
        static TextMeshProUGUI Txt() { return new GameObject("text").AddComponent<TextMeshProUGUI>(); }
        static Image Img() { return new GameObject("image").AddComponent<Image>(); }
        static RectTransform Rect() { return (RectTransform)new GameObject("rect").transform; }
        /// <summary>
        /// A short one-channel clip; the tests compare clips by identity against the played
        /// one-shots, not by their sound.
        /// </summary>
        static AudioClip Clip() { return AudioClip.Create("clip", 100, 1, 1000, false); }
        static GameSettings Settings { get { return Singleton<GameSettings>.Instance; } }
        /// <summary>
        /// Clips the SFX source has played as one-shots; tests count or search this list by
        /// reference.
        /// </summary>
        static List<AudioClip> Sfx { get { return SoundManager.Instance.sfxSource.oneShots; } }

        /// <summary>
        /// Saves a finished level's progress so its best score and stars count toward the player's
        /// totals; for example, a 1000 score leaves 500 adapts after buying levels priced 200 and
        /// 300.
        /// </summary>
        static void Progress(int score, int stars = 0)
        {
            LocalRepository.Instance.Insert(new LevelProgress { levelKey = "Done", bestScore = score, stars = stars });
        }

        /// <summary>
        /// An ability asset whose detail text is its name plus " detail", which an unlocked ability
        /// row shows as its info text.
        /// </summary>
        static Ability Skill(string name)
        {
            var a = ScriptableObject.CreateInstance<Ability>();
            a.skillName = name; a.detail = name + " detail"; a.sprite = new Sprite();
            return a;
        }

        /// <summary>
        /// Builds a passive upgrade row for a stat type with a maximum level count; with ability
        /// set, it also gets three ability assets named type, type2 and type3, tier icons, and the
        /// locked and unlocked panels it toggles.
        /// </summary>
        static PassiveRowGUI Row(string type, int max, bool ability = false)
        {
            var go = Off("row");
            var r = go.AddComponent<PassiveRowGUI>();
            r.statType = type; r.maxCount = max;
            r.iconContainer = new GameObject("icons").transform;
            var icon = Off("icon");
            icon.AddComponent<Image>();
            r.iconPrefab = Host.MakePrefab(icon);
            icon.SetActive(true);
            r.cost = new GameObject("cost");
            r.nextPriceLabel = Txt(); r.nextEvolvePriceLabel = Txt(); r.infoText = Txt(); r.nameText = Txt();
            r.addButton = new GameObject("add").AddComponent<Button>();
            r.onClickSound = Clip(); r.onFailSound = Clip();
            if (ability)
            {
                r.isAbility = true;
                r.abilityLevel1 = Skill(type);
                r.abilityLevel2 = Skill(type + "2");
                r.abilityLevel3 = Skill(type + "3");
                r.icon1 = Img(); r.icon2 = Img(); r.icon3 = Img(); r.border = Img(); r.backgroundImage = Img();
                r.lockedPanel = new GameObject("locked");
                r.unlockedPanel = new GameObject("unlocked");
            }
            // Activating last lets the row set its price label and button state from the finished
            // setup; the first test reads "200" straight after this.
            go.SetActive(true);
            return r;
        }

        /// <summary>
        /// Groups the HUD components that follow point changes, all on one object so that a single
        /// activation enables them together.
        /// </summary>
        class Hud { public AdaptPointsAvailable adapts; public EvolvePointsAvailable evolves; public AdaptResetValue adaptReset; public EvolveResetValue evolveReset; public StatsGUI stats; }

        static Hud MakeHud()
        {
            var go = Off("hud");
            var h = new Hud
            {
                adapts = go.AddComponent<AdaptPointsAvailable>(),
                evolves = go.AddComponent<EvolvePointsAvailable>(),
                adaptReset = go.AddComponent<AdaptResetValue>(),
                evolveReset = go.AddComponent<EvolveResetValue>(),
                stats = go.AddComponent<StatsGUI>()
            };
            h.adapts.availableAdaptsText = Txt(); h.adapts.iconTransform = Rect();
            h.evolves.availableEvolvesText = Txt(); h.evolves.iconTransform = Rect(); h.evolves.evolveButton = Rect();
            // The evolve HUD holds the notify clip it plays when evolve points run short, which
            // the evolve-shortage test looks for.
            h.evolves.notifySFX = Clip();
            h.adaptReset.usedAdaptText = Txt(); h.evolveReset.usedEvolvesText = Txt();
            h.stats.evolves = Txt(); h.stats.score = Txt();
            go.SetActive(true);
            return h;
        }

        // ---- 1. Upgrades ----

        [Fact]
        public void Upgrade_BuysLevelsAtGrowingCostUpToMaxAndHudShowsSums()
        {
            // With 1000 score and the starting 5 evolve points, two Life levels cost 200 and then
            // 300 adapts; after both, 1000 - 500 leaves 500 adapts and 5 - 2 leaves 3 evolves, and
            // the reset labels show the amounts spent.
            Progress(1000);
            Hud hud = MakeHud();
            PassiveRowGUI row = Row("Life", 2);
            Assert.Equal("200", row.nextPriceLabel.text);

            row.AddButtonClick();
            Assert.Equal("300", row.nextPriceLabel.text);
            row.AddButtonClick();
            Run(0.1f);

            Assert.Equal(new[] { 200, 300 }, PlayerStats.GetPassiveStats("Life").Select(p => p.price));
            // Once the row reaches its maximum of two levels, the add button and the cost display
            // are turned off.
            Assert.False(row.addButton.interactable);
            Assert.False(row.cost.activeSelf);
            Assert.Equal("Life: 5", row.infoText.text);
            Assert.Equal(2, Sfx.Count(c => c == row.onClickSound));
            Assert.Equal("500", hud.adapts.availableAdaptsText.text);
            Assert.Equal("3", hud.evolves.availableEvolvesText.text);
            Assert.Equal("+500", hud.adaptReset.usedAdaptText.text);
            Assert.Equal("+2", hud.evolveReset.usedEvolvesText.text);
            Assert.Equal("500", hud.stats.score.text);
            Assert.Equal("3", hud.stats.evolves.text);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Upgrade_TooFewAdapts_FailSoundAndAdaptCounterPunches()
        {
            // A 100 score cannot pay for the 200 first Life level, so nothing is bought, the fail
            // sound plays and the adapt counter text is knocked off its resting position.
            Progress(100);
            Hud hud = MakeHud();
            PassiveRowGUI row = Row("Life", 5);

            row.AddButtonClick();
            // The punch needs simulated time to move the text before the position is checked.
            Run(0.2f);

            Assert.Empty(PlayerStats.PassiveStatList);
            Assert.Contains(row.onFailSound, Sfx);
            Assert.NotEqual(Vector3.zero, hud.adapts.availableAdaptsText.transform.localPosition);
        }

        [Fact]
        public void Upgrade_TooFewEvolves_CounterSoundsAndPunches_AdFreeBuysAnyway()
        {
            // Adapts are plentiful here, so only the evolve cost blocks the second purchase; that
            // path plays the evolve counter's notify sound instead of the row's fail sound.
            Progress(1000);
            Settings.EvolvePoints = 1;
            Hud hud = MakeHud();
            PassiveRowGUI row = Row("Life", 5);

            row.AddButtonClick(); // spends the only evolve
            row.AddButtonClick();
            Run(0.2f);

            Assert.Single(PlayerStats.PassiveStatList);
            Assert.Contains(hud.evolves.notifySFX, Sfx);
            Assert.NotEqual(Vector3.zero, hud.evolves.availableEvolvesText.transform.localPosition);
            Assert.DoesNotContain(row.onFailSound, Sfx);

            // With AdFree set to 1, the same click buys a level even though no evolve points are
            // left.
            Settings.AdFree = 1;
            row.AddButtonClick();
            Assert.Equal(2, PlayerStats.PassiveStatList.Count());
        }

        [Fact]
        public void Upgrade_RemoveTakesBackTheLastLevel()
        {
            // Removing the second level refunds its 300 adapts: 1000 - 200 leaves 800, 300 becomes
            // the next price again, the repository keeps one record, and the button re-enables
            // below the maximum.
            Progress(1000);
            Hud hud = MakeHud();
            PassiveRowGUI row = Row("Life", 2);
            row.AddButtonClick();
            row.AddButtonClick();

            row.RemoveButtonClick();

            Assert.Equal(new[] { 200 }, PlayerStats.GetPassiveStats("Life").Select(p => p.price));
            Assert.Single(LocalRepository.Instance.GetAll<PassiveStat>().ToList());
            Assert.Equal("300", row.nextPriceLabel.text);
            Assert.True(row.addButton.interactable);
            Assert.Equal("800", hud.adapts.availableAdaptsText.text);
        }

        [Fact]
        public void Upgrade_AbilityRowLockedUntilTheSkillIsOwned()
        {
            // An ability row stays locked and its button stays off until the ability's first level
            // is owned; obtaining it through a skill orb records it in the settings.
            Progress(1000);
            PassiveRowGUI row = Row("Dash", 3, true);
            Assert.True(row.lockedPanel.activeSelf);
            Assert.False(row.unlockedPanel.activeSelf);
            Assert.False(row.addButton.interactable);

            var orb = new GameObject("orb").AddComponent<SkillOrb>();
            orb.ability = row.abilityLevel1;
            orb.ObtainSkill();
            // Disabling and re-enabling the row reruns its enable-time refresh, which is when it
            // reads the newly owned skill.
            row.gameObject.SetActive(false);
            row.gameObject.SetActive(true);

            Assert.False(row.lockedPanel.activeSelf);
            Assert.True(row.unlockedPanel.activeSelf);
            Assert.True(row.addButton.interactable);
            Assert.Equal("Dash detail", row.infoText.text);
            // Buying a level on an ability row moves to the next ability asset, so the name shows
            // Dash2, the first tier icon turns white, and Dash is stored as the secondary ability.
            row.AddButtonClick();
            Assert.Equal("Dash2", row.nameText.text);
            Assert.Equal(Color.white, row.icon1.color);
            Assert.Equal("Dash", Settings.SecondaryAbility);

            Host.Reset(); // a restart reads the saved ability back
            Assert.Equal("Dash", Settings.SecondaryAbility);
        }

        [Theory]
        [InlineData(200, 0, true)]
        [InlineData(150, 0, false)]
        [InlineData(600, 200, true)]
        [InlineData(500, 200, false)]
        public void ShopIndicator_ShowsWhenAdaptsAffordMore(int score, int owned, bool shown)
        {
            // Cases: a 200 score with nothing bought shows the indicator and plays its sound, and
            // 150 does not; with a level priced 200 already bought, a 600 score shows it and 500
            // does not.
            Progress(score);
            if (owned > 0)
            {
                PlayerStats.AddPassiveStat(new PassiveStat { type = "Life", price = owned, evolvePrice = 1 });
            }
            var go = Off("shop");
            var shop = go.AddComponent<ShopIndicator>();
            shop.shopTransform = Rect(); shop.shopObject = new GameObject("shop"); shop.sfx = Clip();
            // The indicator decides on activation, so the check needs no time step.
            go.SetActive(true);

            Assert.Equal(shown, shop.shopObject.activeSelf);
            Assert.Equal(shown, Sfx.Contains(shop.sfx));
        }

        [Fact]
        public void Upgrade_BoughtStatsApplyToTheFishAtLevelStart()
        {
            // One level of each stat type at price 1 is saved before the level scene exists, so
            // the level start applies all of them.
            foreach (string type in new[] { "Life", "Attack", "Speed", "Size", "Ability" })
            {
                PlayerStats.AddPassiveStat(new PassiveStat { type = type, price = 1, evolvePrice = 1 });
            }
            Scenes.LevelCamera();
            Scenes.Walls(0, 0);
            var manager = Scenes.Root("level").AddComponent<LevelManager>();
            var fish = Scenes.Fish();
            var life = fish.playerLife;
            life.MaxLife = life.Life = 0; // the bought Life is its one point
            // A base speed of 100 makes the bought Speed level's effect readable as the 122
            // checked below.
            fish.movementSpeed.baseValue = 100;
            Scenes.Activate();

            Run(1 / 60f);

            // One frame is enough for the stats to take effect: life 1, damage 1.4 on both
            // attacks, speed 122, scale 1.25, a level time of 5 and a cooldown reduction of 0.07.
            Assert.Equal(1, life.MaxLife);
            Assert.Equal(1, life.Life);
            Assert.Equal(1.4f, fish.biteAttack.damage, 3);
            Assert.Equal(1.4f, fish.spinAttack.damage, 3);
            Assert.Equal(122, fish.movementSpeed.GetBaseValue());
            Assert.Equal(1.25f, fish.transform.localScale.x, 3);
            Assert.Equal(5, manager.GetTime());
            Assert.Equal(0.07f, fish.cooldownReduction, 3);
        }

        // ---- 2. Settings ----

        static SettingGUI Setting(string key, out Toggle toggle)
        {
            // Builds a settings toggle for the setting named by key, added while the object is
            // inactive so its fields are set before it enables.
            var go = Off(key);
            var gui = go.AddComponent<SettingGUI>();
            gui.prefKey = key;
            gui.toggle = toggle = go.AddComponent<Toggle>();
            // The music and SFX keys get their own handlers; any other key falls through to the
            // level-unlock handler.
            toggle.onValueChanged.AddListener(key == "SETTING_MUSIC" ? gui.ToggleMusic : key == "SETTING_SFX" ? gui.ToggleSFX : gui.ToggleLevels);
            go.SetActive(true);
            return gui;
        }

        [Fact]
        public void Settings_MusicToggleMutesAndSurvivesARestart()
        {
            // Music starts on; turning it off mutes only the music source, and after Host.Reset a
            // fresh toggle reads the saved 0 and mutes the music again.
            Setting("SETTING_MUSIC", out Toggle toggle);
            Run(1 / 60f);
            Assert.True(toggle.isOn);
            Assert.False(SoundManager.Instance.musicSource.mute);

            toggle.isOn = false;
            Assert.True(SoundManager.Instance.musicSource.mute);
            Assert.False(SoundManager.Instance.sfxSource.mute);

            Host.Reset();
            Setting("SETTING_MUSIC", out toggle);
            Run(1 / 60f);

            Assert.False(toggle.isOn);
            Assert.Equal(0, Settings.MusicSetting);
            Assert.True(SoundManager.Instance.musicSource.mute);
        }

        [Fact]
        public void Settings_EffectsAndLevelTogglesSetTheirOwnSetting()
        {
            Setting("SETTING_SFX", out Toggle sfx);
            Setting("UNLOCK_LEVELS", out Toggle levels);
            Run(1 / 60f);

            // Changing SFX leaves MusicSetting at 1, and turning the level toggle off and back on
            // leaves UnlockLevels at 1, so each toggle writes only its own setting.
            sfx.isOn = false;
            Assert.True(SoundManager.Instance.sfxSource.mute);
            levels.isOn = false;
            levels.isOn = true;

            Host.Reset();
            Assert.Equal(0, Settings.SFXSetting);
            Assert.Equal(1, Settings.MusicSetting);
            Assert.Equal(1, Settings.UnlockLevels);
        }

        // ---- 3. Level map ----

        static MapLevel MapLevel(string key, int starsRequired = -1)
        {
            // Makes a map entry whose level asset has a key; a starsRequired of 0 or more adds a
            // star lock with an unlock clip and a pooled particle effect, while the default -1
            // leaves the level without a lock.
            var level = ScriptableObject.CreateInstance<Level>();
            level.levelKey = key;
            if (starsRequired >= 0)
            {
                var star = level.starLock = ScriptableObject.CreateInstance<StarLock>();
                star.starsRequired = starsRequired;
                star.unlockClip = Clip();
                var fx = Off("fx");
                fx.AddComponent<ParticleSystem>();
                star.unlockEffect = fx.AddComponent<EffectParticle>();
                Host.MakePrefab(fx);
            }
            // An empty scene loader under the level key lets the play flow load the level and lets
            // Loaded compare the active scene name.
            Host.RegisterScene(key, () => { });
            var go = Off(key);
            var m = go.AddComponent<MapLevel>();
            m.level = level;
            go.SetActive(true);
            return m;
        }

        static PlayOnClick PlayButton()
        {
            // Sets up the map with an ad manager and the Main Menu play button, then runs one
            // frame so their start-up code has run before a test clicks.
            Scenes.MapCamera();
            new GameObject("ads").AddComponent<AppodealManager>();
            var p = Scenes.PlayButton(Scenes.Root("Main Menu"));
            Scenes.Activate();
            Run(1 / 60f);
            return p;
        }

        static bool Loaded(string key) { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == key; }

        [Fact]
        public void LevelMap_PlaySpendsARetryAndLoadsTheLevel()
        {
            PlayOnClick play = PlayButton();
            MapLevel("Reef").OnMouseUpAsButton();

            // Play takes a retry at once (5 to 4); the level loads after more than 0.2 but within
            // 0.4 seconds, after which the count reads 5 again and the level is saved as the last
            // played.
            play.OnPlayClicked();
            Assert.Equal(4, Settings.RetryLeft);
            Run(0.2f);
            Assert.False(Loaded("Reef"));
            Run(0.2f);

            Assert.True(Loaded("Reef"));
            Assert.Equal(5, Settings.RetryLeft);
            Assert.Equal("Reef", Settings.LastPlayedLevel);
            Assert.Empty(Host.Exceptions);
        }

        [Theory]
        [InlineData(3, true)]
        [InlineData(2, false)]
        public void LevelMap_StarLockedLevelOpensUnlockPanelOnlyWithEnoughStars(int stars, bool opens)
        {
            // With 3 stars against a 3-star lock, Play opens the UnlockLevel dialog, locks the map
            // and keeps the character on the locked level, so the later click on another level is
            // ignored; with 2 stars the star label is punched and the character moves on.
            Progress(0, stars);
            PlayOnClick play = PlayButton();
            MapLevel locked = MapLevel("Cave", 3);
            MapLevel other = MapLevel("Reef");
            locked.OnMouseUpAsButton();

            play.OnPlayClicked();
            other.OnMouseUpAsButton();
            Run(0.5f);

            Assert.Equal(opens, UIManager.shownElements.Contains("UnlockLevel"));
            Assert.Equal(opens, ButtonController.mapIsLocked);
            Assert.Equal(opens ? locked : other, LevelsMap.CharacterLevel);
            Assert.Equal(!opens, play.starLabel.transform.localPosition != Vector3.zero);
            // Neither case spends a retry.
            Assert.Equal(5, Settings.RetryLeft);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LevelMap_NoRetryLeft_InterstitialThenLoad_AdFreeLoadsAtOnce(bool adFree)
        {
            // With no retries left, Play shows the interstitial, which uses up its loaded state
            // unless AdFree is set; either way RetryLeft stays 0 until the level loads, after
            // which it reads 5.
            PlayOnClick play = PlayButton();
            MapLevel("Reef").OnMouseUpAsButton();
            Settings.RetryLeft = 0;
            if (adFree) Settings.AdFree = 1;
            Appodeal.SetLoaded(Appodeal.INTERSTITIAL, true);

            play.OnPlayClicked();

            Assert.Equal(adFree, Appodeal.isLoaded(Appodeal.INTERSTITIAL));
            Assert.Equal(0, Settings.RetryLeft);
            Run(0.5f);
            Assert.True(Loaded("Reef"));
            Assert.Equal(5, Settings.RetryLeft);
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, false)]
        [InlineData(true, true)]
        public void LevelMap_UnlockLevelGUIUnlocksAfterRewardedVideoOrAtOnce(bool videoLoaded, bool adFree)
        {
            // Cases: a loaded rewarded video delays the unlock until the reward arrives during the
            // time step, no loaded video unlocks at once, and AdFree unlocks at once without using
            // the video.
            Progress(0, 3);
            PlayOnClick play = PlayButton();
            MapLevel cave = MapLevel("Cave", 3);
            // The dialog is the DoozyUI element that Play shows and the unlock hides.
            var go = Scenes.Panel(new GameObject("Main Menu"), "UnlockLevel", "Main Menu");
            // The panel is kept inactive while UnlockLevelGUI is added; Play then shows it and
            // fills the boss name from the level key.
            go.SetActive(false);
            var gui = go.AddComponent<UnlockLevelGUI>();
            gui.icon = Img(); gui.bossName = Txt(); gui.adStatus = Txt();
            cave.OnMouseUpAsButton();
            play.OnPlayClicked();
            Assert.Equal("Cave", gui.bossName.text);
            if (adFree) Settings.AdFree = 1;
            if (videoLoaded) Appodeal.SetLoaded(Appodeal.REWARDED_VIDEO, true);

            gui.UnlockLevelClicked();
            Assert.Equal(!videoLoaded || adFree, LocalRepository.Instance.SearchFor<LevelProgress>(p => p.levelKey == "Cave").Count() == 1);
            Assert.Equal(adFree, Appodeal.isLoaded(Appodeal.REWARDED_VIDEO));
            Run(0.5f);

            // After the unlock, the saved progress is star-unlocked and attached to the map level,
            // the map lock and dialog are cleared, the pooled effect plays with its clip, and one
            // UNLOCK_LEVEL analytics event is logged.
            LevelProgress saved = LocalRepository.Instance.SearchFor<LevelProgress>(p => p.levelKey == "Cave").Single();
            Assert.True(saved.isStarUnlocked);
            Assert.Equal("Cave", cave.levelProgress.levelKey);
            Assert.False(ButtonController.mapIsLocked);
            Assert.DoesNotContain("UnlockLevel", UIManager.shownElements);
            Assert.True(cave.level.starLock.unlockEffect.pool.pooledObjects.Single().GetComponent<ParticleSystem>().isPlaying);
            Assert.Contains(cave.level.starLock.unlockClip, Sfx);
            Assert.Equal("UNLOCK_LEVEL", Host.AnalyticsEvents.Single().name);
            Assert.Empty(Host.Exceptions);

            // Playing the unlocked level loads it without adding a second progress record.
            play.OnPlayClicked();
            Run(0.5f);
            Assert.True(Loaded("Cave"));
            Assert.Single(LocalRepository.Instance.SearchFor<LevelProgress>(p => p.levelKey == "Cave"));
        }

        [Theory]
        [InlineData(1)]
        [InlineData(3)]
        public void ShowSecondChance_GraceHeartsOrSecondChancePanel(int grace)
        {
            // Below a grace of 3, the hearts panel shows grace + 1 hearts (a grace of 1 gives 2);
            // at 3, the second-chance panel shows instead.
            Settings.SamSamsGrace = grace;
            var go = Off("second");
            var s = go.AddComponent<ShowSecondChance>();
            s.secondChancePanel = new GameObject("panel"); s.indicatorPanel = new GameObject("hearts");
            s.indicatorHearts = Enumerable.Range(0, 3).Select(i => new GameObject("heart")).ToList();
            go.SetActive(true);

            Assert.Equal(grace >= 3, s.secondChancePanel.activeSelf);
            Assert.Equal(grace < 3, s.indicatorPanel.activeSelf);
            if (grace < 3) Assert.Equal(grace + 1, s.indicatorHearts.Count(h => h.activeSelf));
        }

        // ---- 4. Ads and rewards ----

        [Fact]
        public void Ads_ManagerRegistersAndClosedOrFinishedAdRunsTheAction()
        {
            // Starting the manager initializes both ad types and registers it as both listeners,
            // so a closed interstitial and a finished rewarded video each run onAdShownAction
            // once.
            var ads = new GameObject("ads").AddComponent<AppodealManager>();
            Run(1 / 60f);
            Assert.Equal(Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO, Appodeal.InitializedAdTypes);
            Assert.Same(ads, Appodeal.InterstitialListener);
            Assert.Same(ads, Appodeal.RewardedVideoListener);
            int runs = 0;
            ads.onAdShownAction = () => runs++;
            Appodeal.SetLoaded(Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO, true);

            ads.ShowInterstatial();
            Assert.Equal(1, runs);
            Appodeal.show(Appodeal.REWARDED_VIDEO);
            Assert.Equal(2, runs);
        }

        /// <summary>
        /// Builds a reward button with a fresh ad manager; retry selects whether its reward is
        /// retries or evolve points, and one frame runs both start-ups.
        /// </summary>
        static SkillAction Action(bool retry)
        {
            new GameObject("ads").AddComponent<AppodealManager>();
            var go = Off("action");
            var a = go.AddComponent<SkillAction>();
            a.statusText = Txt();
            (a.reward = go.AddComponent<AdReward>()).isRetryReward = retry;
            go.SetActive(true);
            Run(1 / 60f);
            return a;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Ads_SkillActionRewardsAfterRewardedVideo(bool retry)
        {
            // Remote settings give the amount per ad: a retry reward adds 2 to the 5 retries (7),
            // an evolve reward adds 7 to the 5 evolve points (12), and the video is used up.
            Host.SetRemoteSetting("EVOLVE_PER_AD", 7);
            Host.SetRemoteSetting("RETRY_PER_AD", 2);
            SkillAction action = Action(retry);
            Appodeal.SetLoaded(Appodeal.REWARDED_VIDEO, true);

            action.ActionButtonClicked();
            Run(1 / 60f);

            Assert.Equal(retry ? 5 : 12, Settings.EvolvePoints);
            Assert.Equal(retry ? 7 : 5, Settings.RetryLeft);
            Assert.False(Appodeal.isLoaded(Appodeal.REWARDED_VIDEO));
        }

        [Fact]
        public void Ads_SkillActionSaysAdNotReady_AdFreeRewardsAtOnce()
        {
            // Without a loaded video the click only reports "Ad not ready"; with AdFree set it
            // pays 5 evolve points at once and leaves the loaded video unused.
            SkillAction action = Action(false);
            action.ActionButtonClicked();
            Run(1 / 60f);
            Assert.Equal("Ad not ready", action.statusText.text);
            Assert.Equal(5, Settings.EvolvePoints);

            Settings.AdFree = 1;
            Appodeal.SetLoaded(Appodeal.REWARDED_VIDEO, true);
            action.ActionButtonClicked();
            Assert.Equal(10, Settings.EvolvePoints);
            Assert.True(Appodeal.isLoaded(Appodeal.REWARDED_VIDEO));
        }

        // ---- 5. Skill orbs ----

        [Fact]
        public void SkillOrb_ShowsSpriteAndObtainSavesSkillAndNotifies()
        {
            // On start, the orb copies the ability sprite to its renderer; obtaining the skill
            // stores it in the settings and posts one SkillNotification carrying the skill name, a
            // fixed message and the same sprite.
            var go = Off("orb");
            var orb = go.AddComponent<SkillOrb>();
            orb.ability = Skill("Dash");
            orb.icon = go.AddComponent<SpriteRenderer>();
            go.SetActive(true);
            Run(1 / 60f);
            Assert.Same(orb.ability.sprite, orb.icon.sprite);
            Assert.False(Settings.HasAbility("Dash"));

            orb.ObtainSkill();

            Assert.True(Settings.HasAbility("Dash"));
            var note = UIManager.notifications.Single();
            Assert.Equal(("SkillNotification", "Dash", "Skill unlocked!"), (note.notificationName, note.title, note.message));
            Assert.Same(orb.ability.sprite, note.icon);

            // A second orb for an already owned skill destroys itself within a frame, which
            // Unity's overloaded == reports as null.
            var owned = Off("owned orb").AddComponent<SkillOrb>();
            owned.ability = orb.ability;
            owned.icon = owned.gameObject.AddComponent<SpriteRenderer>();
            owned.gameObject.SetActive(true);
            Run(1 / 60f);
            Assert.True(owned == null); // an owned skill is not offered again
        }
    }
}
