/*
 * Moves and turns 2D creatures through their Rigidbody2D. Creature caches its Transform,
 * Rigidbody2D, Animator and AudioSource in Awake, and the static CreatureAction helpers read those
 * cached fields, so they need InitCache to have run first. Linear moves apply a force scaled by
 * the body's mass. Turns either add to angular velocity or set it from the wrapped angle between
 * the facing and a target.
 */
using UnityEngine;
using DG.Tweening;

namespace SolveTec
{
	[RequireComponent (typeof (Rigidbody2D))]
	public class Creature : MonoBehaviour {

		[Header ("Creature Detail")]
		public Personality personality;

		[Header ("Movement")]
		public Stat movementSpeed;
		public Stat rotateSpeed;
		[HideInInspector] public Transform cTransform;
		[HideInInspector] public Rigidbody2D cRigidBody2D;
		public AudioSource audioSource;
		public SkinnedMeshRenderer cSkinnedMeshRenderer;
		public Anima2D.SpriteMeshInstance cSpriteMeshInstace;
		public bool mouthIsOrigin;
		public bool cached;
		public Animator animator;

		/// <summary>
		/// Subclasses that override Awake must call this base version, or the cached references
		/// stay null.
		/// </summary>
		public virtual void Awake()
		{
			InitCache ();
		}

		public void InitCache()
		{
			cTransform = GetComponent<Transform> ();
			cRigidBody2D = GetComponent<Rigidbody2D> ();
			// An Animator or AudioSource assigned in the inspector is kept; GetComponent is only
			// the fallback.
			if(animator == null)
				animator = GetComponent<Animator>();
			if(audioSource == null)
				audioSource = GetComponent<AudioSource>();
			
			cached = true;
		}
	}

	public static class CreatureAction
	{
		public static void MoveBackward(Creature creature)
		{
			// Scaling by mass makes the acceleration equal movementSpeed whatever the body's mass.
			// The minus sign pushes along local left.
			creature.cRigidBody2D.AddForce(creature.cTransform.right * creature.movementSpeed.GetValue() * creature.cRigidBody2D.mass * -1);
		}

		public static void MoveForward(Creature creature, float speed = 0)
		{
			creature.cRigidBody2D.AddForce(creature.cTransform.right * creature.movementSpeed.GetValue() * creature.cRigidBody2D.mass);
			// The animator must be set, because every forward move also fires the Swim trigger.
			creature.animator.SetTrigger("Swim");
		}

		public static void MoveUp(Creature creature)
		{
			creature.cRigidBody2D.AddForce(creature.cTransform.up * creature.movementSpeed.GetValue() * creature.cRigidBody2D.mass);
		}

		public static void MoveDown(Creature creature)
		{		 
			creature.cRigidBody2D.AddForce(creature.cTransform.up * creature.movementSpeed.GetValue() * creature.cRigidBody2D.mass * -1);
		}

		public static void RotateBackward(Creature creature)
		{
			 // Each call adds to the current spin instead of replacing it, so repeated calls build
			 // up angular speed.
			 creature.cRigidBody2D.angularVelocity -= creature.rotateSpeed.GetValue();
		}

		public static void RotateForward(Creature creature)
		{
			creature.cRigidBody2D.angularVelocity += creature.rotateSpeed.GetValue();  
		}

		public static void LookAt(Creature creature, Vector3 target) {
			
		    // The angle comes from the target's own coordinates, so target acts as a direction
		    // from the world origin. Example: (0, 1) faces 90 degrees.
		    float rot_z = Mathf.Atan2(target.y, target.x) * Mathf.Rad2Deg;
		    creature.cTransform.rotation = Quaternion.Euler(0f, 0f, rot_z);
		}

		public static void RotateToward(Creature creature, Vector3 fromPosition, Vector3 towardPosition) {
			
			Vector2 direction = towardPosition - fromPosition;
			
			float targetAngle = Mathf.Atan2 (direction.y, direction.x);
			float angle = Mathf.Atan2 (creature.cTransform.right.y, creature.cTransform.right.x);
			
			// The difference is wrapped into [-π, π) so the turn takes the short way. Example:
			// target 170°, facing -170° gives 340°, which wraps to -20°.
			float nextAngle = targetAngle - angle;
			
			if (nextAngle < -Mathf.PI) {
				nextAngle += Mathf.PI * 2;
			}
			
			if (nextAngle >= Mathf.PI) {
				nextAngle -= Mathf.PI * 2;
			}
			
			// Spin is proportional to the remaining angle, so the creature slows as it lines up
			// and stops when the error reaches zero.
			creature.cRigidBody2D.angularVelocity = creature.rotateSpeed.GetValue() * (nextAngle);
		}

		public static void RotateAway(Creature creature, Vector3 fromPosition, Vector3 awayPosition) {
			
			Vector2 direction = awayPosition - fromPosition;
			
			// Subtracting π aims the facing directly away from awayPosition; the wrap below brings
			// the difference back into range.
			float targetAngle = Mathf.Atan2 (direction.y, direction.x) - Mathf.PI;
			float angle = Mathf.Atan2 (creature.cTransform.right.y, creature.cTransform.right.x);
			
			float nextAngle = targetAngle - angle;
			
			if (nextAngle < -Mathf.PI) {
				nextAngle += Mathf.PI * 2;
			}
			
			if (nextAngle >= Mathf.PI) {
				nextAngle -= Mathf.PI * 2;
			}
			
			creature.cRigidBody2D.angularVelocity = creature.rotateSpeed.GetValue() * (nextAngle);
		}


		public static void FlipHorizontally(Creature creature)
		{     
			creature.cTransform.Rotate(new Vector3(0f, 0f, 180f));
			if(creature.mouthIsOrigin)
			{
				// After the flip, a mouth-origin creature tweens over 1 second by half its mesh
				// width along the new facing. This needs cSkinnedMeshRenderer.
				creature.cTransform.DOMove(creature.cTransform.position + creature.cTransform.right * creature.cSkinnedMeshRenderer.bounds.extents.x, 1);
			}
		}

		public static void FlipVertically(Creature creature)
		{
			// Turning 180° about x mirrors the creature top to bottom instead of reversing its
			// facing.
			creature.cTransform.Rotate(new Vector3(180f, 0f));
		}

		public static Vector3 TargetPrediction(Transform transform, Vector2 velocity, float predictionTime)
		{
			// Z is dropped, and the offset also scales with frame time. Example: velocity (2, 0),
			// predictionTime 10, deltaTime 0.02 gives 0.4 units ahead.
			return new Vector2 (transform.position.x, transform.position.y)+ velocity * predictionTime * Time.deltaTime;
		}
	}
}
