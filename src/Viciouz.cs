/*
 * Runs a boss encounter. StartEncounter starts the music and the intro once, plus a loop that
 * teleports the boss near the player when it falls far behind. A hit through OnDamaged puts it to
 * sleep for sleepDuration: AI locked, mouth collider off. SleepRoutine then wakes it. EndEncounter
 * runs once, locks the boss, stops its coroutines and restores level music.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Com.LuisPedroFonseca.ProCamera2D;

namespace SolveTec
{
	public class Viciouz : MonoBehaviour {

		public List<Transform> spawnPositions;
		public Player player;
		public CreatureAI ai;
		public Animator animator;
		public Collider2D mouth;
		public GameObject sleepObject;
		public GameObject viciouzObject;
		public AudioClip encounterSFX;
		public AudioClip sleepingSFX;
		public AudioClip viciouzSFX;
		public bool isSleeping;
		public bool encounterStarted;
		public bool encounterEnded;
		public float sleepDuration = 5f;
		public BossIntro bossIntro;
		public float maxRange = 100f;
		public float closestRange = 50f;
		public float checkInterval = 3f;
		public Transform leftWall;
		public Transform rightWall;


		// Use this for initialization
		void Start () 
		{
			// A Player must exist in the scene. The AI is pointed at it here and given this
			// object's animator.
			player = FindObjectOfType<Player>();
			ai.targetCreature = player;
			ai.animator = animator;
		}

		public void OnDamaged()
		{
			// Hits while already asleep are ignored, so sleep coroutines never overlap.
			if(!isSleeping)
			{
				isSleeping = true;
				mouth.enabled = false;
				sleepObject.SetActive(true);				

				ai.actionLocked = true;
				StartCoroutine(SleepRoutine());
			}
		}

		/// <summary>
		/// Decides which side of the player the boss is on by comparing distances to the left wall.
		/// It then picks, among spawn points on that side, the one nearest the player that is still
		/// more than closestRange away. Example: boss on the left, player 60 from the wall,
		/// closestRange 50. A point 5 from the wall is taken (gap 55), while one at 20 is rejected
		/// (gap 40).
		/// </summary>
		public void SpawnCloserToTarget()
		{
			Vector3 fPosition = ai.cTransform.position;

			float distance = Vector3.Distance(ai.cTransform.position, player.cTransform.position);
			float distanceFromLeft = Vector3.Distance(ai.cTransform.position, leftWall.position);
			float playerDistanceFromLeft = Vector3.Distance(player.cTransform.position, leftWall.position);

			bool leftOrRight; //true left - false right
			if(distanceFromLeft < playerDistanceFromLeft)
			{
				Debug.DrawLine(player.cTransform.position, leftWall.position, Color.red);
				leftOrRight = true;
			}else
			{
				Debug.DrawLine(player.cTransform.position, leftWall.position, Color.green);
				leftOrRight = false;
			}

			float estimateValue;
			// The starting values let any valid point win: the left side keeps the largest wall
			// distance, the right side keeps the smallest below 1000.
			if(leftOrRight)
			{
				estimateValue = -1;
			}else
			{
				estimateValue = 1000;
			}

			//detect area closer
			if(distance > maxRange)
			{
				foreach(Transform position in spawnPositions)
				{
					float fDistanceFromLeft = Vector3.Distance(position.position, leftWall.position);
					if(leftOrRight && fDistanceFromLeft < playerDistanceFromLeft && Mathf.Abs(playerDistanceFromLeft - fDistanceFromLeft) > closestRange)
					{
						if(estimateValue < fDistanceFromLeft)
						{
							estimateValue = fDistanceFromLeft;
							fPosition = position.position;
						}
					}else if(!leftOrRight && fDistanceFromLeft > playerDistanceFromLeft && Mathf.Abs(fDistanceFromLeft - playerDistanceFromLeft) > closestRange && estimateValue > fDistanceFromLeft)
					{	
						estimateValue = fDistanceFromLeft;
						fPosition = position.position;
					}
				}

				//switch position	
				if(Vector3.Distance(ai.cTransform.position, fPosition) > closestRange)
				{
					ai.cTransform.position = fPosition;
				}
			}
		}

		public void EndEncounter()
		{
			if(!encounterEnded)
			{
				// The Shake call and the flag changes are guarded so a second call does nothing.
				ProCamera2DShake.Instance.Shake(1);
				encounterEnded = true;
				ai.actionLocked = true;
				mouth.enabled = false;
				sleepObject.SetActive(true);

				animator.SetTrigger("EndEncounter");
				bossIntro.UpdateLife(0, 5);
				bossIntro.StartCoroutine(bossIntro.ScaleAway());
				// Stops the sleep and range-check routines so the boss can neither wake nor
				// teleport after defeat.
				StopAllCoroutines();
				LevelManager.Instance.StopAllCoroutines();
                SoundManager.Instance.PlayMusic(LevelManager.Instance.levelMusic, true);
				LevelManager.Instance.bossMusic = null;

				if(LevelManager.Instance.level.achievement != null)
				{
					LevelManager.Instance.level.achievement.UpdateAchievement(1, true);
				}
			}
		}

		public void StartEncounter()
		{
			if(!encounterStarted)
			{
				encounterStarted = true;
				viciouzObject.SetActive(true);

				animator.SetTrigger("StartEncounter");
				SoundManager.Instance.PlayMusic(encounterSFX, true);
				// Records the encounter clip as the level's boss music.
				LevelManager.Instance.bossMusic = encounterSFX;
                StartCoroutine(CheckRangeRoutine());	
                StartCoroutine(bossIntro.IntroRoutine());
			}
		}

		public void ActivateCreature()
		{
            ai.actionLocked = false;
		}

		public IEnumerator SleepRoutine()
		{
			SoundManager.Instance.PlayMusic(sleepingSFX, true);

			yield return new WaitForSeconds(sleepDuration);

			SoundManager.Instance.PlayMusic(encounterSFX, true);
			isSleeping = false;
			// Wakes in order: AI unlocked, sleep visual hidden, emoji shown for sleepDuration,
			// roar and shake, and the mouth collider re-enabled last.
			ai.actionLocked = false;
			sleepObject.SetActive(false);
			ai.activeBehavior.emoji.StartEffect(ai.emojiPosition.gameObject, sleepDuration);

			SoundManager.PlayRandomSfx(new AudioClip[] { viciouzSFX });

			ProCamera2DShake.Instance.Shake(1);
			mouth.enabled = true;
		}

		public IEnumerator CheckRangeRoutine()
		{
			// The first check comes one full checkInterval after the start. The loop runs until
			// EndEncounter stops it or the object goes inactive.
			while(gameObject.activeInHierarchy)
			{
				yield return new WaitForSeconds(checkInterval);
				
				SpawnCloserToTarget();
			}
		}

		public static float AngleDir(Vector2 A, Vector2 B) 
		{
			// Negated 2D cross product: positive when B is clockwise from A. Example: A (1,0), B
			// (0,-1) gives 1; B (0,1) gives -1.
			return -A.x * B.y + A.y * B.x;
		}
	}
}
