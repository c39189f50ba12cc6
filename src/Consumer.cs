using System.Collections.Generic;
using UnityEngine;

namespace SolveTec
{
    /// <summary>
    /// A mouth: while its collider is enabled it swallows the bodies entering its trigger, hiding
    /// them until whoever owns consumedBodies lets them out again.
    /// </summary>
    public class Consumer : MonoBehaviour
    {
        public Collider2D mouth;
        public List<Rigidbody2D> consumedBodies = new List<Rigidbody2D>();
        public ConsumeEvent OnConsumed = new ConsumeEvent();

        private void Awake()
        {
            if (mouth == null)
                mouth = GetComponent<Collider2D>();
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (mouth != null && !mouth.enabled)
                return;

            Rigidbody2D body = collision.GetComponentInParent<Rigidbody2D>();
            // Never swallows the body the mouth itself belongs to.
            if (body == null || body == GetComponentInParent<Rigidbody2D>() || consumedBodies.Contains(body))
                return;

            consumedBodies.Add(body);
            // Raised while the body is still active, so listeners can act on it before it hides.
            OnConsumed.Invoke(body);
            body.gameObject.SetActive(false);
        }
    }
}
