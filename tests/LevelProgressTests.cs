using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Com.LuisPedroFonseca.ProCamera2D;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace SolveTec.Tests
{
    /// <summary>Issue 5, jobs 7-12: time-out, pickups, quests, finishing a level, effects, achievements.</summary>
    public class LevelProgressTests : EngineTest
    {
        const string Key = "Test Reef";
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
        readonly Level level = ScriptableObject.CreateInstance<Level>();
        readonly Achievement richestFin = Ach("richestFin", AchievementType.Adapts, 100000);
        readonly Achievement justInTime = Ach("justInTime", AchievementType.Time, 100000);
        readonly Achievement allthestarfish = Ach("allthestarfish", AchievementType.Adapts, 1000);
        List<Achievement> extraAchievements = new List<Achievement>();
        readonly List<GameObject> roots = new List<GameObject>();
        float levelTime = 60;
        Action extra;
        Player player;
        LevelManager lm;
        HighscoreGUI hs;
        QuestGUI questGui;
        QuestComplete banner;
        TimeLeftGUI timeLeft;
        RecordPanel record;

        public LevelProgressTests()
        {
            level.levelKey = Key;
            level.achievement = Ach("reefSprint", AchievementType.Time, 30);
        }

        // ---- the level scene ----

        /// <summary>Registers and loads the level scene (LevelManager's sceneLoaded path runs), then runs a few frames.</summary>
        void Load(Action extra = null)
        {
            this.extra = extra;
            LocalRepository.Instance.DeleteAll<LevelProgress>();
            LocalRepository.Instance.DeleteAll<AchievementProgress>();
            _ = PlayerStats.PassiveStatList;
            PlayerStats.RemoveAllPassiveStat();
            Host.RegisterScene(Key, Build);
            SceneManager.LoadScene(Key);
            Run(0.1f);
        }

        void Build()
        {
            GameObject cam = Root("Main Camera", 0, "MainCamera");
            cam.AddComponent<Camera>();
            cam.AddComponent<ProCamera2D>();
            cam.AddComponent<ProCamera2DNumericBoundaries>();
            Root("Left Wall", -20, "LeftWall");
            Root("Right Wall", 60, "RightWall");
            Root("Game Manager").AddComponent<GameManager>();
            Root("Game Settings").AddComponent<GameSettings>();
            Root("Sound Manager").AddComponent<SoundManager>();
            AchievementManager am = Root("Achievement Manager").AddComponent<AchievementManager>();
            am.richestFin = richestFin;
            am.justInTime = justInTime;
            am.allthestarfish = allthestarfish;
            am.achievements = new List<Achievement> { richestFin, justInTime, allthestarfish, level.achievement }.Concat(extraAchievements).ToList();
            Fill(Root("Effect Manager").AddComponent<EffectManager>());

            GameObject fish = Root("Player", 0, "Player");
            fish.AddComponent<Rigidbody2D>();
            fish.AddComponent<CircleCollider2D>();
            fish.AddComponent<Animator>();
            PlayerLife life = fish.AddComponent<PlayerLife>();
            life.MaxLife = life.Life = 3;
            player = fish.AddComponent<Player>();
            player.levelCaps = new[] { 1000f, 2000f };
            player.movementSpeed.baseValue = 60;
            player.biteAttack = player.spinAttack = Child(fish, "Mouth").AddComponent<BiteAttack>();
            player.biteAttack.attackType = DamageType.Bite;
            Fill(player);

            lm = Root("Level Manager").AddComponent<LevelManager>();
            lm.level = level;
            lm.player = player;
            typeof(LevelManager).GetField("levelTime", All).SetValue(lm, levelTime);

            GameObject gui = Root("Player GUI");
            timeLeft = Fill(Child(gui, "Time").AddComponent<TimeLeftGUI>());
            questGui = Fill(Child(gui, "Quest 1").AddComponent<QuestGUI>());
            questGui.questNumber = 1;
            banner = Fill(Child(gui, "Banner").AddComponent<QuestComplete>());
            banner.container.SetActive(false);
            banner.duration = 1;
            record = Fill(Child(gui, "Record").AddComponent<RecordPanel>());
            hs = Fill(Child(gui, "Highscore Panel").AddComponent<HighscoreGUI>());
            extra?.Invoke();
            foreach (GameObject go in roots) go.SetActive(true);
            roots.Clear();
        }

        GameObject Root(string name, float x = 0, string tag = null)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = new Vector3(x, 0, 0);
            if (tag != null) go.tag = tag;
            roots.Add(go);
            return go;
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>A trigger root (radius 0.5) carrying T.</summary>
        T Trigger<T>(float x, GameObject go = null) where T : Component
        {
            go = go ?? Root(typeof(T).Name, x);
            go.AddComponent<CircleCollider2D>().isTrigger = true;
            return Fill(go.AddComponent<T>());
        }

        /// <summary>Moves the fish (a body moved by the game) and runs the frames that deliver the contacts.</summary>
        void SwimTo(float x, Transform who = null)
        {
            (who ?? player.transform).position = new Vector3(x, 0, 0);
            Run(0.05f);
        }

        /// <summary>Gives each unset inspector reference a blank placeholder (child object, UI part or effect prefab).</summary>
        static T Fill<T>(T c) where T : Component
        {
            for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(All)) {
                    if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(c) as Object != null) continue;
                    Type ft = f.FieldType;
                    object v = null;
                    if (ft == typeof(GameObject)) v = Child(c.gameObject, f.Name);
                    else if (ft == typeof(Transform) || ft == typeof(RectTransform)) v = Child(c.gameObject, f.Name).transform;
                    else if (typeof(Effect).IsAssignableFrom(ft)) v = Prefab(ft, f.Name);
                    else if (typeof(Graphic).IsAssignableFrom(ft) || typeof(TMP_Text).IsAssignableFrom(ft) || ft == typeof(AudioSource)
                        || ft == typeof(ParticleSystem) || ft == typeof(SpriteRenderer) || ft == typeof(AchievementBadge))
                        v = Child(c.gameObject, f.Name).AddComponent(ft);
                    if (v is AchievementBadge b) Fill(b);
                    if (v != null) f.SetValue(c, v);
                }
            }
            return c;
        }

        static Effect Prefab(Type type, string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            Effect e = (Effect)go.AddComponent(type);
            if (e is EffectParticle) go.AddComponent<ParticleSystem>();
            e.cgName = name;
            e.displayDuration = e is EffectLabel ? 2f : 1f;
            if (!(e is EffectEmoji)) Fill(e);
            Host.MakePrefab(go);
            return e;
        }

        static Achievement Ach(string key, AchievementType type, int until)
        {
            Achievement a = ScriptableObject.CreateInstance<Achievement>();
            a.name = a.key = key;
            a.type = type;
            a.untilComplete = until;
            a.scoreReward = 10;
            return a;
        }

        static T Field<T>(object o, string name) { return (T)o.GetType().GetField(name, All).GetValue(o); }

        static T[] Live<T>() where T : Object { return Object.FindObjectsOfType<T>(); }

        bool Emoting(Transform anchor) { return Live<EffectEmoji>().Any(e => e.linkedObject == anchor.gameObject); }
    }
}
