using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace SolveTec.Tests
{
    /// <summary>Issue 6: creature AI, rest and respawn, spawners and pools, mines, shields and obstacles, urchins.</summary>
    public class CreatureTests : EngineTest
    {
        // ---- builders (objects are left inactive; the caller activates them as a scene load would) ----

        static GameObject Obj(string name, string layer, float x, float y = 0, bool body = false)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (layer != null) go.layer = LayerMask.NameToLayer(layer);
            go.transform.position = new Vector3(x, y);
            go.AddComponent<CircleCollider2D>();
            if (body) go.AddComponent<Rigidbody2D>();
            return go;
        }

        static T On<T>(GameObject go) where T : Component
        {
            go.SetActive(true);
            return go.GetComponent<T>();
        }

        static T Behaviour<T>(GameObject go) where T : CreatureBehaviour
        {
            var b = go.AddComponent<T>();
            b.actionRangeInterval = new MinMaxRange { rangeStart = 0.5f, rangeEnd = 0.5f };
            return b;
        }

        /// <summary>A fish at (x, 0) facing +x that acts every 0.5 s, seeing 90 degrees up to 8 (+2 for its scale).</summary>
        static CreatureAI Fish(float x = 0, bool seek = true, bool flee = true, float speed = 1)
        {
            var go = Obj("fish", "Creature", x);
            go.AddComponent<Animator>();
            var ai = go.AddComponent<CreatureAI>();
            ai.movementSpeed.baseValue = speed;
            ai.rotateSpeed.baseValue = 1;
            ai.viewRadius = 8;
            ai.viewAngle = 90;
            ai.obstacleRange = 2;
            ai.deActivateCreature = false;
            ai.idleBehavior = ai.activeBehavior = Behaviour<IdleBehaviour>(go);
            if (seek) ai.seekingBehavior = Behaviour<SeekingBehaviour>(go);
            if (flee) ai.fleeingBehavior = Behaviour<FleeingBehaviour>(go);
            return ai;
        }

        /// <summary>A fish that parks itself at a spawn point when idle and unseen for over 0.8 s.</summary>
        static CreatureAI RestingFish()
        {
            var ai = Fish(seek: false, flee: false, speed: 50);
            ai.deActivateCreature = true;
            ai.deActivationTime = 0.8f;
            ai.cSkinnedMeshRenderer = ai.gameObject.AddComponent<SkinnedMeshRenderer>();
            ai.cSpriteMeshInstace = ai.gameObject.AddComponent<Anima2D.SpriteMeshInstance>();
            ai.cSpriteMeshInstace.spriteMesh = ScriptableObject.CreateInstance<Anima2D.SpriteMesh>();
            return On<CreatureAI>(ai.gameObject);
        }

        static Creature Player(float x, float y)
        {
            var go = Obj("player", "Player", x, y);
            go.AddComponent<Creature>();
            return On<Creature>(go);
        }

        static Camera Cam(float x, float y)
        {
            var go = new GameObject("camera");
            go.tag = "MainCamera";
            go.transform.position = new Vector3(x, y, -10);
            return go.AddComponent<Camera>();
        }

        /// <summary>An effect template (inactive scene object) whose pool is keyed by its name.</summary>
        static T Effect<T>(string key) where T : Effect
        {
            var go = new GameObject(key);
            go.SetActive(false);
            go.AddComponent<ParticleSystem>();
            var e = go.AddComponent<T>();
            e.cgName = key;
            if (e is EffectLabel l) {
                l.label = go.AddComponent<TMPro.TextMeshPro>();
                l.spriteRenderer = go.AddComponent<SpriteRenderer>();
            }
            return e;
        }

        static GameObject Prefab(string name, bool active = false)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.AddComponent<CircleCollider2D>();
            go.AddComponent<Rigidbody2D>();
            Host.MakePrefab(go);
            go.SetActive(active);
            return go;
        }

        /// <summary>A trigger attack on a kinematic body, parked far away until moved onto a target.</summary>
        static Attack Bite(float damage)
        {
            var go = Obj("bite", null, -50, 0, true);
            go.GetComponent<Rigidbody2D>().isKinematic = true;
            go.GetComponent<CircleCollider2D>().isTrigger = true;
            var a = go.AddComponent<Attack>();
            a.damage = damage;
            a.attackType = DamageType.Bite;
            return On<Attack>(go);
        }

        static void Touch(Component mover, Component target)
        {
            mover.transform.position = target.transform.position;
            Run(0.05f);
            mover.transform.position = new Vector3(-50, 0);
            Run(0.05f);
        }

        static ObstacleLife Rock(string layer, float x, float life)
        {
            var go = Obj("rock", layer, x);
            var r = go.AddComponent<ObstacleLife>();
            r.MaxLife = r.Life = life;
            r.armorType = DamageType.Bite;
            r.obstacleDestroyedEffect = Effect<EffectParticle>("rockFx");
            return r;
        }

        static int Particles(Effect fx) => fx.pool == null ? 0 : fx.pool.pooledObjects.Count(o => o.activeSelf && o.GetComponent<ParticleSystem>().isPlaying);

        // ---- 1. Creature AI ----

        [Theory]
        [InlineData(true, CreatureState.Seeking, 1)]
        [InlineData(false, CreatureState.Fleeing, -1)]
        public void FishChasesOrFleesThePlayerItSees(bool canSeek, CreatureState expected, int turn)
        {
            var ai = Fish(seek: canSeek);
            On<CreatureAI>(ai.gameObject);
            var player = Player(5, 1);

            Run(0.6f);
            Assert.Equal(expected, ai.GetState());
            Assert.Same(player, ai.targetCreature);

            Run(0.5f);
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
            On<ObstacleLife>(Rock("Obstacle", 3, 1).gameObject);
            On<CreatureAI>(ai.gameObject);

            Run(0.6f);
            Assert.Equal(locked, ai.transform.right.x > 0);
            // Upside down after the turn, so its Y scale is mirrored.
            Assert.Equal(locked, ai.transform.localScale.y > 0);
            Assert.Equal(!locked, ai.animator.triggersSet.Contains("Swim"));
        }

        [Theory]
        [InlineData(-5, 0, false)] // behind it
        [InlineData(11, 0, false)] // beyond view radius 8 + 2
        [InlineData(5, 0, true)]   // a wall on the line of sight
        public void FishIgnoresPlayerOutOfViewOrBehindAWall(float x, float y, bool wall)
        {
            var ai = Fish();
            if (wall) On<ObstacleLife>(Rock("Obstacle", 2.5f, 1).gameObject);
            On<CreatureAI>(ai.gameObject);
            var player = Player(x, y);

            Assert.DoesNotContain(player.transform, ai.GetVisibleTargets());
            Run(0.6f);
            Assert.Equal(CreatureState.Idle, ai.GetState());
            Assert.Null(ai.targetCreature);
        }

        [Fact]
        public void SetStateRefusesAStateWithoutBehaviourOrTarget()
        {
            var ai = On<CreatureAI>(Fish(seek: false, flee: false).gameObject);
            var player = Player(5, 0);

            Run(0.6f);
            Assert.Equal(CreatureState.Idle, ai.GetState());
            Assert.Contains("Swim", ai.animator.triggersSet);
            Assert.False(ai.SetState(CreatureState.Fleeing, player));

            ai.fleeingBehavior = Behaviour<FleeingBehaviour>(ai.gameObject);
            Assert.False(ai.SetState(CreatureState.Fleeing));
            Assert.Equal(CreatureState.Idle, ai.GetState());
            Assert.True(ai.SetState(CreatureState.Fleeing, player));
            Assert.Same(ai.fleeingBehavior, ai.activeBehavior);
        }

        [Theory]
        [InlineData(true, false)]  // seeker: the player swims out of its view radius
        [InlineData(false, true)]  // fleer: the player is destroyed
        public void FishGoesIdleOnceItsTargetIsLost(bool canSeek, bool destroyed)
        {
            var ai = On<CreatureAI>(Fish(seek: canSeek).gameObject);
            var player = Player(5, 1);
            Run(0.6f);
            Assert.NotEqual(CreatureState.Idle, ai.GetState());

            if (destroyed) Object.Destroy(player.gameObject);
            else player.transform.position = new Vector3(30, 0);
            Run(0.5f);
            Assert.Equal(CreatureState.Idle, ai.GetState());
            Assert.Null(ai.targetCreature);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void StartingABehaviourShowsItsEmojiOverTheCreature()
        {
            var ai = Fish();
            var head = new GameObject("head");
            head.transform.SetParent(ai.transform);
            ai.emojiPosition = head;
            var emoji = Effect<EffectEmoji>("emoji");
            ai.seekingBehavior.emoji = emoji;
            On<CreatureAI>(ai.gameObject);
            Player(5, 1);

            Run(0.6f);
            var shown = emoji.pool.pooledObjects.Single();
            Assert.True(shown.activeSelf);
            Assert.Same(head, shown.GetComponent<EffectEmoji>().linkedObject);
        }

        // ---- 2. Off-screen rest and respawn ----

        [Fact]
        public void UnseenIdleFishRestsAtItsSpawnPointAndWakesWhenItComesIntoView()
        {
            var cam = Cam(100, 100);
            var ai = RestingFish();
            Run(1.1f);

            Assert.False(ai.gameObject.activeSelf);
            Vector3 parked = ai.spawnPoint.transform.position;
            Assert.Equal(ai.transform.position, parked);
            Assert.True(parked.x > 0);

            int swims = ai.animator.triggersSet.Count;
            cam.transform.position = new Vector3(parked.x, parked.y, -10);
            Run(0.05f);
            Assert.True(ai.gameObject.activeSelf);
            Assert.True(ai.animator.triggersSet.Count > swims);
            Run(1.1f);
            Assert.True(ai.gameObject.activeSelf); // in view now
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void SeenOrChasingFishDoesNotRest()
        {
            Cam(0, 0);
            var seen = RestingFish();
            Run(1.1f);
            Assert.True(seen.gameObject.activeSelf);

            Host.Reset();
            Cam(100, 100);
            var ai = RestingFish();
            ai.seekingBehavior = Behaviour<SeekingBehaviour>(ai.gameObject);
            Player(5, 1);
            Run(1.1f);
            Assert.Equal(CreatureState.Seeking, ai.GetState());
            Assert.True(ai.gameObject.activeSelf);
        }

        [Fact]
        public void SpawnRangeWakesTheCreatureOfASpawnPointItReaches()
        {
            var ai = Fish(5); // placed inactive in the scene
            var point = Obj("point", null, 5).AddComponent<SpawnPoint>();
            point.ai = ai;
            var empty = Obj("empty", null, 5, 0.3f).AddComponent<SpawnPoint>();
            On<SpawnPoint>(point.gameObject);
            On<SpawnPoint>(empty.gameObject);
            var range = Obj("range", null, -20, 0, true);
            range.GetComponent<Rigidbody2D>().isKinematic = true;
            range.GetComponent<CircleCollider2D>().isTrigger = true;
            range.AddComponent<SpawnRange>();
            range.SetActive(true);
            Run(0.05f);
            Assert.False(ai.gameObject.activeSelf);

            range.transform.position = new Vector3(5, 0);
            Run(0.05f);
            Assert.True(ai.gameObject.activeSelf);
            Assert.Contains("Swim", ai.animator.triggersSet);
            Assert.True(empty == null); // a point with no creature removes itself
            Assert.Empty(Host.Exceptions);
        }
    }
}
