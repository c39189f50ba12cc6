using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Plugins.SmartLevelsMap.Scripts;
using Com.LuisPedroFonseca.ProCamera2D;
using ControlFreak2;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace SolveTec
{
    /// <summary>
    /// The host's part of a Unity scene load, for the two scenes the start needs: "Home" (the level
    /// map) and the level "Cave Entrance". Each scene is built from the project's components as the
    /// scene file would give them: objects inactive, inspector fields set, then activated in the
    /// order they were built. Art is blank.
    /// </summary>
    public static class Scenes
    {
        public const string HomeScene = "Home";
        public const string LevelKey = "Cave Entrance";

        /// <summary>The assets both scenes reference, made by Register.</summary>
        public static Level caveEntrance;
        public static Achievement richestFin, justInTime, allthestarfish, caveSprinter;

        static readonly List<GameObject> roots = new List<GameObject>();

        /// <summary>Makes the assets and registers both scene builders with the engine stand-in.</summary>
        public static void Register()
        {
            richestFin = NewAchievement("richestFin", AchievementType.Adapts, 1000);
            justInTime = NewAchievement("justInTime", AchievementType.Time, 60);
            allthestarfish = NewAchievement("allthestarfish", AchievementType.Adapts, 30);
            caveSprinter = NewAchievement("caveSprinter", AchievementType.Time, 30);
            caveEntrance = ScriptableObject.CreateInstance<Level>();
            caveEntrance.name = LevelKey;
            caveEntrance.levelKey = LevelKey;
            caveEntrance.achievement = caveSprinter;
            caveEntrance.spriteIcon = BlankSprite();
            Host.RegisterScene(HomeScene, BuildHome);
            Host.RegisterScene(LevelKey, BuildLevel);
        }

        /// <summary>
        /// The start, as Unity and a player make it: the map loads, the player taps the level, then
        /// Play, which loads the level scene. Returns once it is loaded.
        /// </summary>
        public static void StartLevel()
        {
            Register();
            SceneManager.LoadScene(HomeScene);
            Host.Run(0.5f);
            LevelsMap.levelKeyMap[LevelKey].OnMouseUpAsButton();
            Object.FindObjectOfType<PlayOnClick>().OnPlayClicked();
            RunUntil(() => SceneManager.GetActiveScene().name == LevelKey, 5);
        }

        /// <summary>Runs frames of 1/60 s until done, for at most the given seconds.</summary>
        public static void RunUntil(Func<bool> done, float seconds)
        {
            for (float t = 0; t < seconds && !done(); t += 1 / 60f)
            {
                Host.Frame(1 / 60f);
            }
        }

        /// <summary>The level map: one map level and the Play button.</summary>
        public static void BuildHome()
        {
            MapCamera();
            Managers();
            MapLevel mapLevel = Child(Root("Levels Map"), "Level 1").AddComponent<MapLevel>();
            mapLevel.editorNumber = 1;
            mapLevel.level = caveEntrance;

            GameObject canvas = Root("Main Menu");
            foreach (string panel in new[] { "Menu", "Stats", "Upgrades", "Settings", "Left Menu" })
            {
                Panel(canvas, panel, "Main Menu");
            }
            // The Play button sits outside the panels it hides, so its loading coroutine goes on.
            PlayButton(canvas);
            Activate();
        }

        /// <summary>The map's camera, with the transition that Play runs.</summary>
        public static void MapCamera()
        {
            Root("Main Camera", 0, 0, "MainCamera").AddComponent<Camera>().gameObject.AddComponent<ProCamera2DTransitionsFX>();
        }

        /// <summary>The Play button on the canvas, with the star count and icon it shakes when stars are short.</summary>
        public static PlayOnClick PlayButton(GameObject canvas)
        {
            PlayOnClick play = Child(canvas, "Play Button").AddComponent<PlayOnClick>();
            play.starLabel = Text(canvas, "Stars", "0");
            play.starIcon = (RectTransform)Child(canvas, "Star Icon").transform;
            return play;
        }

        /// <summary>The level: walls, camera, the fish, a crab, a sardine, a pearl, two quests, the goal and the GUI.</summary>
        public static void BuildLevel()
        {
            LevelCamera();
            Walls(-20, 60);
            Managers();
            Achievements(richestFin, justInTime, allthestarfish, caveSprinter);
            Effects();
            Player player = Fish();

            // Quest 1: eat the crab; quest 2: find the pearl.
            GameObject questHolder = Root("Quests");
            QuestEat eat = questHolder.AddComponent<QuestEat>();
            eat.questNumber = 1;
            eat.questName = "Eat the crab";
            eat.untilComplete = 1;
            QuestCollect collect = questHolder.AddComponent<QuestCollect>();
            collect.questNumber = 2;
            collect.questName = "Find the pearl";
            collect.untilComplete = 1;
            collect.questCollectType = CollectableType.Item;

            GameObject crab = Root("Crab", 5, 0);
            crab.AddComponent<Rigidbody2D>();
            crab.AddComponent<CircleCollider2D>().radius = 0.5f;
            CreatureLife prey = crab.AddComponent<CreatureLife>();
            prey.MaxLife = 1;
            prey.Life = 1;
            prey.armorType = DamageType.Bite;
            prey.scorePoints = 10;
            prey.creatureDeathEffect = (EffectCreatureDeath)EffectPrefab(typeof(EffectCreatureDeath), "creatureDeath");
            prey.OnDestroyed.AddListener(eat.OnTargetDestroyed);
            NewCreature(crab, 8, 5).seekingBehavior = Behaviour<SeekingBehaviour>(crab);

            // A sardine above the way to the goal, which sees the fish pass and flees.
            GameObject sardine = Root("Sardine", 12, 2);
            sardine.AddComponent<Rigidbody2D>();
            sardine.AddComponent<CircleCollider2D>().radius = 0.25f;
            NewCreature(sardine, 3, 5).fleeingBehavior = Behaviour<FleeingBehaviour>(sardine);

            Collectable pearl = Root("Pearl", 10, 0).AddComponent<Collectable>();
            pearl.type = CollectableType.Item;
            pearl.collectEffect = (EffectParticle)EffectPrefab(typeof(EffectParticle), "pearlCollect");
            Trigger(pearl.gameObject, 0.5f);

            Trigger(Root("Goal", 15, 0), 1f).gameObject.AddComponent<GoalArea>();

            LevelManager levelManager = Root("Level Manager").AddComponent<LevelManager>();
            levelManager.level = caveEntrance;
            levelManager.player = player;
            levelManager.levelMusic = Clip("Level Music");
            Set(levelManager, "levelTime", 60f);

            // The GUI: the panels as DoozyUI elements.
            GameObject canvas = Root("Player GUI");
            GameObject hud = Panel(canvas, "Interface Panel", "Player GUI");
            hud.AddComponent<ScoreGUI>().scoreText = Text(hud, "Score", "0");
            hud.AddComponent<TimeLeftGUI>().timeText = Text(hud, "Time Left", "");
            for (int i = 1; i <= 2; i++)
            {
                QuestGUI quest = Child(hud, "Quest " + i).AddComponent<QuestGUI>();
                quest.questNumber = i;
                quest.questName = Text(quest.gameObject, "Name", "");
                quest.todoUI = Text(quest.gameObject, "Todo", "");
                quest.starUI = Child(quest.gameObject, "Star").AddComponent<Image>();
            }
            RecordPanel record = Child(hud, "Record Panel").AddComponent<RecordPanel>();
            record.recordScore = Text(record.gameObject, "Best Score", "");
            record.recordTime = Text(record.gameObject, "Best Time", "");
            GameObject controls = Panel(canvas, "Controls Panel", "Player GUI");
            player.inputController.joystick = Child(controls, "Joystick").AddComponent<TouchJoystick>();
            Panel(canvas, "Quest Panel", "Player GUI").SetActive(false);
            Panel(canvas, "Gameover Panel", "Player GUI").SetActive(false);

            // The results panel; the record rows hold their texts so that hiding a row hides its text.
            GameObject results = Panel(canvas, "Highscore Panel", "Player GUI");
            HighscoreGUI highscore = results.AddComponent<HighscoreGUI>();
            highscore.recordScoreObject = Child(results, "Record Score");
            highscore.recordScoreText = Text(highscore.recordScoreObject, "Value", "");
            highscore.recordTimeObject = Child(results, "Record Time");
            highscore.recordTimeText = Text(highscore.recordTimeObject, "Value", "");
            highscore.badge = Child(results, "Achievement Badge").AddComponent<AchievementBadge>();
            Fill(highscore.badge);
            Fill(highscore);

            Activate();
            // DoozyUI hides a start-hidden element once it has woken.
            results.SetActive(false);
        }

        /// <summary>The level's camera: it follows the fish, shakes, and stays between the walls.</summary>
        public static void LevelCamera()
        {
            GameObject camera = Root("Main Camera", 0, 0, "MainCamera");
            camera.AddComponent<Camera>();
            camera.AddComponent<ProCamera2D>();
            camera.AddComponent<ProCamera2DShake>();
            ProCamera2DNumericBoundaries bounds = camera.AddComponent<ProCamera2DNumericBoundaries>();
            bounds.UseLeftBoundary = bounds.UseRightBoundary = true;
        }

        /// <summary>The level's left and right ends, which LevelManager finds by their tags.</summary>
        public static void Walls(float left, float right)
        {
            Root("Left Wall", left, 0, "LeftWall");
            Root("Right Wall", right, 0, "RightWall");
        }

        /// <summary>GameManager, GameSettings and SoundManager, as each scene holds them.</summary>
        public static void Managers()
        {
            Root("Game Manager").AddComponent<GameManager>();
            Root("Game Settings").AddComponent<GameSettings>();
            Root("Sound Manager").AddComponent<SoundManager>();
        }

        /// <summary>The achievement manager with the three achievements it updates itself, then the rest.</summary>
        public static void Achievements(Achievement richestFin, Achievement justInTime, Achievement allthestarfish, params Achievement[] others)
        {
            AchievementManager achievements = Root("Achievement Manager").AddComponent<AchievementManager>();
            achievements.richestFin = richestFin;
            achievements.justInTime = justInTime;
            achievements.allthestarfish = allthestarfish;
            achievements.achievements = new List<Achievement> { richestFin, justInTime, allthestarfish };
            achievements.achievements.AddRange(others);
        }

        /// <summary>The effect manager, its effects blank placeholders.</summary>
        public static void Effects()
        {
            Fill(Root("Effect Manager").AddComponent<EffectManager>());
        }

        /// <summary>
        /// The fish, its mouth (the bite attack), its spin attack and the points its effects attach
        /// to, at (x, 0). Returns its Player.
        /// </summary>
        public static Player Fish(float x = 0)
        {
            GameObject fish = Root("Player", x, 0, "Player");
            fish.layer = LayerMask.NameToLayer("Player");
            Rigidbody2D body = fish.AddComponent<Rigidbody2D>();
            body.drag = 1f;
            fish.AddComponent<CircleCollider2D>().radius = 0.5f;
            fish.AddComponent<Animator>();
            PlayerLife life = fish.AddComponent<PlayerLife>();
            life.MaxLife = 3;
            life.Life = 3;
            life.armorType = DamageType.Bite;
            Player player = fish.AddComponent<Player>();
            player.movementSpeed.baseValue = 60;
            player.rotateSpeed.baseValue = 100;
            player.levelCaps = new[] { 50f, 150f, 300f };
            player.playerLife = life;
            player.body = Child(fish, "Body");
            player.emoji = Child(fish, "Emoji").transform;
            player.emote = Child(fish, "Emote").transform;
            player.sizeLevelEffect = (EffectEmoji)EffectPrefab(typeof(EffectEmoji), "sizeLevel");
            player.starEffect = (EffectParticle)EffectPrefab(typeof(EffectParticle), "star");
            GameObject mouth = Child(fish, "Mouth");
            mouth.transform.localPosition = new Vector3(0.6f, 0, 0);
            player.biteAttack = mouth.AddComponent<BiteAttack>();
            player.biteAttack.attackType = DamageType.Bite;
            CircleCollider2D bite = mouth.AddComponent<CircleCollider2D>();
            bite.radius = 0.3f;
            bite.isTrigger = true;
            // The spin attack, which the Attack upgrade strengthens; no script in the project starts
            // a spin, so it has no collider.
            player.spinAttack = Child(fish, "Spin").AddComponent<BiteAttack>();
            player.spinAttack.attackType = DamageType.Spin;
            InputController input = fish.AddComponent<InputController>();
            input.player = player;
            player.inputController = input;
            return player;
        }

        /// <summary>
        /// Makes the object a creature on the Creature layer that faces the fish (-x), sees 90 degrees
        /// up to viewRadius (+2 for its scale) and idles, acting every half second.
        /// </summary>
        public static CreatureAI NewCreature(GameObject go, float viewRadius, float speed)
        {
            go.layer = LayerMask.NameToLayer("Creature");
            go.transform.rotation = Quaternion.Euler(0, 0, 180);
            go.AddComponent<Animator>();
            CreatureAI ai = go.AddComponent<CreatureAI>();
            ai.movementSpeed.baseValue = speed;
            ai.rotateSpeed.baseValue = 1;
            ai.viewRadius = viewRadius;
            ai.viewAngle = 90;
            ai.obstacleRange = 2;
            ai.deActivateCreature = false;
            ai.idleBehavior = ai.activeBehavior = Behaviour<IdleBehaviour>(go);
            return ai;
        }

        public static T Behaviour<T>(GameObject go) where T : CreatureBehaviour
        {
            T behaviour = go.AddComponent<T>();
            behaviour.actionRangeInterval = new MinMaxRange { rangeStart = 0.5f, rangeEnd = 0.5f };
            return behaviour;
        }

        /// <summary>A root object of the scene being built, inactive until Activate.</summary>
        public static GameObject Root(string name, float x = 0, float y = 0, string tag = null)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = new Vector3(x, y, 0);
            if (tag != null)
            {
                go.tag = tag;
            }
            roots.Add(go);
            return go;
        }

        public static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>Activates the roots built since the last call, in order, as the scene load does.</summary>
        public static void Activate()
        {
            foreach (GameObject go in roots)
            {
                go.SetActive(true);
            }
            roots.Clear();
        }

        public static GameObject Panel(GameObject canvas, string name, string category)
        {
            GameObject go = Child(canvas, name);
            UIElement element = go.AddComponent<UIElement>();
            element.elementName = name;
            element.elementCategory = category;
            return go;
        }

        public static TextMeshProUGUI Text(GameObject parent, string name, string text)
        {
            TextMeshProUGUI label = Child(parent, name).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        public static CircleCollider2D Trigger(GameObject go, float radius)
        {
            CircleCollider2D collider = go.AddComponent<CircleCollider2D>();
            collider.radius = radius;
            collider.isTrigger = true;
            return collider;
        }

        public static Sprite BlankSprite()
        {
            return new Sprite();
        }

        public static AudioClip Clip(string name)
        {
            return AudioClip.Create(name, 441, 1, 44100, false);
        }

        public static Achievement NewAchievement(string key, AchievementType type, int untilComplete)
        {
            Achievement achievement = ScriptableObject.CreateInstance<Achievement>();
            achievement.name = achievement.key = key;
            achievement.type = type;
            achievement.untilComplete = untilComplete;
            achievement.scoreReward = 10;
            return achievement;
        }

        /// <summary>An effect template as a prefab asset (inactive, so a pooled copy wakes when shown).</summary>
        public static Effect EffectPrefab(Type type, string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            Effect effect = (Effect)go.AddComponent(type);
            if (effect is EffectParticle)
            {
                go.AddComponent<ParticleSystem>();
            }
            effect.cgName = name;
            effect.displayDuration = effect is EffectLabel ? 2f : 1f;
            if (!(effect is EffectEmoji))
            {
                Fill(effect);
            }
            Host.MakePrefab(go);
            return effect;
        }

        /// <summary>
        /// Gives each unset inspector reference of the component a blank placeholder: a child object
        /// with the component the field wants, a blank sprite or clip, or an effect prefab.
        /// </summary>
        public static T Fill<T>(T component) where T : Component
        {
            for (Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.GetValue(component) as Object != null)
                    {
                        continue;
                    }
                    object placeholder = Placeholder(field.FieldType, component.gameObject, field.Name);
                    if (placeholder != null)
                    {
                        field.SetValue(component, placeholder);
                    }
                }
            }
            return component;
        }

        static object Placeholder(Type type, GameObject owner, string name)
        {
            if (type == typeof(Sprite)) return BlankSprite();
            if (type == typeof(AudioClip)) return Clip(name);
            if (type == typeof(GameObject)) return Child(owner, name);
            if (type == typeof(Transform) || type == typeof(RectTransform)) return Child(owner, name).transform;
            if (typeof(Effect).IsAssignableFrom(type)) return EffectPrefab(type, name);
            if (type == typeof(AchievementBadge)) return Fill(Child(owner, name).AddComponent<AchievementBadge>());
            if (typeof(Graphic).IsAssignableFrom(type) || type == typeof(AudioSource)
                || type == typeof(ParticleSystem) || type == typeof(SpriteRenderer))
            {
                return Child(owner, name).AddComponent(type);
            }
            return null;
        }

        /// <summary>Sets a serialized field the inspector shows, public or not.</summary>
        public static void Set(object target, string field, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }
            throw new ArgumentException(target.GetType().Name + " has no field " + field);
        }

        /// <summary>Reads a field, public or not.</summary>
        public static T Get<T>(object target, string field)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    return (T)info.GetValue(target);
                }
            }
            throw new ArgumentException(target.GetType().Name + " has no field " + field);
        }
    }
}
