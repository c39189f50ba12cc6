using UnityEngine;
using DG.Tweening;

namespace SolveTec
{
	public class PositionVelocity : MonoBehaviour
	{
		private Vector3 velocity;
		private Vector3 lastPosition;
		public Transform origin;
		public LayerMask collisionLayers;
		public float mass;
		private float time;
		public float velocityUpdate = 5;

		void Start ()
		{
			// The first window measures from where the origin starts, not from world zero.
			lastPosition = origin.position;
		}

		// Update is called once per frame
		void Update ()
		{
			// Velocity is sampled only every velocityUpdate seconds, so it is the displacement
			// over that whole window, not per frame; it stays zero until the first window passes.
			if(time > velocityUpdate)
			{
				//get origin position velocity
				velocity = origin.position - lastPosition;
				//record last position
				lastPosition = origin.position;
				time = 0;
			}
			time += Time.deltaTime;

			//draw velocity vector
			Debug.DrawRay(origin.position, velocity * mass);
		}

		void OnCollisionEnter2D(Collision2D collision) {
			Rigidbody2D otherRigidBody = collision.gameObject.GetComponent<Rigidbody2D>();
			// The layer bit test keeps pushes to objects on collisionLayers that also have a
			// Rigidbody2D.
			if (otherRigidBody != null && (collisionLayers.value & (1 << collision.gameObject.layer)) != 0)
			{
				// Only the direction of the sampled velocity is used, so push force is mass times
				// the other body's mass regardless of speed; a zero velocity gives no push.
				otherRigidBody.AddForce(velocity.normalized * mass * otherRigidBody.mass, ForceMode2D.Force);
			}
		}
	}
}
