using System.Collections.Generic;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using Xunit;

namespace SolveTec.Tests
{
    /// <summary>Issue 7: the two bosses (Duartz, Viciouz) and the story pieces.</summary>
    public class BossStoryTests : EngineTest
    {
        readonly List<GameObject> roots = new List<GameObject>();
        Attack biter;
        ObstacleLife bossLife;

        // ---- builders: objects built inactive, then activated in order as a scene load does ----

        GameObject Obj(string name, float x = 0, float y = 0, string tag = null, bool on = true)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = new Vector3(x, y, 0);
            if (tag != null) go.tag = tag;
            if (on) roots.Add(go);
            return go;
        }

        static GameObject Child(GameObject parent, string name, bool on = true, float x = 0, float y = 0)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.position = new Vector3(x, y, 0);
            go.SetActive(on);
            return go;
        }

        void Up()
        {
            foreach (GameObject go in roots) go.SetActive(true);
            roots.Clear();
        }

        static AudioClip Clip(string name) { return AudioClip.Create(name, 441, 1, 44100, false); }

        static CircleCollider2D Col(GameObject go, float radius, bool trigger)
        {
            CircleCollider2D c = go.AddComponent<CircleCollider2D>();
            c.radius = radius;
            c.isTrigger = trigger;
            return c;
        }

        static T Effect<T>(string name) where T : Effect
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            go.AddComponent<ParticleSystem>();
            T e = go.AddComponent<T>();
            e.cgName = name;
            Host.MakePrefab(go);
            return e;
        }

        static AudioClip Music { get { return SoundManager.Instance.musicSource.clip; } }

        /// <summary>Camera (with shake), walls, a level manager with level music, and the achievement's manager.</summary>
        LevelManager World(Achievement achievement = null)
        {
            GameObject cam = Obj("Main Camera", 0, 0, "MainCamera");
            cam.AddComponent<Camera>();
            cam.AddComponent<ProCamera2D>();
            cam.AddComponent<ProCamera2DNumericBoundaries>();
            cam.AddComponent<ProCamera2DShake>();
            Obj("Left Wall", -100, 0, "LeftWall");
            Obj("Right Wall", 100, 0, "RightWall");
            if (achievement != null)
                Obj("Achievements").AddComponent<AchievementManager>().achievements = new List<Achievement> { achievement };
            LevelManager lm = Obj("Level Manager").AddComponent<LevelManager>();
            lm.level = ScriptableObject.CreateInstance<Level>();
            lm.level.levelKey = "Boss Level";
            lm.level.achievement = achievement;
            lm.levelMusic = Clip("Level Music");
            Up();
            return lm;
        }

        static Achievement Ach(int untilComplete)
        {
            Achievement a = ScriptableObject.CreateInstance<Achievement>();
            a.name = a.key = "boss-" + System.Guid.NewGuid().ToString("N");
            a.untilComplete = untilComplete;
            return a;
        }

        static float Progress(Achievement a)
        {
            AchievementProgress p = AchievementManager.achievementMap[a.key].progress;
            return p == null ? 0 : p.progress;
        }

        Player MakePlayer(float x, float y)
        {
            GameObject go = Obj("Player", x, y, "Player");
            go.AddComponent<Rigidbody2D>();
            Col(go, 0.5f, false);
            go.AddComponent<Animator>();
            PlayerLife life = go.AddComponent<PlayerLife>();
            life.MaxLife = life.Life = 3;
            life.armorType = DamageType.Bite | DamageType.Spin | DamageType.Blaster | DamageType.Explosion;
            Player p = go.AddComponent<Player>();
            p.movementSpeed.baseValue = 60;
            p.playerLife = life;
            p.biteAttack = p.spinAttack = Child(go, "Mouth").AddComponent<BiteAttack>();
            p.emoji = Child(go, "Emoji", true, x, y + 2).transform;
            p.inputController = go.AddComponent<InputController>();
            p.inputController.player = p;
            Up();
            return p;
        }

        /// <summary>A bite on a kinematic body, parked away from everything until it hits.</summary>
        void MakeBiter()
        {
            GameObject go = Obj("Biter", 0, 50);
            go.AddComponent<Rigidbody2D>().isKinematic = true;
            Col(go, 0.3f, true);
            biter = go.AddComponent<Attack>();
            biter.attackType = DamageType.Bite;
            Up();
        }

        /// <summary>The bite swims onto the target and stays past the damage interval.</summary>
        void Hit(Component target, float damage = 1)
        {
            biter.damage = damage;
            biter.transform.position = new Vector3(0, 50, 0);
            Run(0.05f);
            biter.transform.position = target.transform.position;
            Run(0.25f);
        }

        static BossIntro Intro(GameObject owner)
        {
            BossIntro intro = Child(owner, "Boss Panel").AddComponent<BossIntro>();
            intro.panel = Child(intro.gameObject, "Panel", false);
            intro.lifeBar = Child(intro.gameObject, "Life Bar").AddComponent<Image>();
            intro.fillDuration = 0.5f;
            intro.scaleDuration = 0.2f;
            return intro;
        }

        static GameObject MinePrefab()
        {
            GameObject go = new GameObject("Mine");
            go.SetActive(false);
            go.AddComponent<Rigidbody2D>();
            MineLife mine = go.AddComponent<MineLife>();
            mine.spriteRenderer = go.AddComponent<SpriteRenderer>();
            mine.audioSource = go.AddComponent<AudioSource>();
            GameObject label = new GameObject("Timer");
            label.SetActive(false);
            mine.timerEffect = label.AddComponent<EffectLabel>();
            mine.timerEffect.cgName = "Timer";
            mine.timerEffect.label = label.AddComponent<TextMeshPro>();
            mine.timerEffect.spriteRenderer = label.AddComponent<SpriteRenderer>();
            Host.MakePrefab(label);
            Host.MakePrefab(go);
            go.SetActive(true);
            return go;
        }

        /// <summary>Duartz as its scene holds it, with the inspector's event wiring; the player at (20, 0).</summary>
        Duartz Boss(Achievement achievement = null)
        {
            World(achievement);
            Player player = MakePlayer(20, 0);
            MakeBiter();
            GameObject fish = new GameObject("Fish");
            fish.SetActive(false);
            fish.AddComponent<Rigidbody2D>();
            Host.MakePrefab(fish);

            GameObject go = Obj("Duartz");
            Duartz d = go.AddComponent<Duartz>();
            d.player = player;
            d.animator = go.AddComponent<Animator>();
            d.algaeAnimator = Child(go, "Algae").AddComponent<Animator>();
            d.shellDuration = 2;
            d.backgroundMusic = Clip("Boss Music");
            d.stoneWallSfx = Clip("Stone Wall");
            d.walls = Child(go, "Walls", false);
            d.cover = Child(go, "Cover");
            d.bubbles = Child(go, "Bubbles", false);
            d.drain = Child(go, "Drain", false);
            d.bossIntro = Intro(go);
            GameObject tongue = Child(go, "Tongue", true, 0, 5);
            d.tongue = tongue.transform;
            d.tongueColliders = new List<Collider2D> { Col(tongue, 0.5f, false) };
            d.tongueColliders[0].enabled = false;
            d.outPosition = Child(go, "Out", true, 0, 5).transform;
            d.shellPosition = Child(go, "Shell", true, 0, 2).transform;
            GameObject mouth = Child(go, "Mouth", true, 0, -5);
            d.mouthCollider = Col(mouth, 1, true);
            d.mouthCollider.enabled = false;
            d.consumer = mouth.AddComponent<Consumer>();
            d.attack = Child(go, "Teeth", true, 0, -5).AddComponent<Attack>();
            d.attack.attackType = DamageType.Bite;
            GameObject body = Child(go, "Body");
            Col(body, 1, false);
            bossLife = body.AddComponent<ObstacleLife>();
            bossLife.MaxLife = bossLife.Life = 12;
            bossLife.armorType = DamageType.Bite;
            bossLife.destroy = false;
            bossLife.obstacleDestroyedEffect = Effect<EffectParticle>("Rubble");

            Rigidbody2D pearl = Obj("Pearl", 0, 30).AddComponent<Rigidbody2D>();
            d.pearlBody = pearl;
            d.pearlPosition = pearl.transform;
            GameObject urchin = Obj("Urchin", -10, 0);
            Echinidae ech = urchin.AddComponent<Echinidae>();
            ech.body = urchin.AddComponent<Rigidbody2D>();
            ech.body.isKinematic = true;
            ech.animator = urchin.AddComponent<Animator>();
            d.echinidaes = new List<Echinidae> { ech };
            d.creatureSpawner = Obj("Spawner", 0, 40).AddComponent<CreatureSpawner>();
            d.creatureSpawner.creaturesToSpawn = new List<GameObject> { fish };
            d.creatureSpawner.spawnTransforms = new List<Transform> { d.creatureSpawner.transform };
            d.creatureSpawner.spawnInterval = 0.5f;
            d.mineSpawner = Obj("Mines", 60, 0, null, false).AddComponent<MineSpawner>();
            d.mineSpawner.mine = MinePrefab();
            d.mineSpawner.onlyOneActiveMine = true;

            // The inspector's wiring.
            bossLife.OnDamaged.AddListener(d.OnDamaged);
            bossLife.OnDestroyed.AddListener(x => d.OnDeath());
            d.onDuarteDamaged.AddListener(d.bossIntro.UpdateLife);
            d.consumer.OnConsumed.AddListener(d.OnConsume);
            Up();
            return d;
        }

        /// <summary>The first hit, then the intro until the first phase runs.</summary>
        Duartz BossInFirstPhase(Achievement achievement = null)
        {
            Duartz d = Boss(achievement);
            Hit(bossLife);
            Run(1.5f);
            return d;
        }

        static int Logged(string line) { return Host.Logs.Count(l => l.Contains(line)); }

        static MineLife[] Mines() { return Object.FindObjectsOfType<MineLife>(); }

        // ---- 1. Duartz ----

        [Fact]
        public void Duartz_FirstHitStartsEncounter_IntroThenFirstPhase()
        {
            Duartz d = Boss();

            Hit(bossLife);

            Assert.True(d.encounterStarted);
            Assert.True(d.walls.activeSelf);
            Assert.False(d.cover.activeSelf);
            Assert.Same(d.backgroundMusic, Music);
            Assert.Same(d.backgroundMusic, LevelManager.Instance.bossMusic);
            Assert.True(d.tongueColliders[0].enabled);
            Assert.False(d.creatureSpawner.isSpawning);
            Run(0.9f);
            Assert.True(d.bossIntro.panel.activeSelf);
            Assert.False(d.creatureSpawner.isSpawning);
            Run(0.5f);
            Assert.Equal(1f, d.bossIntro.lifeBar.fillAmount);
            Assert.Equal(Phase.First, d.currentPhase);
            Assert.True(d.creatureSpawner.isSpawning);
            Assert.True(d.bubbles.activeSelf);
            Assert.True(d.animator.GetBool("IsOpen"));
            Run(0.5f);
            Assert.Contains(d.creatureSpawner.pools[0].pooledObjects, f => f.activeSelf);
            Assert.Equal(1, Logged("starting first phase"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Duartz_SecondPhaseOnce_ShellDropsUrchinsSwallowsAndSpitsAtPlayerLaysMines()
        {
            Duartz d = BossInFirstPhase();
            Rigidbody2D rock = Obj("Rock", 0, -20).AddComponent<Rigidbody2D>();
            Col(rock.gameObject, 0.5f, false);
            Up();

            Hit(bossLife);
            Hit(bossLife);

            Assert.Equal(Phase.Second, d.currentPhase);
            Assert.Equal(9f, bossLife.Life);
            Assert.Equal(1, Logged("starting second phase"));
            Assert.Equal(9f / 12f, d.bossIntro.lifeBar.fillAmount, 3);
            Assert.False(d.tongueColliders[0].enabled);
            Assert.False(d.bubbles.activeSelf);
            Assert.False(d.creatureSpawner.isSpawning);
            Assert.True(d.mouthCollider.enabled);
            rock.transform.position = d.mouthCollider.transform.position;
            Run(0.3f);
            Assert.False(rock.gameObject.activeSelf);
            Assert.Equal(new[] { rock }, d.consumer.consumedBodies);
            Assert.False(d.echinidaes[0].body.isKinematic);
            Assert.False(d.drain.activeSelf);
            Run(0.3f);
            Assert.True(d.drain.activeSelf);

            Run(2);
            Assert.False(d.drain.activeSelf);
            Assert.True(rock.gameObject.activeSelf);
            Assert.Empty(d.consumer.consumedBodies);
            Vector2 aim = (Vector2)(d.player.transform.position - d.mouthCollider.transform.position).normalized;
            Assert.True(Vector2.Distance(rock.velocity, aim * d.spitForce) < 0.5f);
            Assert.False(d.mouthCollider.enabled);

            Run(1);
            Assert.True(d.mineSpawner.gameObject.activeSelf);
            Assert.False(d.mineSpawner.startTicking);
            Run(1.5f);
            Assert.Equal(10f, Assert.Single(Mines()).Life);
            Run(1.5f);
            Assert.False(d.mineSpawner.gameObject.activeSelf);
            Assert.True(d.creatureSpawner.isSpawning);
            Assert.True(d.bubbles.activeSelf);
            Assert.False(d.tongueColliders[0].enabled);
            Run(2.1f);
            Assert.True(d.tongueColliders[0].enabled);
            Assert.Equal(1, Logged("starting second phase"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Duartz_HitPastBothThresholds_ThirdPhase_SwallowedPlayerHurtAndSpatUp_TickingMines()
        {
            Duartz d = BossInFirstPhase();
            PlayerLife life = d.player.playerLife;

            Hit(bossLife, 6);

            Assert.Equal(Phase.Third, d.currentPhase);
            Assert.Equal(0, Logged("starting second phase"));
            d.player.transform.position = d.mouthCollider.transform.position;
            Run(0.1f);
            Assert.False(d.player.gameObject.activeSelf);
            Assert.Equal(2f, life.Life);
            Assert.Contains("Open", d.animator.triggersSet);

            Run(2.8f);
            Assert.True(d.player.gameObject.activeSelf);
            Assert.True(Vector2.Distance(d.player.cRigidBody2D.velocity, Vector2.up * d.spitForce) < 0.5f);
            Run(1.5f);
            Assert.True(d.mineSpawner.startTicking);
            Assert.True(Assert.Single(Mines()).Life < 10f);
            Run(5.2f);
            Assert.True(d.mineSpawner.gameObject.activeSelf);
            Run(0.3f);
            Assert.False(d.mineSpawner.gameObject.activeSelf);
            Assert.True(d.creatureSpawner.isSpawning);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Duartz_Death_StopsSpawning_RestoresLevelMusic_UpdatesAchievement()
        {
            Achievement achievement = Ach(1);
            Duartz d = BossInFirstPhase(achievement);

            Hit(bossLife, 20);

            Assert.True(d.encounterEnded);
            Assert.False(d.bubbles.activeSelf);
            Assert.False(d.creatureSpawner.isSpawning);
            Assert.Same(LevelManager.Instance.levelMusic, Music);
            Assert.Null(LevelManager.Instance.bossMusic);
            Assert.True(achievement.IsCompleted());
            Assert.Empty(Host.Exceptions);
        }
    }
}
