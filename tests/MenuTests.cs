using System.Linq;
using AppodealAds.Unity.Api;
using Assets.Plugins.SmartLevelsMap.Scripts;
using Com.LuisPedroFonseca.ProCamera2D;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SolveTec.Tests
{
    /// <summary>Issue 8: upgrades, settings, level map, ads and rewards, skill orbs.</summary>
    public class MenuTests : EngineTest
    {
        // The save file and database outlive a test: each test starts from an empty save.
        public MenuTests()
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            LocalRepository.Instance.DeleteAll<LevelProgress>();
            _ = PlayerStats.PassiveStatList;
            PlayerStats.RemoveAllPassiveStat();
            ButtonController.mapIsLocked = false;
        }

        public override void Dispose()
        {
            ButtonController.mapIsLocked = false;
            base.Dispose();
        }

        // ---- builders ----

        static GameObject Off(string name) { var go = new GameObject(name); go.SetActive(false); return go; }
        static TextMeshProUGUI Txt() { return new GameObject("text").AddComponent<TextMeshProUGUI>(); }
        static RectTransform Rect() { return (RectTransform)new GameObject("rect").transform; }
        static AudioClip Clip() { return AudioClip.Create("clip", 100, 1, 1000, false); }
        static GameSettings Settings { get { return Singleton<GameSettings>.Instance; } }
        static System.Collections.Generic.List<AudioClip> Sfx { get { return SoundManager.Instance.sfxSource.oneShots; } }

        static void Progress(int score, int stars = 0, string key = "Done")
        {
            LocalRepository.Instance.Insert(new LevelProgress { levelKey = key, bestScore = score, stars = stars });
        }

        static Ability Skill(string name)
        {
            var a = ScriptableObject.CreateInstance<Ability>();
            a.skillName = name;
            a.detail = name + " detail";
            a.sprite = new Sprite();
            return a;
        }

        static PassiveRowGUI Row(string type, int max, bool ability = false)
        {
            var go = Off("row");
            var r = go.AddComponent<PassiveRowGUI>();
            r.statType = type;
            r.maxCount = max;
            r.iconContainer = new GameObject("icons").transform;
            var icon = Off("icon");
            icon.AddComponent<Image>();
            r.iconPrefab = Host.MakePrefab(icon);
            icon.SetActive(true);
            r.cost = new GameObject("cost");
            r.nextPriceLabel = Txt();
            r.nextEvolvePriceLabel = Txt();
            r.infoText = Txt();
            r.nameText = Txt();
            r.addButton = new GameObject("add").AddComponent<Button>();
            r.onClickSound = Clip();
            r.onFailSound = Clip();
            if (ability) {
                r.isAbility = true;
                r.abilityLevel1 = Skill(type);
                r.abilityLevel2 = Skill(type + "2");
                r.abilityLevel3 = Skill(type + "3");
                r.icon1 = new GameObject("i1").AddComponent<Image>();
                r.icon2 = new GameObject("i2").AddComponent<Image>();
                r.icon3 = new GameObject("i3").AddComponent<Image>();
                r.border = new GameObject("border").AddComponent<Image>();
                r.backgroundImage = new GameObject("bg").AddComponent<Image>();
                r.lockedPanel = new GameObject("locked");
                r.unlockedPanel = new GameObject("unlocked");
            }
            go.SetActive(true);
            return r;
        }

        class Hud
        {
            public AdaptPointsAvailable adapts;
            public EvolvePointsAvailable evolves;
            public AdaptResetValue adaptReset;
            public EvolveResetValue evolveReset;
            public StatsGUI stats;
        }

        static Hud MakeHud()
        {
            var go = Off("hud");
            var h = new Hud {
                adapts = go.AddComponent<AdaptPointsAvailable>(), evolves = go.AddComponent<EvolvePointsAvailable>(),
                adaptReset = go.AddComponent<AdaptResetValue>(), evolveReset = go.AddComponent<EvolveResetValue>(),
                stats = go.AddComponent<StatsGUI>()
            };
            h.adapts.availableAdaptsText = Txt();
            h.adapts.iconTransform = Rect();
            h.evolves.availableEvolvesText = Txt();
            h.evolves.iconTransform = Rect();
            h.evolves.evolveButton = Rect();
            h.evolves.notifySFX = Clip();
            h.adaptReset.usedAdaptText = Txt();
            h.evolveReset.usedEvolvesText = Txt();
            h.stats.evolves = Txt();
            h.stats.score = Txt();
            h.stats.stars = Txt();
            go.SetActive(true);
            return h;
        }

        // ---- 1. Upgrades ----

        [Fact]
        public void Upgrade_BuysLevelsAtGrowingCostUpToMaxAndHudShowsSums()
        {
            Progress(1000);
            Hud hud = MakeHud();
            PassiveRowGUI row = Row("Life", 2);
            Assert.Equal("200", row.nextPriceLabel.text);

            row.AddButtonClick();
            Assert.Equal("300", row.nextPriceLabel.text);
            row.AddButtonClick();
            Run(0.1f);

            Assert.Equal(new[] { 200, 300 }, PlayerStats.GetPassiveStats("Life").Select(p => p.price));
            Assert.Equal(new[] { 1, 1 }, PlayerStats.GetPassiveStats("Life").Select(p => p.evolvePrice));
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
            Progress(100);
            Hud hud = MakeHud();
            PassiveRowGUI row = Row("Life", 5);

            row.AddButtonClick();
            Run(0.2f);

            Assert.Empty(PlayerStats.PassiveStatList);
            Assert.Contains(row.onFailSound, Sfx);
            Assert.NotEqual(Vector3.zero, hud.adapts.availableAdaptsText.transform.localPosition);
            Assert.Equal(Vector3.zero, hud.evolves.availableEvolvesText.transform.localPosition);
        }

        [Fact]
        public void Upgrade_TooFewEvolves_NothingBoughtEvolveCounterSoundsAndPunches()
        {
            Progress(1000);
            Settings.EvolvePoints = 0;
            Hud hud = MakeHud();
            PassiveRowGUI row = Row("Life", 5);

            row.AddButtonClick();
            Run(0.2f);

            Assert.Empty(PlayerStats.PassiveStatList);
            Assert.Contains(hud.evolves.notifySFX, Sfx);
            Assert.DoesNotContain(row.onFailSound, Sfx);
            Assert.NotEqual(Vector3.zero, hud.evolves.availableEvolvesText.transform.localPosition);
            Assert.Equal(Vector3.zero, hud.adapts.availableAdaptsText.transform.localPosition);
        }

        [Fact]
        public void Upgrade_AdFreeBuysWithoutEvolves()
        {
            Progress(1000);
            Settings.EvolvePoints = 0;
            Settings.AdFree = 1;
            PassiveRowGUI row = Row("Life", 5);

            row.AddButtonClick();

            Assert.Single(PlayerStats.GetPassiveStats("Life"));
        }

        [Fact]
        public void Upgrade_RemoveTakesBackTheLastLevel()
        {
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
            Progress(1000);
            PassiveRowGUI row = Row("Dash", 3, true);
            Assert.True(row.lockedPanel.activeSelf);
            Assert.False(row.unlockedPanel.activeSelf);
            Assert.False(row.addButton.interactable);

            var orb = new GameObject("orb").AddComponent<SkillOrb>();
            orb.ability = row.abilityLevel1;
            orb.ObtainSkill();
            row.gameObject.SetActive(false);
            row.gameObject.SetActive(true);

            Assert.False(row.lockedPanel.activeSelf);
            Assert.True(row.unlockedPanel.activeSelf);
            Assert.True(row.addButton.interactable);
            Assert.Equal("Dash detail", row.infoText.text);
            row.AddButtonClick();
            Assert.Equal("Dash2", row.nameText.text);
            Assert.Equal(Color.white, row.icon1.color);
            Assert.Equal(Color.yellow, row.icon2.color);
        }

        [Theory]
        [InlineData(200, 0, true)]
        [InlineData(150, 0, false)]
        [InlineData(600, 200, true)]
        [InlineData(500, 200, false)]
        public void ShopIndicator_ShowsWhenAdaptsAffordMore(int score, int owned, bool shown)
        {
            Progress(score);
            if (owned > 0) {
                PlayerStats.AddPassiveStat(new PassiveStat { type = "Life", price = owned, evolvePrice = 1 });
            }
            var go = Off("shop");
            var shop = go.AddComponent<ShopIndicator>();
            shop.shopTransform = Rect();
            shop.shopObject = new GameObject("shopObject");
            shop.sfx = Clip();
            go.SetActive(true);

            Assert.Equal(shown, shop.shopObject.activeSelf);
            Assert.Equal(shown, Sfx.Contains(shop.sfx));
        }

        [Fact]
        public void Upgrade_BoughtStatsApplyToTheFishAtLevelStart()
        {
            foreach (string type in new[] { "Life", "Attack", "Speed", "Size", "Ability" }) {
                PlayerStats.AddPassiveStat(new PassiveStat { type = type, price = 1, evolvePrice = 1 });
            }
            var cam = Off("cam");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            cam.AddComponent<ProCamera2D>();
            cam.AddComponent<ProCamera2DNumericBoundaries>();
            cam.SetActive(true);
            foreach (string wall in new[] { "LeftWall", "RightWall" }) {
                new GameObject(wall).tag = wall;
            }
            var lm = Off("level");
            var manager = lm.AddComponent<LevelManager>();
            var go = Off("fish");
            var life = go.AddComponent<PlayerLife>();
            life.MaxLife = 3;
            var fish = go.AddComponent<Player>();
            fish.movementSpeed = new Stat { baseValue = 100 };
            fish.biteAttack = new GameObject("bite").AddComponent<BiteAttack>();
            fish.spinAttack = new GameObject("spin").AddComponent<BiteAttack>();
            lm.SetActive(true);
            go.SetActive(true);

            Run(1 / 60f);

            Assert.Equal(4, life.MaxLife);
            Assert.Equal(4, life.Life);
            Assert.Equal(1.4f, fish.biteAttack.damage, 3);
            Assert.Equal(1.4f, fish.spinAttack.damage, 3);
            Assert.Equal(122, fish.movementSpeed.GetBaseValue());
            Assert.Equal(1.25f, go.transform.localScale.x, 3);
            Assert.Equal(5, manager.GetTime());
            Assert.Equal(0.07f, fish.cooldownReduction, 3);
        }

        // ---- 2. Settings ----

        static SettingGUI Setting(string key, out Toggle toggle)
        {
            var go = Off(key);
            var gui = go.AddComponent<SettingGUI>();
            gui.prefKey = key;
            gui.toggle = toggle = go.AddComponent<Toggle>();
            if (key == "SETTING_MUSIC") toggle.onValueChanged.AddListener(gui.ToggleMusic);
            else if (key == "SETTING_SFX") toggle.onValueChanged.AddListener(gui.ToggleSFX);
            else toggle.onValueChanged.AddListener(gui.ToggleLevels);
            go.SetActive(true);
            return gui;
        }

        [Fact]
        public void Settings_MusicToggleMutesAndSurvivesARestart()
        {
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
            Assert.Equal(0, PlayerPrefs.GetInt("SETTING_MUSIC", 1));
        }

        [Fact]
        public void Settings_EffectsAndLevelTogglesSetTheirOwnSetting()
        {
            Setting("SETTING_SFX", out Toggle sfx);
            Setting("UNLOCK_LEVELS", out Toggle levels);
            Run(1 / 60f);

            sfx.isOn = false;
            Assert.True(SoundManager.Instance.sfxSource.mute);
            Assert.False(SoundManager.Instance.musicSource.mute);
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
            var level = ScriptableObject.CreateInstance<Level>();
            level.levelKey = key;
            level.spriteIcon = new Sprite();
            if (starsRequired >= 0) {
                level.starLock = ScriptableObject.CreateInstance<StarLock>();
                level.starLock.starsRequired = starsRequired;
                level.starLock.unlockClip = Clip();
                var fx = Off("fx");
                fx.AddComponent<ParticleSystem>();
                level.starLock.unlockEffect = fx.AddComponent<EffectParticle>();
                Host.MakePrefab(fx);
            }
            Host.RegisterScene(key, () => { });
            var go = Off(key);
            var m = go.AddComponent<MapLevel>();
            m.level = level;
            go.SetActive(true);
            return m;
        }

        static PlayOnClick PlayButton()
        {
            var cam = Off("cam");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            cam.AddComponent<ProCamera2DTransitionsFX>();
            cam.SetActive(true);
            new GameObject("ads").AddComponent<AppodealManager>();
            var go = Off("play");
            var p = go.AddComponent<PlayOnClick>();
            p.starLabel = Txt();
            p.starIcon = Rect();
            go.SetActive(true);
            Run(1 / 60f);
            return p;
        }

        static bool Loaded(string key) { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == key; }

        [Fact]
        public void LevelMap_PlaySpendsARetryAndLoadsTheLevel()
        {
            PlayOnClick play = PlayButton();
            MapLevel("Reef").OnMouseUpAsButton();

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
            Assert.False(Loaded("Cave"));
            Assert.Equal(5, Settings.RetryLeft);
        }

        [Fact]
        public void LevelMap_NoRetryLeft_ShowsInterstitialThenLoads()
        {
            PlayOnClick play = PlayButton();
            MapLevel("Reef").OnMouseUpAsButton();
            Settings.RetryLeft = 0;
            Appodeal.SetLoaded(Appodeal.INTERSTITIAL, true);

            play.OnPlayClicked();

            Assert.False(Appodeal.isLoaded(Appodeal.INTERSTITIAL));
            Assert.Equal(0, Settings.RetryLeft);
            Run(0.5f);
            Assert.True(Loaded("Reef"));
            Assert.Equal(5, Settings.RetryLeft);
        }

        [Fact]
        public void LevelMap_AdFreeSkipsRetryAndAd()
        {
            PlayOnClick play = PlayButton();
            MapLevel("Reef").OnMouseUpAsButton();
            Settings.RetryLeft = 0;
            Settings.AdFree = 1;
            Appodeal.SetLoaded(Appodeal.INTERSTITIAL, true);

            play.OnPlayClicked();

            Assert.True(Appodeal.isLoaded(Appodeal.INTERSTITIAL));
            Assert.Equal(0, Settings.RetryLeft);
            Run(0.5f);
            Assert.True(Loaded("Reef"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LevelMap_UnlockLevelGUIUnlocksAfterRewardedVideoOrAtOnce(bool videoLoaded)
        {
            Progress(0, 3);
            PlayOnClick play = PlayButton();
            MapLevel cave = MapLevel("Cave", 3);
            cave.OnMouseUpAsButton();
            play.OnPlayClicked();
            var go = Off("unlock");
            var gui = go.AddComponent<UnlockLevelGUI>();
            gui.icon = new GameObject("icon").AddComponent<Image>();
            gui.bossName = Txt();
            gui.adStatus = Txt();
            go.SetActive(true);
            Assert.Equal("Cave", gui.bossName.text);
            if (videoLoaded) Appodeal.SetLoaded(Appodeal.REWARDED_VIDEO, true);

            gui.UnlockLevelClicked();
            Assert.Equal(!videoLoaded, LocalRepository.Instance.SearchFor<LevelProgress>(p => p.levelKey == "Cave").Count() == 1);
            Run(0.5f);

            LevelProgress saved = LocalRepository.Instance.SearchFor<LevelProgress>(p => p.levelKey == "Cave").Single();
            Assert.True(saved.isStarUnlocked);
            Assert.False(Appodeal.isLoaded(Appodeal.REWARDED_VIDEO));
            Assert.Equal("Cave", cave.levelProgress.levelKey);
            Assert.False(ButtonController.mapIsLocked);
            Assert.DoesNotContain("UnlockLevel", UIManager.shownElements);
            Assert.Contains("Menu", UIManager.shownElements);
            Assert.Contains(cave.level.starLock.unlockClip, Sfx);
            Assert.Equal("UNLOCK_LEVEL", Host.AnalyticsEvents.Single().name);
            Assert.Empty(Host.Exceptions);

            play.OnPlayClicked();
            Run(0.5f);
            Assert.True(Loaded("Cave"));
        }

        [Theory]
        [InlineData(1)]
        [InlineData(3)]
        public void ShowSecondChance_GraceHeartsOrSecondChancePanel(int grace)
        {
            Settings.SamSamsGrace = grace;
            var go = Off("second");
            var s = go.AddComponent<ShowSecondChance>();
            s.secondChancePanel = new GameObject("panel");
            s.indicatorPanel = new GameObject("hearts");
            s.indicatorHearts = Enumerable.Range(0, 3).Select(i => new GameObject("heart")).ToList();
            go.SetActive(true);

            Assert.Equal(grace >= 3, s.secondChancePanel.activeSelf);
            Assert.Equal(grace < 3, s.indicatorPanel.activeSelf);
            if (grace < 3) Assert.Equal(grace + 1, s.indicatorHearts.Count(h => h.activeSelf));
        }
    }
}
