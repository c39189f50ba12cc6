/*
 * Tests the two boss fights, the ending, the dialog, the clam and pearl, the quest wall and the
 * tutorial timeline by building small scenes in code and stepping time with Run. Obj creates roots
 * inactive and queues them, and Up calls Activate and then switches the queue on in creation
 * order. World lays down the camera, walls and a LevelManager with level music and an optional
 * achievement. Boss and Vic build on World, the player and the biter, an Attack that Hit carries
 * onto a target to deal damage. Each test wires listeners as the inspector would, runs time, and
 * then checks state, music, animator triggers, shown UI and an empty Host.Exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using DoozyUI;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using Xunit;
using static SolveTec.Scenes;

namespace SolveTec.Tests;

/// <summary>The two bosses (Duartz, Viciouz) and the story pieces.</summary>
public class BossStoryTests : EngineTest
{
    /// <summary>
    /// Roots queued by Obj with on true, waiting for Up to switch them on. Up empties the list, so
    /// each call activates only the objects made since the last one.
    /// </summary>
    readonly List<GameObject> roots = new List<GameObject>();
    /// <summary>
    /// The kinematic trigger Attack, set by MakeBiter. Hit moves it between a parking spot at y 50
    /// and its target.
    /// </summary>
    Attack biter;
    /// <summary>
    /// Life of the Duartz Body child, set by Boss with 12 points.
    /// </summary>
    ObstacleLife bossLife;
    /// <summary>
    /// Life of Viciouz, set by Vic with 3 points.
    /// </summary>
    ViciouzLife vLife;

    // Builders: roots built inactive, activated in order by Up() as a scene load does.

    GameObject Obj(string name, float x = 0, float y = 0, string tag = null, bool on = true)
    {
        var go = new GameObject(name);
        // Made inactive so no component wakes before Up. When on is false the object is never
        // queued and stays off until the test or the code under test turns it on.
        go.SetActive(false);
        go.transform.position = new Vector3(x, y, 0);
        if (tag != null) go.tag = tag;
        if (on) roots.Add(go);
        return go;
    }

    /// <summary>
    /// Parents with worldPositionStays false and then sets the world position, so x and y are world
    /// coordinates even under a moved parent. SetActive(on) sets only the child's own flag, which
    /// takes effect in the hierarchy once Up activates the root.
    /// </summary>
    static GameObject Child(GameObject parent, string name, bool on = true, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.position = new Vector3(x, y, 0);
        go.SetActive(on);
        return go;
    }

    /// <summary>
    /// Calls the base Activate first, then turns the roots on in the order Obj queued them, so
    /// objects made earlier wake before later ones.
    /// </summary>
    void Up()
    {
        Activate();
        foreach (var go in roots) go.SetActive(true);
        roots.Clear();
    }

    /// <summary>
    /// Components are added while the object is inactive, and the object is registered with
    /// Host.MakePrefab before it takes the requested active flag. Effect and the Fish prefab pass
    /// false; the Ending's babies pass true.
    /// </summary>
    static GameObject Prefab(string name, bool active, params System.Type[] types)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        foreach (var t in types) go.AddComponent(t);
        Host.MakePrefab(go);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// An inactive prefab with a ParticleSystem and the effect component, whose cgName is set to
    /// the object's name.
    /// </summary>
    static T Effect<T>(string name) where T : Effect
    {
        var e = Prefab(name, false, typeof(ParticleSystem), typeof(T)).GetComponent<T>();
        e.cgName = name;
        return e;
    }

    static CircleCollider2D Col(GameObject go, float radius, bool trigger)
    {
        var c = go.AddComponent<CircleCollider2D>();
        c.radius = radius;
        c.isTrigger = trigger;
        return c;
    }

    /// <summary>
    /// The clip on the SoundManager's music source, which the tests read to check which music is
    /// playing.
    /// </summary>
    static AudioClip Music => SoundManager.Instance.musicSource.clip;
    /// <summary>
    /// Counts the log lines that contain the text, so a message printed twice gives 2.
    /// </summary>
    static int Logged(string line) => Host.Logs.Count(l => l.Contains(line));
    /// <summary>
    /// Counts the Transforms found by FindObjectsOfType whose names start with the prefix. The
    /// Ending test uses it to count spawned babies.
    /// </summary>
    static int Count(string prefix) => Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith(prefix));

    /// <summary>
    /// LevelCamera and Walls(-100, 100) come first. Then come an AchievementManager holding only
    /// the given achievement and a LevelManager whose level points to the same achievement. Its
    /// levelMusic is what the tests expect to hear again after a boss fight. Up activates all of
    /// them together.
    /// </summary>
    void World(Achievement achievement = null)
    {
        LevelCamera();
        Walls(-100, 100);
        if (achievement != null)
            Obj("Achievements").AddComponent<AchievementManager>().achievements = new List<Achievement> { achievement };
        var lm = Obj("Level Manager").AddComponent<LevelManager>();
        lm.level = ScriptableObject.CreateInstance<Level>();
        lm.level.achievement = achievement;
        lm.levelMusic = Clip("Level Music");
        Up();
    }

    /// <summary>
    /// Gives the key a new GUID, so its entry in the static AchievementManager.achievementMap is
    /// new in each test.
    /// </summary>
    static Achievement Ach(int untilComplete)
    {
        var a = ScriptableObject.CreateInstance<Achievement>();
        a.key = "boss-" + System.Guid.NewGuid().ToString("N");
        a.untilComplete = untilComplete;
        return a;
    }

    /// <summary>
    /// Fish builds the player at x, and Up activates it at once, so it wakes before any object made
    /// later.
    /// </summary>
    Player MakePlayer(float x)
    {
        var p = Fish(x);
        p.GetComponent<Rigidbody2D>().drag = 0; // the tests time its glide by the velocity they give it
        Up();
        return p;
    }

    /// <summary>
    /// Kinematic with a 0.3 trigger collider, so only the tests move it. It bites by default,
    /// matching the armorType given to both boss lives.
    /// </summary>
    void MakeBiter()
    {
        var go = Obj("Biter", 0, 50);
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        Col(go, 0.3f, true);
        biter = go.AddComponent<Attack>();
        biter.attackType = DamageType.Bite;
        Up();
    }

    /// <summary>
    /// Parks the biter at (0, 50) for 0.05 s so any contact from the last hit ends. It then sets
    /// the biter on the target for 0.25 s so a new contact begins. Each call therefore counts as
    /// one separate hit.
    /// </summary>
    void Hit(Component target, float damage = 1)
    {
        biter.damage = damage;
        biter.transform.position = new Vector3(0, 50, 0);
        Run(0.05f);
        biter.transform.position = target.transform.position;
        Run(0.25f);
    }

    /// <summary>
    /// Puts who 1.2 units left of what for 0.1 s and then back for 0.1 s, so each call makes one
    /// contact that begins and ends. The dialog and quest-wall tests depend on two calls being two
    /// separate touches.
    /// </summary>
    static void Touch(Component who, Component what)
    {
        Vector3 back = who.transform.position;
        who.transform.position = what.transform.position + Vector3.left * 1.2f;
        Run(0.1f);
        who.transform.position = back;
        Run(0.1f);
    }

    /// <summary>
    /// A solid 0.3 collider with a dynamic body, activated at once by Up. The tag is used to mark
    /// the pearl.
    /// </summary>
    Rigidbody2D Body(string name, float x, float y, string tag = null)
    {
        var go = Obj(name, x, y, tag);
        Col(go, 0.3f, false);
        var body = go.AddComponent<Rigidbody2D>();
        Up();
        return body;
    }

    /// <summary>
    /// The panel starts inactive so the tests can see the intro switch it on. With fillDuration
    /// 0.5, the first Duartz test waits 0.5 s after the panel shows before it reads a full bar.
    /// </summary>
    static BossIntro Intro(GameObject owner)
    {
        var intro = Child(owner, "Boss Panel").AddComponent<BossIntro>();
        intro.panel = Child(owner, "Panel", false);
        intro.lifeBar = Child(owner, "Life Bar").AddComponent<Image>();
        intro.fillDuration = 0.5f;
        return intro;
    }

    /// <summary>
    /// The idle behaviour gets a fixed 99 to 99 action range and a Zz emoji prefab, and
    /// deActivateCreature is false. When on is false the object is left out of Up, as with Hungry
    /// Fin, which StartEnding is expected to switch on.
    /// </summary>
    CreatureAI AI(string name, float x, bool on = true)
    {
        var go = Obj(name, x, 0, null, on);
        go.AddComponent<Rigidbody2D>();
        var ai = go.AddComponent<CreatureAI>();
        ai.animator = go.AddComponent<Animator>();
        ai.deActivateCreature = false;
        ai.activeBehavior = go.AddComponent<IdleBehaviour>();
        ai.activeBehavior.actionRangeInterval = new MinMaxRange { rangeStart = 99, rangeEnd = 99 };
        ai.activeBehavior.emoji = Effect<EffectEmoji>("Zz");
        ai.emojiPosition = Child(go, "Emoji");
        return ai;
    }

    /// <summary>
    /// Builds the world, a player at x 20 and the biter, then a Duartz with every reference filled.
    /// Walls, bubbles and drain start inactive, the cover starts active, and the tongue and mouth
    /// colliders start disabled. Its Body child carries the life, with bite armor and destroy set
    /// to false.
    /// </summary>
    Duartz Boss(Achievement achievement = null)
    {
        World(achievement);
        var player = MakePlayer(20);
        MakeBiter();
        var go = Obj("Duartz");
        var d = go.AddComponent<Duartz>();
        d.player = player;
        d.algaeAnimator = d.animator = go.AddComponent<Animator>();
        d.shellDuration = 2;
        d.backgroundMusic = Clip("Boss Music");
        d.walls = Child(go, "Walls", false);
        d.cover = Child(go, "Cover");
        d.bubbles = Child(go, "Bubbles", false);
        d.drain = Child(go, "Drain", false);
        d.bossIntro = Intro(go);
        d.tongue = Child(go, "Tongue", true, 0, 5).transform;
        d.tongueColliders = new List<Collider2D> { Col(d.tongue.gameObject, 0.5f, false) };
        // Disabled at build; the first-hit test expects the encounter start to enable it.
        d.tongueColliders[0].enabled = false;
        d.outPosition = d.shellPosition = go.transform;
        var mouth = Child(go, "Mouth", true, 0, -5);
        d.mouthCollider = Col(mouth, 1, true);
        // Disabled at build; the second-phase test expects it enabled while the mouth is open and
        // disabled again after the spit.
        d.mouthCollider.enabled = false;
        d.consumer = mouth.AddComponent<Consumer>();
        d.attack = Child(go, "Teeth", true, 0, -5).AddComponent<Attack>();
        d.attack.attackType = DamageType.Bite;
        var body = Child(go, "Body");
        Col(body, 1, false);
        bossLife = body.AddComponent<ObstacleLife>();
        // With 12 points, the first hit leaves 11, and two more single hits leave 9, which shows
        // 9/12 on the bar and starts the second phase.
        bossLife.MaxLife = bossLife.Life = 12;
        bossLife.armorType = DamageType.Bite;
        bossLife.destroy = false;
        bossLife.obstacleDestroyedEffect = Effect<EffectParticle>("Rubble");
        d.pearlBody = Obj("Pearl", 0, 30).AddComponent<Rigidbody2D>();
        d.pearlPosition = d.pearlBody.transform;
        d.echinidaes = new List<Echinidae>();
        // Two kinematic urchins at x -10 and -11. With echinidaeFirstPhaseDrop at 1, the
        // second-phase test sees the first urchin freed and the second still kinematic.
        for (int i = 0; i < 2; i++)
        {
            var urchin = Obj("Urchin", -10 - i, 0).AddComponent<Echinidae>();
            urchin.body = urchin.gameObject.AddComponent<Rigidbody2D>();
            urchin.body.isKinematic = true;
            urchin.animator = urchin.gameObject.AddComponent<Animator>();
            d.echinidaes.Add(urchin);
        }
        d.echinidaeFirstPhaseDrop = 1;
        // Spawns from its own position every 0.5 s out of an inactive Fish prefab. The first test
        // finds a pooled fish active one interval after spawning starts.
        var spawner = d.creatureSpawner = Obj("Spawner", 0, 40).AddComponent<CreatureSpawner>();
        spawner.creaturesToSpawn = new List<GameObject> { Prefab("Fish", false, typeof(Rigidbody2D)) };
        spawner.spawnTransforms = new List<Transform> { spawner.transform };
        spawner.spawnInterval = 0.5f;
        // Left inactive and out of Up, so only the boss turns it on; spawnTime is 99.
        d.mineSpawner = Obj("Mines", 60, 0, null, false).AddComponent<MineSpawner>();
        d.mineSpawner.spawnTime = 99;
        // The inspector's wiring.
        bossLife.OnDamaged.AddListener(d.OnDamaged);
        bossLife.OnDestroyed.AddListener(_ => d.OnDeath());
        // UpdateLife on the intro is how the bar comes to read 9/12 in the second-phase test.
        d.onDuarteDamaged.AddListener(d.bossIntro.UpdateLife);
        d.consumer.OnConsumed.AddListener(d.OnConsume);
        // Up comes last, so the whole boss wakes together, after the player and the biter.
        Up();
        return d;
    }

    /// <summary>
    /// Starts the fight with one hit and waits 1.5 s. The first test shows that 0.9 + 0.5 s is
    /// enough for the intro to finish and the first phase to begin. Life is then 11.
    /// </summary>
    Duartz BossInFirstPhase(Achievement achievement = null)
    {
        var d = Boss(achievement);
        Hit(bossLife);
        Run(1.5f);
        return d;
    }

    /// <summary>
    /// Puts the player far off at x 150 and builds Viciouz on a CreatureAI at x, with its mouth
    /// trigger 3 units to the right. Spawn points at x 60, 80, 300 and 320 give the range check
    /// places to move to: from x 10 the nearest one toward the player is 80, and from x 420 it is
    /// 300.
    /// </summary>
    Viciouz Vic(float x, Achievement achievement = null)
    {
        World(achievement);
        MakePlayer(150);
        MakeBiter();
        var ai = AI("Viciouz", x);
        var go = ai.gameObject;
        Col(go, 1, false);
        var v = go.AddComponent<Viciouz>();
        v.ai = ai;
        v.animator = ai.animator;
        v.mouth = Col(Child(go, "Mouth", true, x + 3, 0), 0.5f, true);
        v.sleepObject = Child(go, "Sleep", false);
        v.viciouzObject = Child(go, "Body", false);
        v.encounterSFX = Clip("Boss");
        v.sleepingSFX = Clip("Sleep");
        // Both are 1 s. In the sleep test, the second Hit and Run(0.5) carry time past the sleep,
        // so Viciouz is awake again.
        v.sleepDuration = v.checkInterval = 1;
        v.bossIntro = Intro(go);
        v.leftWall = Obj("Edge").transform;
        v.spawnPositions = new[] { 60, 80, 300, 320 }.Select(px => Obj("Spawn", px).transform).ToList();
        vLife = go.AddComponent<ViciouzLife>();
        // 3 points, and each hit takes exactly one whatever its damage, as the sleep test shows
        // when a 5-point hit moves Life from 2 to 1.
        vLife.MaxLife = vLife.Life = 3;
        vLife.armorType = DamageType.Bite;
        vLife.OnDamaged.AddListener(_ => v.OnDamaged());
        vLife.OnDestroyed.AddListener(_ => v.EndEncounter());
        Up();
        return v;
    }

    /// <summary>
    /// Builds a kinematic quest wall with a solid radius-1 collider, which the caller still has to
    /// activate with Up. When events is true, gameManagerEvents is set and the wall is expected to
    /// unlock when the game pauses; the other wall stays locked.
    /// </summary>
    QuestWall Wall(bool events, float y)
    {
        var go = Obj("Wall", 0, y);
        var w = go.AddComponent<QuestWall>();
        w.body = go.AddComponent<Rigidbody2D>();
        w.body.isKinematic = true;
        Col(go, 1, false);
        w.gameManagerEvents = events;
        w.openEffects = Child(go, "Dust", false);
        w.crumbleSFX = Clip("Crumble");
        w.spriteRenderers = new List<SpriteRenderer> { go.AddComponent<SpriteRenderer>() };
        return w;
    }

    /// <summary>
    /// The PlayableDirector and the Tutorial share one object at the given step. The PauseTimeline
    /// is queued only when on is true; with false it stays inactive until the test turns it on.
    /// </summary>
    PauseTimeline Timeline(TutorialStep step, bool on)
    {
        var dir = Obj("Timeline").AddComponent<PlayableDirector>();
        var tut = dir.gameObject.AddComponent<Tutorial>();
        tut.playableDirector = dir;
        tut.state = step;
        var pause = Obj("Pause", 0, 0, null, on).AddComponent<PauseTimeline>();
        pause.playableDirector = dir;
        pause.tutorial = tut;
        Up();
        return pause;
    }

    // 1. Duartz

    [Fact]
    public void Duartz_FirstHitStartsEncounter_IntroThenFirstPhase()
    {
        // One hit starts the encounter at once: the walls turn on, the cover turns off, the tongue
        // collider turns on and the boss music is set. At 0.9 s the intro panel is up and spawning
        // is still off. After the 0.5 s bar fill the first phase has begun, and one spawn interval
        // later a pooled fish is out.
        var d = Boss();
        int phases = 0;
        d.OnFirstPhase.AddListener(() => phases++);
        Hit(bossLife);
        Assert.True(d.encounterStarted && d.walls.activeSelf && !d.cover.activeSelf && d.tongueColliders[0].enabled);
        Assert.Same(d.backgroundMusic, Music);
        Assert.Same(d.backgroundMusic, LevelManager.Instance.bossMusic);
        Run(0.9f);
        Assert.True(d.bossIntro.panel.activeSelf);
        Assert.False(d.creatureSpawner.isSpawning);
        Run(0.5f);
        Assert.Equal(1f, d.bossIntro.lifeBar.fillAmount);
        Assert.True(d.creatureSpawner.isSpawning && d.bubbles.activeSelf && d.animator.GetBool("IsOpen") && phases == 1);
        Run(0.5f);
        Assert.Contains(d.creatureSpawner.pools[0].pooledObjects, f => f.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Two more hits take Life from 11 to 9 and enter the second phase exactly once. The mouth
    /// swallows the rock within 0.3 s and one urchin falls, and the drain shows. About 2 s later
    /// the rock is spat toward the player at spitForce. The mines then appear without ticking, and
    /// after they go the first-phase state returns, with the tongue back about 2 s later.
    /// </summary>
    [Fact]
    public void Duartz_SecondPhaseOnce_ShellDropsUrchin_SpitsSwallowedAtPlayer_LaysMines()
    {
        var d = BossInFirstPhase();
        var rock = Body("Rock", 0, -20);
        int phases = 0;
        d.OnSecondPhase.AddListener(() => phases++);
        Hit(bossLife);
        Hit(bossLife);
        Assert.Equal((Phase.Second, 1), (d.currentPhase, phases));
        Assert.Equal(1, Logged("starting second phase"));
        Assert.Equal(9f / 12f, d.bossIntro.lifeBar.fillAmount, 3);
        Assert.True(!d.tongueColliders[0].enabled && !d.bubbles.activeSelf && !d.creatureSpawner.isSpawning && d.mouthCollider.enabled);
        rock.transform.position = d.mouthCollider.transform.position;
        Run(0.3f);
        Assert.False(rock.gameObject.activeSelf);
        Assert.Equal(new[] { rock }, d.consumer.consumedBodies);
        Assert.False(d.echinidaes[0].body.isKinematic);
        Run(0.3f);
        Assert.True(d.drain.activeSelf);
        Run(2);
        Assert.True(!d.drain.activeSelf && rock.gameObject.activeSelf && !d.mouthCollider.enabled && d.echinidaes[1].body.isKinematic);
        var aim = (Vector2)(d.player.transform.position - d.mouthCollider.transform.position).normalized;
        Assert.True(Vector2.Distance(rock.velocity, aim * d.spitForce) < 0.5f);
        Run(1);
        Assert.True(d.mineSpawner.gameObject.activeSelf && !d.mineSpawner.startTicking);
        Run(3);
        Assert.True(!d.mineSpawner.gameObject.activeSelf && d.creatureSpawner.isSpawning && d.bubbles.activeSelf);
        Assert.False(d.tongueColliders[0].enabled);
        Run(2.1f);
        Assert.True(d.tongueColliders[0].enabled);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// A single 6-point hit from 11 skips the second phase, so its log line never appears. A
    /// swallowed player ends at Life 2 and is spat straight up. The third phase's ticking mines go
    /// after about 5.5 s. A 20-point hit ends the fight, restores the level music and completes the
    /// one-step achievement.
    /// </summary>
    [Fact]
    public void Duartz_HitPastBothThresholds_ThirdPhase_SwallowedPlayerHurtAndSpatUp_TickingMines_ThenDeath()
    {
        var achievement = Ach(1);
        var d = BossInFirstPhase(achievement);
        int phases = 0;
        d.OnThirdPhase.AddListener(() => phases++);
        Hit(bossLife, 6);
        Assert.Equal((Phase.Third, 1), (d.currentPhase, phases));
        Assert.Equal(0, Logged("starting second phase"));
        d.player.transform.position = d.mouthCollider.transform.position;
        Run(0.1f);
        Assert.False(d.player.gameObject.activeSelf);
        Assert.Equal(2f, d.player.playerLife.Life);
        Run(2.8f);
        Assert.True(d.player.gameObject.activeSelf);
        Assert.True(Vector2.Distance(d.player.cRigidBody2D.velocity, Vector2.up * d.spitForce) < 0.5f);
        Run(1.5f);
        Assert.True(d.mineSpawner.gameObject.activeSelf && d.mineSpawner.startTicking);
        Run(5.2f);
        Assert.True(d.mineSpawner.gameObject.activeSelf);
        Run(0.3f);
        Assert.True(!d.mineSpawner.gameObject.activeSelf && d.creatureSpawner.isSpawning);
        Hit(bossLife, 20);
        Assert.True(d.encounterEnded && !d.bubbles.activeSelf && !d.creatureSpawner.isSpawning);
        Assert.Same(LevelManager.Instance.levelMusic, Music);
        Assert.Null(LevelManager.Instance.bossMusic);
        Assert.True(achievement.IsCompleted());
        Assert.Empty(Host.Exceptions);
    }

    // 2. Viciouz

    [Theory]
    [InlineData(10, 80)] // left of the far player
    [InlineData(420, 300)] // right of it
    [InlineData(140, 140)] // within maxRange
    public void Viciouz_StartEncounterOnce_MusicIntro_RangeCheckMovesNearerFarPlayer(float x, float expected)
    {
        // The second StartEncounter call changes nothing, since the trigger is set only once.
        // After 1.1 s the range check has moved Viciouz to the expected spawn point, or left it at
        // 140 when that is within range of the player at 150.
        var v = Vic(x);
        v.StartEncounter();
        v.StartEncounter();
        Assert.True(v.viciouzObject.activeSelf);
        Assert.Same(v.encounterSFX, Music);
        Assert.Same(v.encounterSFX, LevelManager.Instance.bossMusic);
        Assert.Equal(1, v.animator.triggersSet.Count(t => t == "StartEncounter"));
        Run(0.9f);
        Assert.True(v.bossIntro.panel.activeSelf);
        Run(0.2f);
        Assert.Equal(expected, v.transform.position.x);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// The bite takes Life from 3 to 2 and puts Viciouz to sleep with its mouth off and sleep music
    /// playing, and a spin attack leaves Life at 2. Once awake, the encounter music is back.
    /// </summary>
    [Fact]
    public void Viciouz_HitSleepsForSleepDuration_LifeOneAHit_DestroyedAndEndedOnce()
    {
        var a = Ach(5);
        var v = Vic(10, a);
        int destroyed = 0;
        vLife.OnDestroyed.AddListener(_ => destroyed++);
        v.StartEncounter();
        Hit(v);
        Assert.Equal(2f, vLife.Life);
        Assert.True(v.isSleeping && v.ai.actionLocked && v.sleepObject.activeSelf && !v.mouth.enabled);
        Assert.Same(v.sleepingSFX, Music);
        biter.attackType = DamageType.Spin;
        Hit(v);
        biter.attackType = DamageType.Bite;
        Assert.Equal(2f, vLife.Life);
        Run(0.5f);
        Assert.False(v.isSleeping || v.ai.actionLocked || v.sleepObject.activeSelf || !v.mouth.enabled);
        Assert.Same(v.encounterSFX, Music);
        Hit(v, 5);
        Assert.Equal(1f, vLife.Life);
        Run(1);
        Hit(v);
        // Called again by hand after the killing hit, so the assertions show that a second destroy
        // and a second end are ignored.
        vLife.Destroyed(biter);
        v.EndEncounter();
        Assert.Equal(1, destroyed);
        Assert.Equal(1, v.animator.triggersSet.Count(t => t == "EndEncounter"));
        Assert.Equal(1, AchievementManager.achievementMap[a.key].progress.progress);
        Assert.Same(LevelManager.Instance.levelMusic, Music);
        Assert.Null(LevelManager.Instance.bossMusic);
        Assert.Equal(0f, v.bossIntro.lifeBar.fillAmount);
        Run(1.5f);
        Assert.True(v.encounterEnded && v.sleepObject.activeSelf && !v.mouth.enabled && !v.bossIntro.panel.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    // 3. Ending

    [Fact]
    public void Ending_StartEndingOnce_ActiveOutroCameraOnPair_BabiesEveryThreeSeconds()
    {
        // StartEnding is called twice while paused. It must set the game active, play the outro
        // music, unlock Love, wake Hungry Fin and hide the player. By 5.1 s the camera sits at x
        // 15, midway between Love at 10 and Hungry Fin at 20, and the Outro Panel is shown.
        World();
        var p = MakePlayer(0);
        var e = Obj("Ending").AddComponent<Ending>();
        e.love = AI("Love", 10);
        e.love.actionLocked = true;
        e.hungryFin = AI("Hungry Fin", 20, false);
        e.cam = Camera.main.GetComponent<ProCamera2D>();
        e.outroMusic = Clip("Outro");
        e.hungryBaby = Prefab("Hungry Baby", true);
        e.loveBaby = Prefab("Love Baby", true);
        e.spawnCount = 2;
        Up();
        GameManager.State = GameState.Paused;
        e.StartEnding();
        e.StartEnding();
        Assert.Equal(GameState.Active, GameManager.State);
        Assert.Same(e.outroMusic, Music);
        Assert.True(!e.love.actionLocked && e.hungryFin.gameObject.activeSelf && !p.gameObject.activeSelf);
        Run(5.1f);
        Assert.Equal(new Vector3(15, 0, 0), e.cam.transform.position);
        Assert.Contains("Outro Panel", UIManager.shownElements);
        var counts = new List<int>();
        // Checks at 5.1, 8.1, 11.1 and 14.1 s: the hungry and love baby counts match each time,
        // one pair comes every 3 s up to spawnCount 2, which gives 0, 1, 2, 2. The first 0 shows
        // that the active prefabs themselves are not counted.
        for (int i = 0; i < 4; i++, Run(3))
        {
            Assert.Equal(Count("Hungry Baby"), Count("Love Baby"));
            counts.Add(Count("Love Baby"));
        }
        Assert.Equal(new[] { 0, 1, 2, 2 }, counts);
        Assert.Empty(Host.Exceptions);
    }

    // 4. Dialog

    [Fact]
    public void Dialog_AfterReadyTouchPlaysBubblesInTurnLocked_ThenGivesControlBack()
    {
        // A touch before SetReady starts nothing. After SetReady, a touch locks both sides, hides
        // the mark and shows the Dialog panel. The bubbles then play one per second in list order.
        // When the last one ends, control returns, the Controls Panel shows, and a further touch
        // starts nothing because delivered is set.
        World();
        var p = MakePlayer(-10);
        var ai = AI("Friend", 0);
        var go = ai.gameObject;
        Col(go, 1, true);
        var dlg = go.AddComponent<Dialog>();
        dlg.ai = ai;
        dlg.bubbleDuration = 1;
        dlg.bubblePosition = go.transform;
        dlg.exclamationMark = Child(go, "Mark", false);
        var bubbles = new[] { Child(go, "A", false), Child(go, "B", false), Child(go, "C", false) };
        dlg.bubbleExpressions = bubbles.Select(b => b.AddComponent<BubbleExpression>()).ToList();
        // The chained assignment makes B the player's bubble, which triggers the player's Talk,
        // and C the special one, which triggers Happy. A is a plain bubble of the friend.
        dlg.bubbleExpressions[1].isPlayerBubble = dlg.bubbleExpressions[2].specialExpression = true;
        Up();
        Touch(p, ai);
        Assert.False(ai.actionLocked);
        dlg.SetReady();
        Assert.True(dlg.exclamationMark.activeSelf);
        Touch(p, ai);
        Assert.True(ai.actionLocked && !p.inputController.enabled && !dlg.exclamationMark.activeSelf);
        Assert.Contains("Dialog", UIManager.shownElements);
        Run(1.2f);
        Assert.Equal(new[] { true, false, false }, bubbles.Select(b => b.activeSelf));
        Assert.Equal(new[] { "Talk" }, ai.animator.triggersSet);
        Run(1);
        Assert.True(bubbles[1].activeSelf);
        Assert.Contains("Talk", p.animator.triggersSet);
        Run(1);
        Assert.Equal(new[] { "Talk", "Happy" }, ai.animator.triggersSet);
        Run(1);
        Assert.True(dlg.delivered && !ai.actionLocked && p.inputController.enabled);
        Assert.Contains("Controls Panel", UIManager.shownElements);
        Assert.DoesNotContain("Dialog", UIManager.shownElements);
        Touch(p, ai);
        Assert.False(ai.actionLocked);
        Assert.Empty(Host.Exceptions);
    }

    // 5. Clam and pearl

    [Fact]
    public void Clam_OnlyThePearlEntering_StopsAndMovesIntoIt()
    {
        // The clam is queued by Obj and woken by the first Body call's Up. Its trigger ignores the
        // rock falling through. Only the body tagged Pearl sets Has Pearl, is made kinematic and
        // stopped, and about 1.1 s later sits at the Slot child, 0.5 above the clam.
        var clam = Obj("Clam");
        Col(clam, 1, true);
        var cb = clam.AddComponent<ClamBehaviour>();
        cb.animator = clam.AddComponent<Animator>();
        cb.pearlTransform = Child(clam, "Slot", true, 0, 0.5f).transform;
        Rigidbody2D rock = Body("Rock", 0, 5), pearl = Body("Pearl", -5, 0, "Pearl");
        rock.velocity = new Vector2(0, -10);
        Run(0.5f);
        Assert.Empty(cb.animator.triggersSet);
        pearl.velocity = new Vector2(10, 0);
        Run(0.5f);
        Assert.Equal(new[] { "Has Pearl" }, cb.animator.triggersSet);
        Assert.True(pearl.isKinematic && pearl.velocity == Vector2.zero);
        Run(1.1f);
        Assert.Equal(cb.pearlTransform.position, pearl.transform.position);
    }

    /// <summary>
    /// The player at x -7 glides right at 10, with drag 0, into the pearl at 0. Once the pearl is
    /// attached, its collider is off, grabbing is set and movementSpeed reads 10. At a speed of 30
    /// the pearl comes off within 0.05 s with velocity (15, 0), movementSpeed returns to 60, and it
    /// does not reattach.
    /// </summary>
    [Fact]
    public void PearlAttach_AttachesToTouchingPlayer_ComesOffAboveMaxVelocity()
    {
        World();
        var p = MakePlayer(-7);
        var pearl = Body("Pearl", 0, 0, "Pearl");
        var pa = pearl.gameObject.AddComponent<PearlAttach>();
        pa.cRigidBody2D = pearl;
        pa.pearlCollider = pearl.GetComponent<CircleCollider2D>();
        p.cRigidBody2D.velocity = new Vector2(10, 0);
        Run(0.8f);
        Assert.Same(p, pa.player);
        Assert.True(!pa.pearlCollider.enabled && p.animator.GetBool("IsGrabbing"));
        Assert.Equal(10f, p.movementSpeed.GetValue());
        Run(0.5f);
        Assert.Equal(p.transform.position, pearl.transform.position);
        p.cRigidBody2D.velocity = new Vector2(30, 0);
        Run(0.05f);
        Assert.Null(pa.player);
        Assert.Equal(new Vector2(15, 0), pearl.velocity);
        Assert.Equal(60f, p.movementSpeed.GetValue());
        Assert.True(!p.animator.GetBool("IsGrabbing") && pa.pearlCollider.enabled);
        Run(0.3f);
        Assert.Null(pa.player);
    }

    // 6. Quest wall

    [Fact]
    public void QuestWall_UnlockedOnPause_ShowsItself_CrumblesOnceOnTouch()
    {
        World();
        var p = MakePlayer(-5);
        QuestWall wall = Wall(true, 0), other = Wall(false, 20);
        int opened = 0;
        wall.OnQuestWallOpened.AddListener(() => opened++);
        // Wall queued both walls without activating them; this Up wakes them.
        Up();
        Run(0.1f);
        // The first touch, before any pause, leaves the wall kinematic.
        Touch(p, wall);
        Assert.True(wall.body.isKinematic);
        GameManager.State = GameState.Paused;
        Assert.True(!wall.isLocked && other.isLocked);
        Run(0.1f);
        Assert.Equal(wall.transform.position, Camera.main.transform.position);
        GameManager.State = GameState.Active;
        // About 2 s after play resumes, the camera is back on the player. The two touches that
        // follow open the wall once, freeing the body, showing the dust and playing the crumble
        // sound.
        Run(2.1f);
        Assert.Equal(p.transform.position, Camera.main.transform.position);
        Touch(p, wall);
        Touch(p, wall);
        Assert.Equal(1, opened);
        Assert.True(!wall.body.isKinematic && wall.openEffects.activeSelf);
        Assert.Contains(wall.crumbleSFX, SoundManager.Instance.sfxSource.oneShots);
        Assert.Empty(Host.Exceptions);
    }

    // 7. Tutorial timeline

    [Fact]
    public void PauseTimeline_EachActivationCounts_PausesAtTheStep_NextStepResumes()
    {
        // With the tutorial at Eat, the first activation of the pause object leaves the director
        // playing and the second pauses it. While paused, the timeline time holds for 0.5 s, and
        // NextStep moves the tutorial to Grow and lets the timeline run again.
        var pause = Timeline(TutorialStep.Eat, false);
        var dir = pause.playableDirector;
        Run(0.2f);
        pause.gameObject.SetActive(true);
        Assert.Equal(PlayState.Playing, dir.state);
        pause.gameObject.SetActive(false);
        pause.gameObject.SetActive(true);
        Assert.Equal(PlayState.Paused, dir.state);
        double time = dir.time;
        Run(0.5f);
        Assert.Equal(time, dir.time);
        pause.tutorial.NextStep();
        Assert.Equal(TutorialStep.Grow, pause.tutorial.state);
        Run(0.1f);
        Assert.True(dir.time > time);
    }

    [Fact]
    public void PauseTimeline_AtTheTimelineStart_DoesNotPause()
    {
        // Made active at build, so Up activates it once; timelineProgress is then 1, and at the
        // Start step the director keeps playing.
        var pause = Timeline(TutorialStep.Start, true);
        Assert.Equal(1, pause.timelineProgress);
        Assert.Equal(PlayState.Playing, pause.playableDirector.state);
    }
}
