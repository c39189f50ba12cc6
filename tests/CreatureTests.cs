/*
 * Tests the creature AI, off-screen resting and respawn, spawners and object pools, mines,
 * shields, obstacles, urchins and moving platforms by driving a simulated engine frame by frame.
 * Small static builders create GameObjects inactive and wire their components; the On helpers then
 * activate them, so components only wake once fully configured. Each test advances time with Run
 * and then checks state, animator triggers, pool contents, logs and velocities, usually ending
 * with no exceptions recorded by Host. The engine host is static and shared, so the base class
 * resets it around every test.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static SolveTec.Scenes;

namespace SolveTec.Tests;

/// <summary>
/// Inherits the reset engine, the empty save and the Run time step from EngineTest, so each test
/// starts from the same world.
/// </summary>
public class CreatureTests : EngineTest
{
    // Builders leave objects inactive; the test activates them as a scene load would.

    static GameObject Obj(string name, string layer, float x, float y = 0, bool body = false)
    {
        var go = new GameObject(name);
        // Inactive objects do not run Awake or OnEnable for components added to them, so every
        // field set before activation is in place when the component wakes.
        go.SetActive(false);
        // A null layer keeps the default layer; prefabs, triggers and plain markers are built this
        // way.
        if (layer != null) go.layer = LayerMask.NameToLayer(layer);
        go.transform.position = new Vector3(x, y);
        // Every built object gets a collider, so it can take part in triggers, contacts and
        // line-of-sight checks.
        go.AddComponent<CircleCollider2D>();
        if (body) go.AddComponent<Rigidbody2D>();
        return go;
    }

    static T On<T>(GameObject go) where T : Component
    {
        // Activation wakes the object's components; the first component of type T is returned.
        go.SetActive(true);
        return go.GetComponent<T>();
    }

    /// <summary>
    /// Lets a builder pass back the component it configured; this activates that component's whole
    /// GameObject.
    /// </summary>
    static T On<T>(T c) where T : Component => On<T>(c.gameObject);

    // Faces +x, acts every 0.5 s, sees 90 degrees up to 8 (+2 for its scale).
    static CreatureAI Fish(float x = 0, bool seek = true, bool flee = true, float speed = 1)
    {
        var go = Obj("fish", "Creature", x);
        var ai = NewCreature(go, 8, speed);
        // With identity rotation transform.right is +x, which the tests on "behind", turning and
        // flipping rely on.
        go.transform.rotation = Quaternion.identity;
        // A behaviour is only assigned when asked for, so a fish can be built that has no Seeking
        // or Fleeing behaviour at all.
        if (seek) ai.seekingBehavior = Behaviour<SeekingBehaviour>(go);
        if (flee) ai.fleeingBehavior = Behaviour<FleeingBehaviour>(go);
        return ai;
    }

    // Parks at its spawn point when idle and unseen for over 0.8 s.
    static CreatureAI RestingFish(bool spriteMesh = true)
    {
        // With neither behaviour the fish stays Idle, which the resting tests require.
        var ai = Fish(seek: false, flee: false, speed: 50);
        ai.deActivateCreature = true;
        ai.deActivationTime = 0.8f;
        ai.cSkinnedMeshRenderer = ai.gameObject.AddComponent<SkinnedMeshRenderer>();
        // Without the sprite mesh the later test expects no spawn point to appear and the fish to
        // stay active.
        if (spriteMesh)
        {
            ai.cSpriteMeshInstace = ai.gameObject.AddComponent<Anima2D.SpriteMeshInstance>();
            ai.cSpriteMeshInstace.spriteMesh = ScriptableObject.CreateInstance<Anima2D.SpriteMesh>();
        }
        // Unlike Fish, this builder returns an already active creature.
        return On(ai);
    }

    static Creature Player(float x, float y)
    {
        var go = Obj("player", "Player", x, y);
        go.AddComponent<Creature>();
        return On<Creature>(go);
    }

    static Camera Cam(float x, float y)
    {
        // The MainCamera tag lets Camera.main find it; z of -10 puts it in front of the z = 0
        // plane the objects sit on.
        var go = new GameObject("camera") { tag = "MainCamera" };
        go.transform.position = new Vector3(x, y, -10);
        return go.AddComponent<Camera>();
    }

    static T Effect<T>(string key) where T : Effect
    {
        var go = new GameObject(key);
        // Kept inactive, like the other builders, until something plays the effect.
        go.SetActive(false);
        // Particles counts pooled instances whose ParticleSystem is playing, so each effect
        // carries one.
        go.AddComponent<ParticleSystem>();
        var e = go.AddComponent<T>();
        e.cgName = key;
        // Label effects need a text and a sprite renderer; the mine test reads the timer numbers
        // from label.text.
        if (e is EffectLabel l)
        {
            l.label = go.AddComponent<TMPro.TextMeshPro>();
            l.spriteRenderer = go.AddComponent<SpriteRenderer>();
        }
        return e;
    }

    static GameObject Prefab(string name, bool active = false)
    {
        var go = Obj(name, null, 0, 0, true);
        // Host.MakePrefab registers the object as a prefab; the active flag decides whether
        // instances made from it start active, as the pearls do.
        Host.MakePrefab(go);
        go.SetActive(active);
        return go;
    }

    // A trigger on a kinematic body.
    static GameObject Trigger(string name, float x)
    {
        var go = Obj(name, null, x, 0, true);
        // Trigger callbacks need a Rigidbody2D; making it kinematic keeps physics from pushing the
        // trigger while it still reports contacts.
        go.GetComponent<Rigidbody2D>().isKinematic = true;
        go.GetComponent<CircleCollider2D>().isTrigger = true;
        return go;
    }

    static Attack Bite(float damage)
    {
        // The bite waits at x = -50, away from everything, until a test moves it onto a target.
        var go = Trigger("bite", -50);
        var a = go.AddComponent<Attack>();
        a.damage = damage;
        a.attackType = DamageType.Bite;
        return On<Attack>(go);
    }

    static void Touch(Component mover, Component target)
    {
        // Touch moves onto the target and runs 0.05 s so the enter is seen, then moves back and
        // runs again so the exit is seen; a later Touch can then hit the same target again.
        mover.transform.position = target.transform.position;
        Run(0.05f);
        mover.transform.position = new Vector3(-50, 0);
        Run(0.05f);
    }

    static ObstacleLife Rock(string layer, float x, float life)
    {
        var go = Obj("rock", layer, x);
        var r = go.AddComponent<ObstacleLife>();
        // Life starts full at MaxLife; the armour type matches the Bite attack type used by the
        // bites.
        r.MaxLife = r.Life = life;
        r.armorType = DamageType.Bite;
        r.obstacleDestroyedEffect = Effect<EffectParticle>("rockFx");
        return r;
    }

    /// <summary>
    /// Returns 0 when the effect never built its pool, that is, when it was never played.
    /// </summary>
    static int Particles(Effect fx) => fx.pool == null ? 0 : fx.pool.pooledObjects.Count(o => o.activeSelf && o.GetComponent<ParticleSystem>().isPlaying);

    // ---- 1. Creature AI ----

    [Theory]
    [InlineData(true, CreatureState.Seeking, 1)]
    [InlineData(false, CreatureState.Fleeing, -1)]
    public void FishChasesOrFleesThePlayerItSees(bool canSeek, CreatureState expected, int turn)
    {
        // The emoji is given only to the behaviour the fish should pick, so the single pooled
        // emoji proves which state began.
        var ai = Fish(seek: canSeek);
        var emoji = Effect<EffectEmoji>("emoji");
        (canSeek ? ai.seekingBehavior : ai.fleeingBehavior).emoji = emoji;
        ai.emojiPosition = ai.gameObject;
        On(ai);
        // The player at (5, 1) is in front of the fish, inside its 90 degree view and its radius
        // of 10.
        var player = Player(5, 1);

        // 0.6 s covers the first 0.5 s action tick.
        Run(0.6f);
        Assert.Equal(expected, ai.GetState());
        Assert.Same(player, ai.targetCreature);
        var shown = emoji.pool.pooledObjects.Single(); // the state's emoji, over the fish
        Assert.True(shown.activeSelf);
        Assert.Same(ai.gameObject, shown.GetComponent<EffectEmoji>().linkedObject);

        Run(0.5f);
        // One more tick starts the swim; the turn sign is +1 toward the player when seeking and -1
        // away when fleeing.
        Assert.Equal(turn, System.Math.Sign(ai.cRigidBody2D.angularVelocity));
        Assert.Contains("Swim", ai.animator.triggersSet);
        Assert.Empty(Host.Exceptions);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void IdleFishTurnsBackAtAnObstacleUnlessLocked(bool locked)
    {
        var ai = Fish();
        ai.actionLocked = locked;
        // The rock at x = 3 lies inside the view, ahead of the fish.
        On(Rock("Obstacle", 3, 1));
        On(ai);

        Run(0.6f);
        // An unlocked fish turns back, so right.x becomes negative and its y scale flips; a locked
        // one keeps both positive.
        Assert.Equal(locked, ai.transform.right.x > 0);
        Assert.Equal(locked, ai.transform.localScale.y > 0);
        Assert.Equal(!locked, ai.animator.triggersSet.Contains("Swim"));
    }

    [Theory]
    [InlineData(-5, false)] // behind it
    [InlineData(11, false)] // beyond view radius 8 + 2
    [InlineData(5, true)]   // a wall on the line of sight
    public void FishIgnoresPlayerOutOfViewOrBehindAWall(float x, bool wall)
    {
        var ai = Fish();
        if (wall) On(Rock("Obstacle", 2.5f, 1));
        On(ai);
        var player = Player(x, 0);

        // Checked directly before any tick, then again through the state after one.
        Assert.DoesNotContain(ai.GetVisibleTargets(), t => t == player.transform);
        Run(0.6f);
        Assert.Equal(CreatureState.Idle, ai.GetState());
        Assert.Null(ai.targetCreature);
    }

    [Fact]
    public void SetStateRefusesAStateWithoutBehaviourOrTarget()
    {
        // Without either behaviour the fish can only be Idle.
        var ai = On(Fish(seek: false, flee: false));
        var player = Player(5, 0);

        Run(0.6f);
        Assert.Equal(CreatureState.Idle, ai.GetState());
        Assert.Contains("Swim", ai.animator.triggersSet);
        // Having a target is not enough without a fleeing behaviour.
        Assert.False(ai.SetState(CreatureState.Fleeing, player));

        ai.fleeingBehavior = Behaviour<FleeingBehaviour>(ai.gameObject);
        // With a behaviour but no target the call still fails and the state stays Idle.
        Assert.False(ai.SetState(CreatureState.Fleeing));
        Assert.Equal(CreatureState.Idle, ai.GetState());
        // Both present: the state is set and its behaviour becomes the active one.
        Assert.True(ai.SetState(CreatureState.Fleeing, player));
        Assert.Same(ai.fleeingBehavior, ai.activeBehavior);
    }

    [Theory]
    [InlineData(true, false)]  // seeker: the player swims out of its view radius
    [InlineData(false, true)]  // fleer: the player is destroyed
    public void FishGoesIdleOnceItsTargetIsLost(bool canSeek, bool destroyed)
    {
        var ai = On(Fish(seek: canSeek));
        var player = Player(5, 1);
        Run(0.6f);
        Assert.NotEqual(CreatureState.Idle, ai.GetState());

        // The seeker case moves the player to x = 30, well past the view radius of 10.
        if (destroyed) Object.Destroy(player.gameObject);
        else player.transform.position = new Vector3(30, 0);
        Run(0.5f);
        Assert.Equal(CreatureState.Idle, ai.GetState());
        Assert.Null(ai.targetCreature);
        Assert.Empty(Host.Exceptions);
    }

    // ---- 2. Off-screen rest and respawn ----

    [Fact]
    public void UnseenIdleFishRestsAtItsSpawnPointAndWakesWhenItComesIntoView()
    {
        // The camera at (100, 100) leaves the fish at the origin off screen.
        var cam = Cam(100, 100);
        var ai = RestingFish();
        // 1.1 s is past the 0.8 s deactivation time.
        Run(1.1f);

        Assert.False(ai.gameObject.activeSelf);
        Vector3 parked = ai.spawnPoint.transform.position;
        Assert.Equal(ai.transform.position, parked);
        Assert.True(parked.x > 0);

        int swims = ai.animator.triggersSet.Count;
        // Centring the camera on the parked spot brings the fish into view.
        cam.transform.position = new Vector3(parked.x, parked.y, -10);
        Run(0.05f);
        Assert.True(ai.gameObject.activeSelf);
        // Waking sets at least one more animator trigger.
        Assert.True(ai.animator.triggersSet.Count > swims);
        Run(1.1f);
        // Seen by the camera, it stays active past the deactivation time.
        Assert.True(ai.gameObject.activeSelf); // in view now
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void UnseenIdleFishWithoutASpawnPointStaysOut()
    {
        Cam(100, 100);
        var ai = RestingFish(spriteMesh: false);
        Run(1.1f);
        Assert.Null(ai.spawnPoint);
        Assert.True(ai.gameObject.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ChasingFishDoesNotRest()
    {
        Cam(100, 100);
        var ai = RestingFish();
        // Adding a seeking behaviour and a player in view keeps the fish busy, so it never counts
        // as idle.
        ai.seekingBehavior = Behaviour<SeekingBehaviour>(ai.gameObject);
        Player(5, 1);
        Run(1.1f);
        Assert.Equal(CreatureState.Seeking, ai.GetState());
        Assert.True(ai.gameObject.activeSelf);
    }

    [Fact]
    public void SpawnRangeWakesTheCreatureOfASpawnPointItReaches()
    {
        // Not activated, as a creature placed inactive in the scene.
        var ai = Fish(5); // placed inactive in the scene
        var point = Obj("point", null, 5).AddComponent<SpawnPoint>();
        point.ai = ai;
        // A second point, 0.3 above, with no creature assigned.
        var empty = Obj("empty", null, 5, 0.3f).AddComponent<SpawnPoint>();
        On(point);
        On(empty);
        // The range starts at x = -20, out of reach of both points.
        var range = Trigger("range", -20);
        range.AddComponent<SpawnRange>();
        range.SetActive(true);
        Run(0.05f);
        // The fish stays inactive until the range arrives.
        Assert.False(ai.gameObject.activeSelf);

        range.transform.position = new Vector3(5, 0);
        Run(0.05f);
        Assert.True(ai.gameObject.activeSelf);
        Assert.Contains("Swim", ai.animator.triggersSet);
        Assert.True(empty == null); // a point with no creature removes itself
        Assert.Empty(Host.Exceptions);
    }

    // ---- 3. Spawners and pools ----

    static CreatureSpawner Spawner(float duration, bool onStart)
    {
        var go = new GameObject("spawner");
        go.SetActive(false);
        var s = go.AddComponent<CreatureSpawner>();
        // One prefab, two spawn points at x = -2 and x = 2, and a target above at (0, 10).
        s.creaturesToSpawn.Add(Prefab("crab"));
        s.spawnTransforms.Add(Obj("left", null, -2).transform);
        s.spawnTransforms.Add(Obj("right", null, 2).transform);
        s.target = Obj("target", null, 0, 10).transform;
        s.spawnInterval = 0.5f;
        s.spawnDuration = duration;
        s.spawnOnStart = onStart;
        // A range from 3 to 3 fixes the launch speed at exactly 3.
        s.spawnForce = new MinMaxRange { rangeStart = 3, rangeEnd = 3 };
        go.SetActive(true);
        return s;
    }

    [Fact]
    public void SpawnerLaunchesPooledCreaturesEachIntervalUntilItsDuration()
    {
        var s = Spawner(1.2f, true);
        Run(0.02f);
        // With spawnOnStart the first creature is launched in the first frame.
        var first = s.pools.Single().pooledObjects.Single();
        Assert.True(first.activeSelf);
        Vector2 v = first.GetComponent<Rigidbody2D>().velocity;
        Assert.Equal(3f, v.magnitude, 3);
        Assert.True(Vector2.Angle(v, new Vector2(2, 10)) < 1f); // toward the target from (-2, 0)

        Run(3);
        // Spawns at 0, 0.5 and 1.0 s; the wait after the third passes 1.2 s.
        Assert.Equal(3, s.pools[0].pooledObjects.Count(o => o.activeSelf));
        Assert.False(s.isSpawning);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void StopSpawningEndsAnEndlessSpawnerAndSpawnRandomCreatureUsesAPool()
    {
        var s = Spawner(0, false);
        Run(0.02f);
        // spawnOnStart false: nothing is spawned until StartSpawning.
        Assert.Empty(s.pools[0].pooledObjects);
        s.StartSpawning();
        // Spawns at 0, 0.5 and 1.0 s give three pooled creatures.
        Run(1.2f);
        s.StopSpawning();
        Run(2);
        Assert.Equal(3, s.pools[0].pooledObjects.Count);

        s.transform.position = new Vector3(7, 1);
        // All three pooled creatures are active, so the pool grows to four; the new one appears at
        // the spawner's own position.
        s.SpawnRandomCreature();
        var last = s.pools[0].pooledObjects.Last();
        Assert.Equal(4, s.pools[0].pooledObjects.Count);
        Assert.True(last.activeSelf);
        Assert.Equal(new Vector3(7, 1), last.transform.position);
    }

    [Fact]
    public void SpawnerWithNoSpawnPointEndsInsteadOfSpinning()
    {
        var s = Spawner(0, false);
        s.spawnTransforms.Clear();
        Run(0.02f);
        // Run on a worker with a 5 s wait, so a spinning spawn loop fails the assertion instead of
        // hanging the run.
        var start = System.Threading.Tasks.Task.Run(s.StartSpawning);
        Assert.True(start.Wait(5000));
        Assert.Empty(s.pools[0].pooledObjects);
    }

    [Fact]
    public void PoolHandsOutInactiveObjectsGrowsWhenAllowedElseNull()
    {
        var prefab = Prefab("shell");
        // A pool that may not grow and holds nothing hands out null, as does a pool without a
        // prefab.
        Assert.Null(ObjectPooler.CreatePool(prefab, "fixed", null, false).GetPooledObject());
        Assert.Null(ObjectPooler.CreatePool(null, "empty").GetPooledObject());

        var pool = ObjectPooler.CreatePool(prefab, "grow");
        // A second CreatePool under the same name returns the existing pool and ignores the new
        // prefab.
        Assert.Same(pool, ObjectPooler.CreatePool(Prefab("other"), "grow", null, false));
        var a = pool.GetPooledObject();
        Assert.False(a.activeSelf);
        // An inactive object is handed out again until someone activates it.
        Assert.Same(a, pool.GetPooledObject());
        a.SetActive(true);
        var b = pool.GetPooledObject();
        Assert.NotSame(a, b);
        Object.Destroy(b);
        // The destroyed entry is skipped: a new object is made, not the destroyed one nor the
        // active one.
        var c = pool.GetPooledObject();
        Assert.True(c != null && c != a);
        Assert.Equal(3, pool.pooledObjects.Count); // the destroyed one stays listed
    }

    // ---- 4. Mines ----

    static MineLife Mine(float x, float life)
    {
        var go = Obj("mine", null, x, 0, true);
        var m = go.AddComponent<MineLife>();
        m.MaxLife = life;
        m.spriteRenderer = go.AddComponent<SpriteRenderer>();
        m.audioSource = go.AddComponent<AudioSource>();
        // A one-second clip gives the tick sound something to play, so isPlaying can be checked.
        m.audioSource.clip = AudioClip.Create("tick", 44100, 1, 44100, false);
        m.explosionEffect = Effect<EffectParticle>("boom");
        m.timerEffect = Effect<EffectLabel>("timer");
        // The blast attack sits on a child object, dealing 2 within a radius of 5.
        var blast = new GameObject("blast");
        blast.transform.SetParent(go.transform);
        m.attack = blast.AddComponent<Attack>();
        m.attack.damage = 2;
        m.explosionRadius = 5;
        return m;
    }

    [Fact]
    public void HitMineCountsDownThenExplodesDamagingThroughArmourAndPushing()
    {
        var mine = On(Mine(0, 3));
        // The rock at x = 2 and the body at y = 3 are within the radius of 5; the far body at y =
        // 8 is not.
        var rock = Rock("Obstacle", 2, 10);
        rock.armorType = 0;
        On(rock);
        var body = On<Rigidbody2D>(Obj("body", "Creature", 0, 3, true));
        var far = On<Rigidbody2D>(Obj("far", "Creature", 0, 8, true));
        var bite = Bite(1);

        Touch(bite, mine);
        var labels = mine.timerEffect.pool.pooledObjects;
        // A bite of 1 on a mine of life 3 shows "2" at once.
        Assert.Equal("2", labels.Single().GetComponent<EffectLabel>().label.text);
        Assert.True(mine.audioSource.isPlaying);
        Run(0.2f);
        Assert.True(mine.spriteRenderer.color.g < 0.9f); // blinks red

        Touch(bite, mine); // hits while ticking do not restart it
        Run(0.8f);
        // One label per second, "2" then "1"; the second hit added none of its own.
        Assert.Equal(new[] { "2", "1" }, labels.Select(l => l.GetComponent<EffectLabel>().label.text));
        Assert.Equal(10, rock.Life);

        Run(1);
        // A destroyed Unity object compares equal to null, yet its managed fields stay readable,
        // so the effect can still be checked.
        Assert.True(mine == null);
        Assert.Equal(1, Particles(mine.explosionEffect));
        Assert.Equal(10 - (1 + 2), rock.Life); // the hitter's damage plus the mine's
        Assert.Equal(new Vector2(0, 3 * 11), body.velocity);
        Assert.Equal(Vector2.zero, far.velocity);
        Assert.Empty(Host.Exceptions);
    }

    [Theory]
    [InlineData(false, 2)] // one each second, from the first second on
    [InlineData(true, 3)]  // one at once, then the next when the last explodes
    public void MineSpawnerLaunchesMinesOnItsIntervalOrOneAfterAnother(bool onlyOne, int launched)
    {
        // The prefab's life of 9 is not what matters here: the spawner's mineLife of 2 is.
        var prefab = Host.MakePrefab(Mine(0, 9).gameObject);
        prefab.SetActive(true);
        var go = new GameObject("mineSpawner");
        go.SetActive(false);
        var sp = go.AddComponent<MineSpawner>();
        sp.mine = prefab;
        sp.spawnTime = 1;
        sp.mineLife = 2;
        sp.onlyOneActiveMine = onlyOne;
        sp.force = new MinMaxRange { rangeStart = 2, rangeEnd = 2 };
        go.SetActive(true);

        Run(2.5f);
        // Host.Logs records the "InitiateMine" messages, one per launch.
        Assert.Equal(launched, Host.Logs.Count(l => l == "InitiateMine"));
        // In both cases exactly one mine is still alive after 2.5 s.
        var live = Object.FindObjectsOfType<MineLife>().Single();
        Assert.Equal(1, live.Life); // 2, less the tick at launch
        Assert.Equal(new Vector2(0, 2), live.GetComponent<Rigidbody2D>().velocity);
        Assert.Empty(Host.Exceptions);
    }

    // ---- 5. Shield, obstacles and drops ----

    [Fact]
    public void ShieldLosesTwoEachSecondAndBreaksWithItsEffect()
    {
        var go = Obj("shield", null, 1, 2);
        var sh = go.AddComponent<ShieldLife>();
        sh.ps = go.AddComponent<ParticleSystem>();
        sh.shieldDestroyedEffect = Effect<EffectParticle>("shieldFx");

        // Life 3 right after activation; the emission rate follows the value passed in.
        sh.ActivateShield(5);
        Run(0.02f);
        Assert.Equal(3, sh.Life);
        Assert.Equal(5, sh.ps.emission.rateOverTime.constant);
        Run(1.05f);
        // Two a second: 3, then 1, and the next loss breaks the shield.
        Assert.Equal(1, sh.Life);
        Assert.Equal(0, Particles(sh.shieldDestroyedEffect));
        Run(1.05f);
        Assert.True(sh == null);
        Assert.Equal(1, Particles(sh.shieldDestroyedEffect));
    }

    [Fact]
    public void HitObstacleBlinksAndBreaksDroppingItsItemsAround()
    {
        var rock = Rock("Obstacle", 4, 2);
        var sprite = rock.gameObject.AddComponent<SpriteRenderer>();
        rock.damageEffect = rock.gameObject.AddComponent<DamageEffect.DamageEffectScript>();
        var box = new GameObject("box").AddComponent<ItemContainer>();
        box.items.Add(Prefab("pearl", true));
        box.items.Add(Prefab("pearl", true));
        box.useRandomPosition = true;
        // DropItems runs when the rock is destroyed.
        rock.OnDestroyed.AddListener(box.DropItems); // as the scene wires it
        On(rock);
        var bite = Bite(1);

        // Placed directly rather than with Touch, so the bite stays inside while the blink is
        // checked.
        bite.transform.position = rock.transform.position;
        Run(0.02f);
        Assert.Equal(1, rock.Life);
        // The hit hides the sprite briefly; it is shown again within 0.3 s.
        Assert.False(sprite.enabled);
        Run(0.3f);
        Assert.True(sprite.enabled);

        // Moving out and running lets the exit register before Touch hits again.
        bite.transform.position = new Vector3(-50, 0);
        Run(0.05f);
        Touch(bite, rock);
        Assert.True(rock == null);
        Assert.Equal(1, Particles(rock.obstacleDestroyedEffect));
        Run(1.1f);
        var pearls = Object.FindObjectsOfType<Transform>().Where(t => t.name == "pearl(Clone)").ToList();
        Assert.Equal(2, pearls.Count);
        // With random positions, each pearl lands within 3 of the rock at (4, 0) but not on it.
        Assert.All(pearls, p => Assert.True(p.position != new Vector3(4, 0) && Mathf.Abs(p.position.x - 4) <= 3 && Mathf.Abs(p.position.y) <= 3));
        Assert.Empty(Host.Exceptions);
    }

    // ---- 6. Urchins and pushes ----

    static Echinidae Urchin(float x)
    {
        var go = Obj("urchin", "Creature", x, 0, true);
        var e = go.AddComponent<Echinidae>();
        e.animator = go.AddComponent<Animator>();
        e.stickSFX = go.AddComponent<AudioSource>();
        // Only the Obstacle layer can hold an urchin.
        e.attachableLayers = LayerMask.GetMask("Obstacle");
        e.sticky = true;
        return On<Echinidae>(go);
    }

    [Theory]
    [InlineData(false, 0.5f)] // its rock is destroyed; sticky again after 0.5 s
    [InlineData(true, 0f)]    // its wall is set free; never sticky again
    public void UrchinSticksToASurfaceAndDropsWhenItGoes(bool activate, float untilSticky)
    {
        var rock = Rock("Obstacle", 2, 1);
        // The rock gets a kinematic body so ActivateRigidbody has one to set free.
        var wall = rock.gameObject.AddComponent<Rigidbody2D>();
        wall.isKinematic = true;
        var act = rock.gameObject.AddComponent<ActivateRigidbody>();
        On(rock);
        var u = Urchin(0);
        u.timeUntilSticky = untilSticky;
        var body = u.GetComponent<Rigidbody2D>();
        // At 5 per second the urchin reaches the rock at x = 2 within 0.5 s.
        body.velocity = new Vector2(5, 0);

        Run(0.5f);
        Assert.True(body.isKinematic);
        Assert.Equal(Vector2.zero, body.velocity);
        Assert.Contains("Stick", u.animator.triggersSet);

        if (activate) act.Activate(); // as QuestWall.OnQuestWallOpened calls it
        else Touch(Bite(1), rock);
        Assert.False(body.isKinematic);
        Assert.False(u.sticky);
        // Only the Activate path makes the wall's body dynamic.
        Assert.Equal(activate, !wall.isKinematic);
        Run(0.6f);
        // 0.6 s passes the 0.5 s delay, so that urchin is sticky again; with a delay of 0 it stays
        // non-sticky.
        Assert.Equal(untilSticky > 0, u.sticky);
        Assert.Empty(Host.Exceptions);
    }

    [Theory]
    [InlineData("Object", true)]
    [InlineData("Obstacle", false)]
    public void UrchinSticksOnlyWhenStickyAndToItsLayers(string layer, bool sticky)
    {
        // One case has the right state but the wrong layer, the other the right layer while not
        // sticky; neither may stick.
        On(Rock(layer, 2, 1));
        var u = Urchin(0);
        u.sticky = sticky;
        u.GetComponent<Rigidbody2D>().velocity = new Vector2(5, 0);
        Run(0.5f);
        Assert.False(u.GetComponent<Rigidbody2D>().isKinematic);
        Assert.Empty(u.animator.triggersSet);
    }

    [Fact]
    public void PlayerInTheDropZoneDropsUrchinsOneAfterAnother()
    {
        var zone = Trigger("zone", 0);
        var drop = zone.AddComponent<EchinidaeDrop>();
        drop.collisionLayers = LayerMask.GetMask("Player");
        var bodies = new[] { Urchin(10), Urchin(12) }.Select(u => u.GetComponent<Rigidbody2D>()).ToArray();
        foreach (var b in bodies)
        {
            // Held kinematic until the zone releases them.
            b.isKinematic = true;
            drop.echinidaes.Add(b.GetComponent<Echinidae>());
        }
        zone.SetActive(true);
        var fish = On<Rigidbody2D>(Obj("fish", "Creature", -9, 0, true));
        var player = On<Rigidbody2D>(Obj("player", "Player", -5, 0, true));

        // A creature on the Creature layer entering the zone drops nothing.
        fish.transform.position = Vector3.zero;
        Run(0.05f);
        Assert.True(bodies[0].isKinematic);
        player.transform.position = Vector3.zero;
        Run(0.05f);
        // The player's entry drops the first urchin at once and the second one later.
        Assert.False(bodies[0].isKinematic);
        Assert.True(bodies[1].isKinematic);
        Run(1);
        Assert.False(bodies[1].isKinematic);
    }

    [Fact]
    public void MovingPlatformPushesBodiesOfItsLayersOnly()
    {
        var plat = Obj("platform", "Obstacle", 0, 0, true);
        var pv = plat.AddComponent<PositionVelocity>();
        pv.origin = plat.transform;
        pv.collisionLayers = LayerMask.GetMask("Creature");
        pv.mass = 5;
        // The platform moving at 2 reaches the fish and the rock, both at x = 3.
        pv.velocityUpdate = 0.2f;
        On<Rigidbody2D>(plat).velocity = new Vector2(2, 0);
        var fish = On<Rigidbody2D>(Obj("fish", "Creature", 3, 0, true));
        var rock = On<Rigidbody2D>(Obj("rock", "Object", 3, 0, true));

        Run(1.5f);
        Assert.Equal(new Vector2(5 * 0.02f, 0), fish.velocity); // mass 5 x its mass 1, for one step
        // The rock is on the Object layer, outside collisionLayers, so it gets no push.
        Assert.Equal(Vector2.zero, rock.velocity);
    }
}
