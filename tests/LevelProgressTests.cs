/*
 * Plays a reef level from setup through results to achievements. Each test sets fields such as
 * levelTime or extraAchievements, then calls Load with an optional action. Build uses those fields
 * and runs the action just before Activate, so extra triggers, quests and HUD parts become part of
 * the scene. Trigger and SwimTo model contact: trigger colliders sit on the X axis, and the player
 * reaches them by being moved while frames run. Hit calls TakeDamage directly and then waits out
 * the damage interval. The finish tests use FinishRun and RunResults, then read LocalRepository
 * and AchievementManager. Level and the achievements are shared by every Load within one test,
 * which lets a test load the scene twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static SolveTec.Scenes;

namespace SolveTec.Tests
{
    /// <summary>From the time-out to the achievements.</summary>
    public class LevelProgressTests : EngineTest
    {
        /// <summary>
        /// Scene name and level key. The saved progress and the DEATH_ event name are expected to
        /// carry it.
        /// </summary>
        const string Key = "Test Reef";
        /// <summary>
        /// One Level per test instance, reused by every Load in that test, so its achievement keeps
        /// its state across reloads.
        /// </summary>
        readonly Level level = ScriptableObject.CreateInstance<Level>();
        /// <summary>
        /// Three achievements registered by every build. The finish test expects richestFin to
        /// track the run's total, allthestarfish to count 1, and justInTime to get no progress.
        /// </summary>
        readonly Achievement richestFin = NewAchievement("richestFin", AchievementType.Adapts, 99999), justInTime = NewAchievement("justInTime", AchievementType.Time, 99999),
            allthestarfish = NewAchievement("allthestarfish", AchievementType.Adapts, 99);
        /// <summary>
        /// Achievements added after the level's own. Only the achievement-manager test fills this
        /// before Load.
        /// </summary>
        List<Achievement> extraAchievements = new List<Achievement>();
        /// <summary>
        /// Build writes this into the LevelManager's levelTime. Tests lower it before Load so time
        /// runs out quickly.
        /// </summary>
        float levelTime = 60;
        /// <summary>
        /// Set by Load and run by Build before Activate.
        /// </summary>
        Action extra;
        Player player;
        LevelManager lm;
        HighscoreGUI hs;
        QuestGUI questGui;
        QuestComplete banner;
        RecordPanel record;

        /// <summary>
        /// xUnit builds a new instance for each test, so the level and its Time achievement with
        /// goal 30 start fresh every time.
        /// </summary>
        public LevelProgressTests()
        {
            level.levelKey = Key;
            level.achievement = NewAchievement("reefSprint", AchievementType.Time, 30);
        }

        // ---- 7. Run out of time ----

        [Fact]
        public void TimeRunningOut_EndsTheGameOnceWithDeathEvent()
        {
            // 2 s of level time, 3 s of play, then an explicit CheckTime and one more second. The
            // test expects a single DEATH_ event despite the extra check.
            levelTime = 2;
            Load();
            Run(3);
            lm.CheckTime();
            Run(1);

            Assert.Equal(GameState.GameOver, GameManager.State);
            Assert.Contains("Gameover Panel", UIManager.shownElements);
            var death = Assert.Single(Host.AnalyticsEvents, e => e.name.StartsWith("DEATH_"));
            // The death event is named after the level key and has 'time' as its attack.
            Assert.Equal(("DEATH_" + Key, (object)"time"), (death.name, death.data["attack"]));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Timeup_AddsToTheLevelTime()
        {
            levelTime = 2;
            Timeup up = null;
            // The lambda keeps a reference to the Timeup and sets its value while Build runs.
            Load(() => (up = Trigger<Timeup>(10)).value = 10);
            SwimTo(10);
            // 2 s of time plus the 10 from the pickup is 12, so after 3 s the level must still be
            // active and the pickup hidden.
            Run(3);

            Assert.Equal(12f, lm.GetTime());
            Assert.False(up.gameObject.activeSelf);
            Assert.Equal(GameState.Active, GameManager.State);
            Assert.Empty(Host.Exceptions);
        }

        // ---- 8. Pick up ----

        [Fact]
        public void Collectable_PickedUp_CountsForQuestCollectOfItsType()
        {
            Collectable fragment = null, item = null;
            QuestCollect quest = null;
            Load(() =>
            {
                (fragment = Trigger<Collectable>(10)).type = CollectableType.Fragment;
                (item = Trigger<Collectable>(20)).type = CollectableType.Item;
                quest = Root("Quest").AddComponent<QuestCollect>();
                quest.questNumber = 1;
                quest.questCollectType = CollectableType.Fragment;
                quest.untilComplete = 1;
            });
            // The Item at 20 is taken first, but the quest counts only Fragments, so its progress
            // stays 0 until the fragment at 10 completes it.
            SwimTo(20);
            Assert.False(item.gameObject.activeSelf);
            Assert.Equal(0f, quest.Progress);

            SwimTo(10);
            Assert.False(fragment.gameObject.activeSelf);
            Assert.True(quest.IsCompleted);
            Assert.Equal(new[] { fragment }, quest.collectedFragments);
            // A particle effect is expected to be playing exactly where the fragment was, at x 10.
            Assert.Contains(Live<EffectParticle>(), p => p.GetComponent<ParticleSystem>().isPlaying && p.transform.position.x == 10);
            Assert.Empty(Host.Exceptions);
        }

        [Theory]
        [InlineData(1, 1, 2)]
        [InlineData(2, 5, 3)]
        public void Lifeup_AddsLifeCappedAtMaxLife(float life, int value, float expected)
        {
            Load(() => Trigger<Lifeup>(10).value = value);
            // These are set after loading, so the pickup sees them. Life 1 plus 1 gives 2, and
            // life 2 plus 5 stops at MaxLife 3.
            player.playerLife.MaxLife = 3;
            player.playerLife.Life = life;
            SwimTo(10);

            Assert.Equal(expected, player.playerLife.Life);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)] // a trail pool with no free object shows no trail
        public void Speedup_ModifierTakesItselfOffAfterItsDuration(bool trailFree)
        {
            Load(() =>
            {
                // A boost of 20 lasting 1 s. With canGrow false, the trail pool has no object to
                // hand out.
                Speedup s = Trigger<Speedup>(10);
                s.value = 20;
                s.duration = 1;
                s.trailEffect.GetPool().canGrow = trailFree;
            });
            SwimTo(10);
            // Base speed 60 plus 20 gives 80 while the Modifier is on the player.
            Assert.Equal(80f, player.movementSpeed.GetValue());
            Assert.NotNull(player.GetComponent<Modifier>());
            // A trail parented to the player is expected only when the pool could supply one.
            Assert.Equal(trailFree, Live<EffectTrail>().Any(t => t.transform.parent == player.transform));

            // 1.2 s outlasts the 1 s duration. Speed is back to 60, the Modifier is removed and no
            // trail is left active.
            Run(1.2f);
            Assert.Equal(60f, player.movementSpeed.GetValue());
            Assert.Null(player.GetComponent<Modifier>());
            Assert.Empty(Live<EffectTrail>());
            Assert.Empty(Host.Exceptions);
        }

        // ---- 9. Quests ----

        [Fact]
        public void QuestCompleted_ShowsInGuiAndBannerAndThePlayerCheers()
        {
            QuestArea area = null;
            Load(() =>
            {
                // Quest 1 matches questGui.questNumber, so the GUI reports it. The banner's 1 s
                // duration from Build makes it hide by 1.1 s.
                area = Trigger<QuestArea>(10);
                area.questNumber = 1;
                area.questName = "Find the cave";
            });
            SwimTo(10);

            Assert.True(area.IsCompleted);
            Assert.Equal("Completed!", questGui.todoUI.text);
            Assert.Equal(Color.yellow, questGui.starUI.color);
            // The banner is expected to be showing the quest's name, with the player emoting.
            Assert.True(banner.container.activeSelf);
            Assert.Equal("Find the cave", banner.questName.text);
            Assert.True(Emoting(player.emote));
            Run(1.1f);
            Assert.False(banner.container.activeSelf);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AreaQuests_MultiAreaNeedsEveryArea_ObjectToAreaOnlyItsKey()
        {
            QuestArea a = null, b = null;
            QuestMultiArea multi = null;
            QuestObjectToArea drop = null;
            GameObject key = null;
            Load(() =>
            {
                multi = Root("Multi").AddComponent<QuestMultiArea>();
                a = Trigger<QuestArea>(10);
                b = Trigger<QuestArea>(20);
                multi.areaQuests = new List<QuestArea> { a, b };
                // Each area points back to the multi-area quest and calls its CompleteQuest once
                // completed.
                foreach (QuestArea q in multi.areaQuests)
                {
                    q.multiAreaQuest = multi;
                    q.OnQuestCompletedEvent.AddListener(multi.CompleteQuest);
                }
                drop = Trigger<QuestObjectToArea>(30);
                key = Root("Pearl", 50);
                // Kinematic, so gravity does not pull the pearl away from where SwimTo puts it.
                key.AddComponent<Rigidbody2D>().isKinematic = true;
                key.AddComponent<CircleCollider2D>();
                drop.key = key;
            });
            // Visiting area a alone marks it visited but leaves both it and the multi quest
            // incomplete. After b is visited, b and the multi quest are both complete.
            SwimTo(10);
            Assert.True(a.isVisited);
            Assert.False(a.IsCompleted || multi.IsCompleted);
            SwimTo(20);
            Assert.True(b.IsCompleted && multi.IsCompleted);

            // The player at the drop area does not complete it. Only the assigned key object moved
            // there does.
            SwimTo(30);
            Assert.False(drop.IsCompleted);
            SwimTo(30, key.transform);
            Assert.True(drop.IsCompleted);
        }

        [Fact]
        public void DestructionQuests_DamageByNamedAttacker_EatByPlayer_EliminateByAnyone()
        {
            QuestDamage damage = null;
            QuestEat eat = null;
            QuestEliminate eliminate = null;
            CreatureLife crab = null, shrimp = null;
            Attack enemy = null;
            Load(() =>
            {
                GameObject quests = Root("Quests");
                damage = quests.AddComponent<QuestDamage>();
                // Only damage from an attack matching 'Mouth' counts. The test expects the
                // player's bite to count and the eel's bite not to.
                damage.damagedBy = "Mouth";
                damage.untilComplete = 1;
                eat = quests.AddComponent<QuestEat>();
                eat.untilComplete = 1;
                eliminate = quests.AddComponent<QuestEliminate>();
                eliminate.untilComplete = 2;
                eliminate.questNumber = 1;
                enemy = Root("Eel", 40).AddComponent<Attack>();
                enemy.attackType = DamageType.Bite;
                // Crab at x 10 with 3 life, shrimp at x 20 with 1 life. Both take bites and are
                // worth 5 each.
                crab = Prey(10, 3);
                shrimp = Prey(20, 1);
                foreach (CreatureLife c in new[] { crab, shrimp })
                {
                    c.OnDamaged.AddListener(damage.OnTargetDamaged);
                    c.OnDestroyed.AddListener(eat.OnTargetDestroyed);
                    c.OnDestroyed.AddListener(eliminate.OnTargetDestroyed);
                }
            });
            // The crab goes from 3 to 2 by the eel, which gives no damage progress. It goes from 2
            // to 1 by the player, which completes the damage quest. It goes from 1 to 0 by the
            // eel, so eliminate counts 1 of 2 while eat stays at 0.
            Hit(crab, enemy);
            Assert.Equal(0f, damage.Progress);
            Hit(crab, player.biteAttack);
            Assert.True(damage.IsCompleted);
            Hit(crab, enemy);
            Assert.Equal(0f, eat.Progress);
            Assert.Equal(1f, eliminate.Progress);
            Assert.Equal("1 / 2", questGui.todoUI.text);
            Assert.False(eliminate.IsCompleted);

            // The player kills the shrimp. Eat completes, eliminate reaches 2 of 2, and only this
            // kill's 5 points are scored.
            Hit(shrimp, player.biteAttack);
            Assert.True(eat.IsCompleted && eliminate.IsCompleted);
            Assert.Equal(5, player.GetScore());
            Assert.Empty(Host.Exceptions);
        }

        /// <summary>
        /// Life is used as both maximum and current. The prey takes bites and is worth 5.
        /// </summary>
        CreatureLife Prey(float x, float life)
        {
            GameObject go = Root("Prey", x);
            go.AddComponent<Rigidbody2D>();
            CreatureLife c = Fill(go.AddComponent<CreatureLife>());
            c.MaxLife = c.Life = life;
            c.armorType = DamageType.Bite;
            c.scorePoints = 5;
            return c;
        }

        /// <summary>What an attack collider does on contact; then the damage interval passes.</summary>
        static void Hit(Destructible target, Attack attack)
        {
            Assert.True(target.TakeDamage(attack));
            // 0.3 s exceeds the damage interval, so the next Hit on the same target is accepted.
            Run(0.3f);
        }

        [Fact]
        public void ScoreAndTimeQuests_SizeCountsScoreChanges_TimeNeedsTheGoalInTime()
        {
            QuestSize size = null;
            QuestTime fast = null, slow = null;
            Load(() =>
            {
                GameObject quests = Root("Quests");
                size = quests.AddComponent<QuestSize>();
                // Counts score changes, so two AddScore calls complete it whatever their amounts.
                size.untilComplete = 2;
                fast = quests.AddComponent<QuestTime>();
                fast.untilComplete = 1;
                slow = quests.AddComponent<QuestTime>();
                slow.untilComplete = 5;
                // slow allows 5 and fast allows 1. slow is expected to show progress 3 after 3 s.
                // Reaching the goal at about 3.1 s then completes slow only.
                Trigger<GoalArea>(40);
            });
            player.AddScore(1);
            Assert.False(size.IsCompleted);
            player.AddScore(1);
            Assert.True(size.IsCompleted);

            Run(3);
            Assert.Equal(3f, slow.Progress);
            SwimTo(40);
            Assert.True(slow.IsCompleted);
            Assert.False(fast.IsCompleted);
        }

        // ---- 10. Finish a level ----

        /// <summary>Quest 1 done, 20 eaten, then the goal; returns the expected total.</summary>
        int FinishRun(float before = 0, Action more = null)
        {
            Load(() =>
            {
                QuestArea area = Trigger<QuestArea>(10);
                area.questNumber = 1;
                Trigger<GoalArea>(40);
                more?.Invoke();
            });
            SwimTo(10);
            player.AddScore(20);
            // before delays reaching the goal, making the run slower.
            Run(before);
            SwimTo(40);
            // Expected total: the 20 scored, plus the whole seconds left, plus a fixed 30. The int
            // cast drops the fraction, so 54.8 s left counts as 54.
            return 20 + (int)lm.GetTimeLeft() + 30;
        }

        void RunResults()
        {
            // Steps 1/60 s frames, up to 1800 of them (30 s), until the panel's timeHasPlayed flag
            // is set, then requires that it was set.
            for (int i = 0; i < 1800 && !Get<bool>(hs, "timeHasPlayed"); i++) Host.Frame(1 / 60f);
            Assert.True(Get<bool>(hs, "timeHasPlayed"));
        }

        [Fact]
        public void ReachingTheGoal_SavesTheRecordPlaysTheResultsAndShowsItNextVisit()
        {
            // First visit, so there is no earlier record. The record objects and the panel stay
            // hidden, and one row is saved with the total, the completion time, 1 star, size 0 and
            // completed set.
            int total = FinishRun();
            Assert.Equal(GameState.LevelCompleted, GameManager.State);
            Assert.Contains("Highscore Panel", UIManager.shownElements);
            Assert.False(hs.recordScoreObject.activeSelf || hs.recordTimeObject.activeSelf || record.gameObject.activeSelf);
            LevelProgress saved = LocalRepository.Instance.GetAll<LevelProgress>().Single();
            Assert.Equal((Key, total, hs.timeCompleted, 1, 0f, true), (saved.levelKey, saved.bestScore, saved.bestTime, saved.stars, saved.size, saved.isCompleted));
            // reefSprint is a Time achievement with goal 30 and is expected complete. richestFin
            // takes the total as its progress, allthestarfish counts 1, and justInTime has no
            // progress.
            Assert.True(level.achievement.IsCompleted());
            Assert.Equal(total, AchievementManager.achievementMap["richestFin"].progress.progress);
            Assert.Equal(1, AchievementManager.achievementMap["allthestarfish"].progress.progress);
            Assert.Null(AchievementManager.achievementMap["justInTime"].progress);

            RunResults();
            Assert.Equal(total.ToString(), hs.currentScoreText.text);
            Assert.Equal("+" + total, hs.sumScoreText.text);
            Assert.Equal("+" + saved.bestTime.FloatToFormattedTimeMS(), hs.sumTimeText.text);
            // Colors are compared through ToString, which rounds the components. The second star
            // is expected faint, at alpha 0.2.
            Assert.Equal(Color.yellow.ToString(), hs.star1.color.ToString());
            Assert.Equal(0.2f, hs.star2.color.a, 3);
            Assert.True(hs.badge.completedMark.activeSelf);
            Assert.Empty(Host.Exceptions);

            // Loading the same key again shows the record panel with the saved score and time, and
            // richestFin's progress is unchanged.
            SceneManager.LoadScene(Key);
            Run(0.1f);
            Assert.True(record.gameObject.activeSelf);
            Assert.Equal(total.ToString(), record.recordScore.text);
            Assert.Equal(saved.bestTime.FloatToFormattedTimeMS(), record.recordTime.text);
            Assert.Equal(total, AchievementManager.achievementMap["richestFin"].progress.progress);
        }

        [Fact]
        public void AWorseRun_KeepsTheBestAndShowsNoGain()
        {
            // Earlier best: 500 points in 0.1 s, with 3 stars and size 2. The 0.2 s delay makes
            // this run worse.
            LocalRepository.Instance.Insert(new LevelProgress { levelKey = Key, bestScore = 500, bestTime = 0.1f, stars = 3, size = 2, isCompleted = true });
            int total = FinishRun(0.2f);
            Assert.True(hs.recordScoreObject.activeSelf && hs.recordTimeObject.activeSelf);
            // The earlier best is shown as the record: 500 and 00:00.10.
            Assert.Equal(("500", "00:00.10"), (hs.recordScoreText.text, hs.recordTimeText.text));

            RunResults();
            Assert.Equal(total.ToString(), hs.currentScoreText.text);
            // No gain on either value. The sums show +0 and zero time, and the saved row keeps
            // every earlier value.
            Assert.Equal(("+0", "00:00.00"), (hs.sumScoreText.text, hs.sumTimeText.text));
            LevelProgress saved = LocalRepository.Instance.GetAll<LevelProgress>().Single();
            Assert.Equal((500, 0.1f, 3, 2f, true), (saved.bestScore, saved.bestTime, saved.stars, saved.size, saved.isCompleted));
        }

        [Fact]
        public void PlayedAgain_TheBetterRunIsSaved_TheTrailFollowsTheNewFish_OldBannerAndWallStayStill()
        {
            List<QuestWall> walls = new List<QuestWall>();
            // Each build gets a Speedup at 10 lasting 10 s and a QuestWall at 30. walls collects
            // one wall per build.
            Action more = () =>
            {
                Trigger<Speedup>(10).duration = 10;
                QuestWall wall = Fill(Root("Wall", 30).AddComponent<QuestWall>());
                wall.gameManagerEvents = true;
                wall.spriteRenderers = new List<SpriteRenderer>();
                walls.Add(wall);
            };
            FinishRun(5, more);
            // Keeps the first run's banner. After the second FinishRun the field points to the new
            // scene's banner, and the old banner's text must stay 'old'.
            QuestComplete oldBanner = banner;
            oldBanner.questName.text = "old";
            int total = FinishRun(0, more);
            Assert.Equal("old", oldBanner.questName.text);
            // A speed trail is expected under the second build's player.
            Assert.Contains(Live<EffectTrail>(), t => t.transform.parent == player.transform);

            // RestartLevel builds a third time, adding a third wall. richestFin's saved progress
            // must equal the second run's total.
            Singleton<GameManager>.Instance.RestartLevel();
            Run(0.1f);
            Assert.Equal(total, LocalRepository.Instance.SearchFor<AchievementProgress>(a => a.key == "richestFin").Single().progress);
            // Once the state is set to Paused, the test expects the two earlier walls locked and
            // the newest unlocked.
            GameManager.State = GameState.Paused;
            Assert.Equal(new[] { true, true, false }, walls.Select(w => w.isLocked));
            Assert.Empty(Host.Exceptions);
        }

        [Theory]
        [InlineData(AchievementType.Time, 30, true)]
        [InlineData(AchievementType.Adapts, 50, true)]
        [InlineData(AchievementType.Adapts, 1000, false)]
        [InlineData(AchievementType.Size, 0, true)]
        [InlineData(AchievementType.Find, 1, true)]
        public void LevelAchievement_IsEarnedByItsTypesRule(AchievementType type, int until, bool earned)
        {
            // The level's own achievement is retyped for each row. With IsGrabbing set on the
            // animator and InitHighscore called directly, every row except Adapts 1000 is expected
            // to earn it.
            level.achievement.type = type;
            level.achievement.untilComplete = until;
            Load();
            player.animator.SetBool("IsGrabbing", true);
            hs.InitHighscore(player);
            Assert.Equal(earned, level.achievement.IsCompleted());
        }

        // ---- 11. Effects ----

        [Fact]
        public void Effects_PooledLabelsAndEmotesThatFollowTheirObject()
        {
            RandomEmote npc = null;
            Load(() => npc = Fill(Root("Npc", 30).AddComponent<RandomEmote>()));
            // 5 points show one label reading '5'. After 2.5 s it is inactive, and the next score
            // reuses that same object.
            player.AddScore(5);
            EffectLabel label = Live<EffectLabel>().Single();
            Assert.Equal("5", label.label.text);
            Run(2.5f);
            Assert.Empty(Live<EffectLabel>());
            player.AddScore(5);
            Assert.Same(label, Live<EffectLabel>().Single());

            // Both emotes must follow their objects. Each emoji must sit at its linked object's
            // position after the player moves, and none may remain after 2.1 s.
            player.happyEmote();
            npc.randomLoveEmote(100);
            SwimTo(5);
            Assert.True(Emoting(player.emote) && Emoting(npc.emote));
            Assert.All(Live<EffectEmoji>(), e => Assert.Equal(e.linkedObject.transform.position, e.transform.position));
            Run(2.1f);
            Assert.Empty(Live<EffectEmoji>());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Hud_CanvasTrackPinsAnOffscreenMarker_ProgressIndicator_Fps()
        {
            CanvasTrack track = null;
            ProgressIndicator progress = null;
            Load(() =>
            {
                GameObject hud = Root("Hud");
                track = Fill(hud.AddComponent<CanvasTrack>());
                // The icon starts hidden. The buoy at x 30 is off screen, so the tracker must show
                // the icon pinned at the right edge, with anchor (1, 0.5).
                track.displayIcon.SetActive(false);
                track.linkedObject = Root("Buoy", 30);
                progress = Fill(hud.AddComponent<ProgressIndicator>());
                progress.player = player;
                hud.AddComponent<FPSDisplay>();
            });
            Run(2);
            Assert.True(track.displayIcon.activeSelf);
            Assert.Equal(new Vector2(1, 0.5f), track.rect.anchorMin);
            // Near the start the indicator reads '< 50%'. The FPS label for 1/60 s frames shows
            // 1000/60 ≈ 16.7 ms.
            Assert.Equal("< 50%", progress.indicatorText.text);
            Assert.Contains(GUI.labels, l => l.text == "16.7 ms (60 fps)");

            // Moving the buoy to x 2 brings it on screen, so the icon hides. With the player at x
            // 50, the indicator reads '< 100%'.
            SwimTo(2, track.linkedObject.transform);
            Assert.False(track.displayIcon.activeSelf);
            SwimTo(50);
            Assert.Equal("< 100%", progress.indicatorText.text);
        }

        // ---- 12. Achievements ----

        [Fact]
        public void AchievementManager_MapsSavedProgress_ListsInOrder_CountsClaimed_SavesOnStateChange()
        {
            Achievement first = NewAchievement("first", AchievementType.Find, 1), second = NewAchievement("second", AchievementType.Find, 1), other = NewAchievement("other", AchievementType.Size, 10);
            first.category = second.category = "Hunter";
            other.category = "Explorer";
            // Orders 2 and 1 make second list before first within Hunter. The total score of 7
            // matches first's reward, and first's saved row is claimed.
            first.order = 2;
            second.order = 1;
            first.scoreReward = 7;
            extraAchievements = new List<Achievement> { first, second, other };
            LocalRepository repo = LocalRepository.Instance;
            repo.Insert(new AchievementProgress { key = "first", progress = 3, isCompleted = true, isClaimed = true });
            repo.Insert(new AchievementProgress { key = "second", isCompleted = true });
            // Progress saved for a key that no achievement has. The map must not gain it.
            repo.Insert(new AchievementProgress { key = "gone", isCompleted = true, isClaimed = true });
            Load();
            var map = AchievementManager.achievementMap;
            Assert.Equal(7f, Singleton<AchievementManager>.Instance.currentTotalScore);
            Assert.Equal(new[] { second, first }, Singleton<AchievementManager>.Instance.GetAchievementPairsByCategory("Hunter").Select(p => p.achievement));
            Assert.Equal(3, map["first"].progress.progress);
            Assert.True(first.IsCompleted() && second.IsCompleted());
            // other has no saved row, so it has no progress and is incomplete.
            Assert.False(other.IsCompleted() || map["other"].hasProgress || map.ContainsKey("gone"));

            // Progress goes to 4, then 3 is added to make 7, still under 10. Updating to 10
            // completes it. The repository keeps 4 until the state changes to Paused, when (10,
            // true) is written.
            other.UpdateAchievement(4);
            other.UpdateAchievement(3, true);
            Assert.Equal(7, map["other"].progress.progress);
            Assert.False(other.IsCompleted());
            other.UpdateAchievement(10);
            Assert.True(other.IsCompleted());
            Assert.Equal(4, repo.SearchFor<AchievementProgress>(a => a.key == "other").Single().progress);
            GameManager.State = GameState.Paused;
            AchievementProgress row = repo.SearchFor<AchievementProgress>(a => a.key == "other").Single();
            Assert.Equal((10, true), (row.progress, row.isCompleted));

            // An achievement that is not registered with the manager saves nothing.
            NewAchievement("unknown", AchievementType.Size, 1).UpdateAchievement(5);
            Assert.Empty(repo.SearchFor<AchievementProgress>(a => a.key == "unknown"));
        }

        // ---- the level scene ----

        /// <summary>Loads the level scene (LevelManager's sceneLoaded path runs), then runs a few frames.</summary>
        void Load(Action extra = null)
        {
            // Stored for Build, which runs when the registered scene loads.
            this.extra = extra;
            Host.RegisterScene(Key, Build);
            SceneManager.LoadScene(Key);
            // 0.1 s of frames lets the level start run before the test checks anything.
            Run(0.1f);
        }

        void Build()
        {
            LevelCamera();
            Walls(-20, 60);
            Managers();
            // The level's own achievement goes first, ahead of any extras.
            Achievements(richestFin, justInTime, allthestarfish, extraAchievements.Prepend(level.achievement).ToArray());
            Effects();
            player = Fish();
            // Caps of 1000 and 2000 keep the small scores in these tests from growing the fish.
            player.levelCaps = new[] { 1000f, 2000f };

            lm = Root("Level Manager").AddComponent<LevelManager>();
            lm.level = level;
            lm.player = player;
            // levelTime is written before Activate, so the level starts with the test's time.
            Set(lm, "levelTime", levelTime);

            GameObject gui = Root("Player GUI");
            Fill(Child(gui, "Time").AddComponent<TimeLeftGUI>());
            questGui = Fill(Child(gui, "Quest 1").AddComponent<QuestGUI>());
            questGui.questNumber = 1;
            banner = Fill(Child(gui, "Banner").AddComponent<QuestComplete>());
            // The banner stays hidden until a quest completes, then shows for 1 s.
            banner.container.SetActive(false);
            banner.duration = 1;
            record = Fill(Child(gui, "Record").AddComponent<RecordPanel>());
            hs = Fill(Child(gui, "Highscore Panel").AddComponent<HighscoreGUI>());
            // The test's extra setup runs after the fixed scene is built but before Activate.
            extra?.Invoke();
            Activate();
        }

        /// <summary>A trigger root (radius 0.5) carrying T.</summary>
        T Trigger<T>(float x) where T : Component
        {
            GameObject go = Root(typeof(T).Name, x);
            go.AddComponent<CircleCollider2D>().isTrigger = true;
            return Fill(go.AddComponent<T>());
        }

        /// <summary>Moves a body and runs the frames that deliver its contacts.</summary>
        void SwimTo(float x, Transform who = null)
        {
            (who ?? player.transform).position = new Vector3(x, 0, 0);
            // 0.05 s of frames lets physics report contacts at the new position.
            Run(0.05f);
        }

        /// <summary>
        /// FindObjectsOfType skips inactive objects, so pooled or hidden effects do not count.
        /// </summary>
        static T[] Live<T>() where T : Object { return Object.FindObjectsOfType<T>(); }

        /// <summary>
        /// True when any active emoji is linked to the anchor's game object.
        /// </summary>
        bool Emoting(Transform anchor) { return Live<EffectEmoji>().Any(e => e.linkedObject == anchor.gameObject); }
    }
}
