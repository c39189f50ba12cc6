/*
 * Runs a creature's AI as a timed loop that runs whichever behavior matches its current state.
 * Awake calls InitCache, sets the layer masks and, when deactivation is on, builds an invisible
 * spawn-point object. Each OnEnable starts a coroutine that waits a random interval taken from the
 * active behavior and then runs that behavior. SetState swaps between the seeking, idle and
 * fleeing behaviors. The loop also turns the creature off when it is idle and off screen, leaving
 * its spawn point where it stood. The vision helpers use 2D overlap and raycast queries against
 * those masks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolveTec
{
    public class CreatureAI : Creature
    {
        public override void Awake()
        {
            InitCache();
            InitMasks();
            // The spawn point is built only when deactivation is enabled, because the loop
            // deactivates the creature only if a spawn point exists.
            if(deActivateCreature)
                CreateSpawnPoint();
        }

        /// <summary>
        /// EnableAttacks turns every attack's GameObject on or off together.
        /// </summary>
        public List<Attack> attacks;

        public bool canFlip = true;

        [SerializeField]
        private CreatureState state = CreatureState.Idle;

        [Header("AI Behavior")]
        public SpawnPoint spawnPoint;
        public GameObject emojiPosition;
        
        public Creature targetCreature;
        public float predictionTime;
        public float stuckDuration;
        public float stuckTime;
        public bool deActivateCreature = true;
        public float deActivationTime = 2f;
        /// <summary>
        /// While true, the loop still waits and counts time but skips ExecuteBehavior.
        /// </summary>
        public bool actionLocked;


        /// <summary>
        /// Set by SetState; the state loop keeps running only while this is non-null.
        /// </summary>
        public CreatureBehaviour activeBehavior;
        public CreatureBehaviour seekingBehavior;
        public CreatureBehaviour idleBehavior;
        public CreatureBehaviour fleeingBehavior;

        [Header("Vision")]
        public bool hasVision = true;

        /// <summary>
        /// Layer bit masks built by InitMasks: targets for GetVisibleTargets, obstacles for the
        /// line-of-sight and obstacle raycasts.
        /// </summary>
        private int targetMasks;
        private int platformMasks;

        [Range(0, 100)]
        public float viewRadius;

        /// <summary>
        /// Full width of the view cone; GetVisibleTargets tests against half of it, so 90 allows 45
        /// degrees either side of transform.right.
        /// </summary>
        [Range(0, 360)]
        public float viewAngle;

        [Range(0, 100)]
        public float obstacleRange;

        /// <summary>
        /// Runs on every activation, so a creature that the loop deactivated starts a fresh loop,
        /// with its timer back at zero, when it is enabled again.
        /// </summary>
        public void OnEnable()
        {
            InitAI();
        }

        public void EnableAttacks(bool attackEnabled)
        {
            foreach(Attack attack in attacks)
            {
                attack.gameObject.SetActive(attackEnabled);
            }
        }

        /// <summary>
        /// Copies only the public fields returned by Type.GetFields; properties and non-public
        /// fields keep the new component's defaults.
        /// </summary>
        public T CopyComponent<T>(T original, GameObject destination) where T : Component
        {
            Type type = original.GetType();
            Component copy = destination.AddComponent(type);
            System.Reflection.FieldInfo[] fields = type.GetFields();
            foreach (System.Reflection.FieldInfo field in fields)
            {
                field.SetValue(copy, field.GetValue(original));
            }
            return copy as T;
        }

        public void CreateSpawnPoint()
        {
            // Needs the sprite mesh instance for the sprite; otherwise it only logs, and
            // spawnPoint stays as it was.
            if (spawnPoint == null && cSpriteMeshInstace != null)
            {
                GameObject newObject = new GameObject();
                newObject.name = "SpawnPoint: " + gameObject.name;
                SpawnPoint sp = newObject.AddComponent<SpawnPoint>();
                sp.sr = newObject.AddComponent<SpriteRenderer>();
                sp.sr.sprite = cSpriteMeshInstace.spriteMesh.sprite;
                sp.ai = this;
                sp.transform.position = cTransform.position;
                // The spawn point carries the creature's sprite at twice its scale, but its colour
                // has zero alpha, so it draws nothing.
                sp.transform.localScale = cTransform.localScale * 2;
                sp.sr.color = new Color32(0, 0, 0, 0);

                Bounds bounds = sp.sr.bounds;
                Vector3 center = bounds.center;
                center.Set(cSkinnedMeshRenderer.bounds.center.x, cSkinnedMeshRenderer.bounds.center.y, cSkinnedMeshRenderer.bounds.center.z);

                Bounds boundsExtent = sp.sr.bounds;
                Vector3 extents = boundsExtent.extents;
                extents.Set(cSkinnedMeshRenderer.bounds.extents.x, cSkinnedMeshRenderer.bounds.extents.y, cSkinnedMeshRenderer.bounds.extents.z);

                spawnPoint = sp;
            }
            else
            {
                Debug.Log("Could not create spawnpoint for: " + name);
            }
        }

        public CreatureState GetState()
        {
            return state;
        }

        /// <summary>
        /// A state other than Idle needs a target, and every state needs a mapped behavior; on
        /// either failure it returns false and changes nothing. On success the target is replaced
        /// (Idle with no target clears it), and the new behavior is started. For example,
        /// SetState(Seeking) without a target returns false.
        /// </summary>
        public bool SetState(CreatureState newState, Creature target = null)
        {
            if(newState != CreatureState.Idle)
            {
                if(target == null)
                {
                    return false;
                }
            }

            if(GetStateBehavior(newState) == null)
            {
                return false;
            }

            state = newState;
            targetCreature = target;
            activeBehavior = GetStateBehavior(state);
            activeBehavior.StartBehavior();
            return true;

            
        }

        /// <summary>
        /// Each missing behavior logs twice, once with its specific message and once with the
        /// generic one; any state not listed logs only the generic message and yields null.
        /// </summary>
        private CreatureBehaviour GetStateBehavior(CreatureState state)
        {
            switch (state)
            {
                case CreatureState.Seeking:
                    if (seekingBehavior != null)
                        return seekingBehavior;
                    Debug.Log("seekingBehavior is not set on - " + gameObject.name);
                    break;
                case CreatureState.Idle:
                    if (idleBehavior != null)
                        return idleBehavior;
                    Debug.Log("idleBehavior is not set on - " + gameObject.name);
                    break;
                case CreatureState.Fleeing:
                    if (fleeingBehavior != null)
                        return fleeingBehavior;
                    Debug.Log("fleeingBehavior is not set on - " + gameObject.name);
                    break;
            }
            Debug.Log("state is not mapped to behavior on - " + gameObject.name);
            return null;
        }

        /// <summary>
        /// time counts from the start of the loop, not from entering Idle. With intervals of 1.5
        /// and 1.0, time is 2.5 after the second pass, which exceeds the default deActivationTime
        /// of 2, so an idle creature that is off screen is switched off on that pass.
        /// </summary>
        IEnumerator OnStateRoutine()
        {
            float time = 0;
            // activeSelf is checked only after each wait and behavior run; deactivating the
            // GameObject also stops the coroutine in Unity.
            while (gameObject.activeSelf && activeBehavior != null)
            {
                // The interval drawn is stored on the behavior, so the behavior can read how long
                // this wait was.
                activeBehavior.lastActionInterval = activeBehavior.actionRangeInterval.GetRandomValue();
                yield return new WaitForSeconds(activeBehavior.lastActionInterval);
                time += activeBehavior.lastActionInterval;
                if(!actionLocked)
                    activeBehavior.ExecuteBehavior();

                if(cSkinnedMeshRenderer != null)
                {
                    if (!cSkinnedMeshRenderer.isVisible && state == CreatureState.Idle)
                    {
                        if (deActivateCreature)
                        {
                            // Without a spawn point nothing could wake it again, so it stays out.
                            if (time > deActivationTime && spawnPoint != null)
                            {
                                // Moving the spawn point to the last position lets the creature be
                                // brought back where it left off.
                                spawnPoint.transform.position = cTransform.position;
                                gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
        }

        public virtual void InitAI()
        {
            // Each call starts another independent loop.
            StartCoroutine(OnStateRoutine());
        }

        void InitMasks()
        {
            targetMasks = LayerMask.GetMask("Player", "Creature", "Object");
            platformMasks = LayerMask.GetMask("Obstacle");
        }

        public List<Transform> GetVisibleTargets()
        {
            List<Transform> validTarget = new List<Transform>();
            // The search radius is viewRadius plus twice the x scale; see addScaleX.
            Collider2D[] targetInViewRadius = Physics2D.OverlapCircleAll(cTransform.position, addScaleX(viewRadius), targetMasks);
            
            for (int i = 0; i < targetInViewRadius.Length; i++)
            {
                Transform target = targetInViewRadius[i].transform;
                Vector2 directionToTarget = (target.position - cTransform.position);
                
                // Vector2.Angle is unsigned from 0 to 180, so the cone is symmetric around
                // transform.right.
                if (Vector2.Angle(cTransform.right, directionToTarget) < viewAngle / 2)
                {
                    float distanceToTarget = Vector2.Distance(cTransform.position, target.position);

                    // A target counts only if no obstacle-layer collider lies on the straight line
                    // to it.
                    if (!Physics2D.Raycast(cTransform.position, directionToTarget, distanceToTarget, platformMasks))
                    {
                        validTarget.Add(target);
                    }
                }
            }
            return validTarget;
        }

        public bool HasObstacleInRange()
        {
            // The ray runs along transform.right with length obstacleRange plus twice the x scale;
            // a miss leaves the hit's transform null.
            if (Physics2D.Raycast(cTransform.position, cTransform.right, addScaleX(obstacleRange), platformMasks).transform != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Worked example: value 5 with x scale 1.5 gives 8, while a mirrored x scale of -1 shrinks
        /// it to 3.
        /// </summary>
        public float addScaleX(float value)
        {
            return value + cTransform.localScale.x * 2;
        }
        
        /// <summary>
        /// 0 degrees points along +x. For a local angle the object's z rotation is added first, so
        /// 90 local at z rotation 0 gives (0, 1).
        /// </summary>
        public Vector2 DirFromAngle(float angleInDegrees, bool angleIsGlobal)
        {
            if (!angleIsGlobal)
            {
                angleInDegrees += cTransform.eulerAngles.z;
            }

            return new Vector2(Mathf.Cos(angleInDegrees * Mathf.Deg2Rad), Mathf.Sin(angleInDegrees * Mathf.Deg2Rad));
        }
    }
}
