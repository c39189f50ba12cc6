/*
 * Runs a boss fight in three phases, driven by the boss's remaining life. Damage reported through
 * OnDamaged starts the encounter once: it sets up walls and music, plays the intro and then starts
 * the first phase. Later damage switches to the second or third phase when life falls to the set
 * thresholds. Entering either later phase runs one shell cycle, in which the tongue retracts,
 * echinidaes drop, a drain runs, consumed bodies are spat out one by one and mines spawn before
 * the boss reopens. currentPhase is shared state that the shell coroutines read to choose drop
 * counts and mine type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using Com.LuisPedroFonseca.ProCamera2D;

namespace SolveTec
{
    public class Duartz : MonoBehaviour
    {
        [Header("Spawn Creatures")]
        public CreatureSpawner creatureSpawner;
        public bool spitObjects;
        [Header("Spit Objects")]
        public float spitTime = 1f;
        /// <summary>
        /// Impulse is multiplied by each body's mass, so this acts as the speed change given to
        /// every spat body whatever its weight.
        /// </summary>
        public float spitForce = 100f;

        public float shellDuration = 10f;
        /// <summary>
        /// Read only in the second phase, where it caps drops per shell cycle; the third phase
        /// drops every active echinidae.
        /// </summary>
        public int echinidaeFirstPhaseDrop = 5;
        /// <summary>
        /// Life at or below this but above thirdPhaseLife selects the second phase; with the
        /// defaults, life 10 down to 6.
        /// </summary>
        public int secondPhaseLife = 10;
        public int thirdPhaseLife = 5;
        public float mineSpawnDuration = 3f;

        /// <summary>
        /// Enabled while the boss sits in its shell and disabled as spitting begins, so nothing new
        /// is taken in while the consumed list is emptied.
        /// </summary>
        public Collider2D mouthCollider;
        public Consumer consumer;

        [Header("Gameobjects")]
        public GameObject walls;
        public GameObject cover;
        public GameObject bubbles;
        public GameObject drain;

        public Player player;

        public List<Echinidae> echinidaes;

        public Transform pearlPosition;
        public Rigidbody2D pearlBody;

        [Header("Phase")]
        public Transform tongue;
        public Transform shellPosition;
        public Transform outPosition;
        public List<Collider2D> tongueColliders;

        //current state
        public Phase currentPhase;
        public MineSpawner mineSpawner;

        [Header("Events")]
        public UnityEvent OnFirstPhase;
        public UnityEvent OnSecondPhase;
        public UnityEvent OnThirdPhase;
        public BossDamagedEvent onDuarteDamaged;

        [Header("Audio")]
        public AudioClip stoneWallSfx;
        public AudioClip backgroundMusic;

        [Header("Other")]
        public Animator animator;
        public Animator algaeAnimator;

        public bool encounterStarted;
        public bool encounterEnded;

        public Attack attack;
        public BossIntro bossIntro;



        /// <summary>
        /// The coroutine raises encounterStarted before its first yield, and that part runs during
        /// StartCoroutine, so a second call in the same frame is already blocked.
        /// </summary>
        public void StartEncounter()    {
            if(!encounterStarted)
                StartCoroutine(StartEncounterRoutine());
        }

        public IEnumerator StartEncounterRoutine()
        {
            encounterStarted = true;

            tongueColliders.ForEach(x => x.enabled = true);

            walls.SetActive(true);
            cover.SetActive(false);

            Singleton<SoundManager>.Instance.PlayMusic(backgroundMusic, true);
            // OnDeath clears this again when the boss dies.
            LevelManager.Instance.bossMusic = backgroundMusic;

            yield return new WaitForSeconds(1);

            yield return StartCoroutine(bossIntro.IntroRoutine());

            // The phase becomes First only after the one-second wait and the whole intro have
            // finished.
            FirstPhase();
        }

        /// <summary>
        /// Skips null or inactive entries and waits 0.7 seconds before each drop, so five drops
        /// take about 3.5 seconds; GoInsideShell starts this without waiting for it.
        /// </summary>
        public IEnumerator DropEchinidaes() {
            int counter = 0;
            foreach (var ech in echinidaes) {
                if (ech != null && ech.gameObject.activeInHierarchy) {
                    yield return new WaitForSeconds(.7f);
                    ech.Drop();
                    counter++;
                    // if we are in the 2nd phase we measure the amonut of echinidaes we need to drop
                    // for that is echinidaeFirstPhaseDrop, so we are saving being wasteful
                    if (currentPhase == Phase.Second && counter >= echinidaeFirstPhaseDrop)
                        break;
                }
            }
        }

        public IEnumerator SpitObjects() {
            mouthCollider.enabled = false;

            echinidaes.ForEach(x => x.sticky = true);

            // Always takes index 0 and removes it afterwards, so bodies leave in consumption
            // order; null entries are removed too but still cost one spitTime wait.
            while (consumer.consumedBodies.Count != 0) {
                Rigidbody2D body = consumer.consumedBodies[0];
                if (body != null) {
                    body.gameObject.SetActive(true);
                    Vector3 direction;
                    // Bodies are aimed at the player only when the player is active and the body
                    // is not the player; otherwise they go straight up.
                    if(player.gameObject.activeInHierarchy && body.gameObject.tag != "Player") {
                        direction = (player.cTransform.position - body.transform.position).normalized;
                    } else {
                        direction = Vector3.up;
                    }
                    // With spitForce 100 and mass 2 the impulse is 200, and the body gains a
                    // velocity of 100 along direction.
                    body.AddForce(direction * spitForce * body.mass, ForceMode2D.Impulse);
                    animator.SetTrigger("Open");
                }
                consumer.consumedBodies.RemoveAt(0);
                yield return new WaitForSeconds(spitTime);
            }
        }

        /// <summary>
        /// One cycle lasts about 1 second, plus shellDuration, plus one spitTime per consumed
        /// entry, plus the mine time; the tongue's move back out is not awaited.
        /// </summary>
        public IEnumerator GoInsideShell()
        {

            tongueColliders.ForEach(x => x.enabled = false);

            StartCoroutine(DropEchinidaes());

            mouthCollider.enabled = true;
            bubbles.SetActive(false);
            //stop spawning
            creatureSpawner.StopSpawning();

            //go inside shell
            tongue.DOMove(shellPosition.position, 2);

            animator.SetBool("IsOpen", true);
            yield return new WaitForSeconds(1);
            //on shell we shot acid

            drain.SetActive(true);
            //animate algae 
            algaeAnimator.SetBool("AffectedByForce", true);
            yield return new WaitForSeconds(shellDuration);
            //on drain we spit out
            drain.SetActive(false);

            animator.SetBool("IsOpen", false);

            //stop animating algae
            algaeAnimator.SetBool("AffectedByForce", false);

            yield return SpitObjects();

            // The second phase spawns non-ticking mines for 3 seconds, and the third phase spawns
            // ticking mines for 6 seconds.
            if (currentPhase == Phase.Second)
                yield return StartCoroutine(SpawnMines(false, 3));

            if (currentPhase == Phase.Third)
                yield return StartCoroutine(SpawnMines(true, 6));

            mouthCollider.enabled = false;

            //start spawning again
            creatureSpawner.StartSpawning();
            //leave shell
            animator.SetBool("IsOpen", true);

            bubbles.SetActive(true);

            // Tongue colliders return only when the 2-second move ends, so the tongue can't be hit
            // while travelling out.
            tongue.DOMove(outPosition.position, 2).OnComplete(() => {
                tongueColliders.ForEach(x => x.enabled = true);
            });
        }

        public void OnPhaseChange()
        {
            ProCamera2DShake.Instance.Shake(0);
        }

        /// <summary>
        /// The flag is set before the spawner object is activated, so it is already in place when
        /// the object becomes active.
        /// </summary>
        public IEnumerator SpawnMines(bool startTicking, float duration) {
            mineSpawner.startTicking = startTicking;
            mineSpawner.gameObject.SetActive(true);
            yield return new WaitForSeconds(duration);
            mineSpawner.gameObject.SetActive(false);
        }

        public void FirstPhase()
        {
            currentPhase = Phase.First;            

            OnPhaseChange();

            //start spawning basic creatures
            creatureSpawner.StartSpawning();

            animator.SetBool("IsOpen", true);            

            bubbles.SetActive(true);
            OnFirstPhase.Invoke();
        }

        public void SecondPhase()
        {
            OnPhaseChange();

            // This must be set before GoInsideShell starts, because DropEchinidaes and the mine
            // step read currentPhase.
            currentPhase = Phase.Second;            
            SoundManager.PlayRandomSfx(stoneWallSfx);
            StartCoroutine(GoInsideShell());
            OnSecondPhase.Invoke();
        }

        public void ThirdPhase()
        {
            OnPhaseChange();

            currentPhase = Phase.Third;
            SoundManager.PlayRandomSfx(stoneWallSfx);
            StartCoroutine(GoInsideShell());
            OnThirdPhase.Invoke();
        }

        public void OnDeath()
        {
            encounterEnded = true;

            bubbles.SetActive(false);
            //stop spawning
            creatureSpawner.StopSpawning();

            ProCamera2DShake.Instance.Shake(1);

            // Restores the level music and clears the boss track stored when the encounter
            // started.
            Singleton<SoundManager>.Instance.PlayMusic(LevelManager.Instance.levelMusic, true);
            LevelManager.Instance.bossMusic = null;

            if(LevelManager.Instance.level.achievement != null) {
                LevelManager.Instance.level.achievement.UpdateAchievement(1, true);
            }
        }

        public void OnDamaged(Destructible destructible) {
            // The direction is not normalized, so the push grows with the pearl's distance from
            // pearlPosition: 0.5 units away gives an impulse of 10.
            Vector3 direction = pearlPosition.position - pearlBody.transform.position;

            pearlBody.AddForce(direction * 20, ForceMode2D.Impulse);

            if (!encounterStarted) {
                Debug.Log("starting first phase");
                StartEncounter();
            }

            if (onDuarteDamaged != null)
                onDuarteDamaged.Invoke(destructible.Life, destructible.MaxLife);
            ProCamera2DShake.Instance.Shake(0);
            // Third is tested first, so with the defaults, life 4 starts the third phase even if
            // the second never ran, while life 7 starts the second; comparing currentPhase keeps
            // each phase from restarting on later hits.
            if (destructible.Life <= thirdPhaseLife) {
                if (currentPhase != Phase.Third) {
                    Debug.Log("starting third phase");
                    ThirdPhase();
                }
            } else if(destructible.Life <= secondPhaseLife) {
                if (currentPhase != Phase.Second) {
                    Debug.Log("starting second phase");
                    SecondPhase();
                }
            }
        }

        public void OnPressureBlast()
        {
            animator.SetTrigger("Open");
        }

        public void OnConsume(Rigidbody2D consumedBody)
        {
            animator.SetTrigger("Open");

            // Only bodies tagged Player take damage when they are consumed.
            if(consumedBody.tag == "Player")
            {
                consumedBody.gameObject.GetComponent<PlayerLife>().TakeDamage(attack, false, 0f);
            }
        }
    }
}
