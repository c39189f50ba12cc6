// Stand-in for the Unity engine (UnityEngine): plain 2D physics without collision response.
// Bodies move by their velocity; circles are tested for overlap each fixed step to send the
// trigger and collision messages; queries use the same circles.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody2D : Component
    {
        public float mass = 1f;
        public Vector2 velocity;
        /// <summary>Degrees per second around z.</summary>
        public float angularVelocity;
        public bool isKinematic;
        public float drag;
        internal Vector2 force;

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (isKinematic) return;
            if (mode == ForceMode2D.Impulse) velocity += force / mass;
            else this.force += force;
        }

        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                // No gravity is applied here, unlike Unity, where each dynamic Rigidbody2D also
                // accelerates by Physics2D.gravity times its gravityScale (1 by default).
                velocity += force / mass * dt;
                velocity *= 1f / (1f + drag * dt);
                transform.position += (Vector3)(velocity * dt);
                if (angularVelocity != 0f)
                    transform.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * transform.rotation;
            }
            force = Vector2.zero;
        }
    }

    /// <summary>A collider without its own shape counts as a circle of radius 0.5 (scaled).</summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        internal virtual float LocalRadius { get { return 0.5f; } }

        /// <summary>
        /// Collider offsets are not modelled: the center is always the transform's position, while
        /// Unity's colliders can be shifted by an offset.
        /// </summary>
        internal Vector2 WorldCenter { get { return transform.position; } }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return LocalRadius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float LocalRadius { get { return radius; } }
    }

    /// <summary>
    /// Carries only the other collider and rigidbody; Unity's Collision2D also gives contact points
    /// and relative velocity.
    /// </summary>
    public class Collision2D
    {
        public Collider2D collider;
        public Rigidbody2D rigidbody;

        /// <summary>The other side's rigidbody object if it has one, else its collider's object (as in Unity).</summary>
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
    }

    /// <summary>
    /// Only the collider is filled in; Unity's RaycastHit2D also reports point, normal and
    /// distance.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;

        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        struct Contact
        {
            public Collider2D a;
            public Collider2D b;
            public bool trigger;
        }

        // Pairs in contact after the last step, keyed by the two colliders (in list order).
        static Dictionary<(Collider2D, Collider2D), Contact> contacts = new Dictionary<(Collider2D, Collider2D), Contact>();

        internal static void ResetState() { contacts.Clear(); }

        static List<Collider2D> LiveColliders()
        {
            List<Collider2D> list = Host.SceneComponents<Collider2D>(false);
            list.RemoveAll(c => !c.enabled);
            return list;
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            float r = a.WorldRadius + b.WorldRadius;
            return (a.WorldCenter - b.WorldCenter).sqrMagnitude < r * r;
        }

        /// <summary>One fixed step: moves the bodies, then sends enter/exit messages for changed contacts.</summary>
        internal static void Simulate(float step)
        {
            foreach (Rigidbody2D body in Host.SceneComponents<Rigidbody2D>(false)) body.Step(step);

            List<Collider2D> cols = LiveColliders();
            Rigidbody2D[] bodies = new Rigidbody2D[cols.Count];
            for (int i = 0; i < cols.Count; i++) bodies[i] = cols[i].attachedRigidbody;

            var now = new Dictionary<(Collider2D, Collider2D), Contact>();
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    if (a.gameObject == b.gameObject || (ra != null && ra == rb)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool qualifies = trigger
                        ? (ra != null || rb != null)
                        : ((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic));
                    if (!qualifies || !Overlap(a, b)) continue;
                    var key = contacts.ContainsKey((b, a)) ? (b, a) : (a, b);
                    now[key] = new Contact { a = key.Item1, b = key.Item2, trigger = trigger };
                }
            }

            var previous = contacts;
            contacts = now;
            foreach (var pair in previous)
            {
                // Only trigger pairs get an exit message: this stub never sends OnCollisionExit2D
                // or the per-step Stay messages that Unity sends.
                if (now.ContainsKey(pair.Key) || !pair.Value.trigger) continue;
                SendTrigger(pair.Value.a, pair.Value.b, "OnTriggerExit2D");
                SendTrigger(pair.Value.b, pair.Value.a, "OnTriggerExit2D");
            }
            foreach (var pair in now)
            {
                if (previous.ContainsKey(pair.Key)) continue;
                Contact c = pair.Value;
                if (c.trigger)
                {
                    SendTrigger(c.a, c.b, "OnTriggerEnter2D");
                    SendTrigger(c.b, c.a, "OnTriggerEnter2D");
                }
                else
                {
                    SendCollision(c.a, c.b);
                    SendCollision(c.b, c.a);
                }
            }
        }

        static void Send(Collider2D self, string method, object arg)
        {
            if (self == null || !self.gameObject.activeInHierarchy) return;
            GameObject go = self.gameObject;
            Host.SendMessage(go, method, arg);
            Rigidbody2D body = self.attachedRigidbody;
            if (body != null && body.gameObject != go) Host.SendMessage(body.gameObject, method, arg);
        }

        static void SendTrigger(Collider2D self, Collider2D other, string method)
        {
            if (other == null) return;
            Send(self, method, other);
        }

        static void SendCollision(Collider2D self, Collider2D other)
        {
            if (self == null || other == null) return;
            Collision2D c = new Collision2D
            {
                collider = other,
                rigidbody = other.attachedRigidbody
            };
            Send(self, "OnCollisionEnter2D", c);
        }

        static bool InMask(Collider2D c, int layerMask) { return (layerMask & (1 << c.gameObject.layer)) != 0; }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            var found = new List<Collider2D>();
            foreach (Collider2D c in LiveColliders())
            {
                if (!InMask(c, layerMask)) continue;
                float r = radius + c.WorldRadius;
                if ((c.WorldCenter - point).sqrMagnitude <= r * r) found.Add(c);
            }
            return found.ToArray();
        }

        /// <summary>The nearest circle along the ray; one the origin lies in is hit at distance 0.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D best = new RaycastHit2D();
            Vector2 d = direction.normalized;
            if (d == Vector2.zero) return best;
            float bestT = float.PositiveInfinity;
            foreach (Collider2D c in LiveColliders())
            {
                if (!InMask(c, layerMask)) continue;
                Vector2 m = origin - c.WorldCenter;
                float r = c.WorldRadius;
                float cc = m.sqrMagnitude - r * r;
                float t;
                if (cc <= 0f)
                {
                    t = 0f;
                }
                else
                {
                    float bb = Vector2.Dot(m, d);
                    float disc = bb * bb - cc;
                    if (bb > 0f || disc < 0f) continue;
                    t = -bb - (float)Math.Sqrt(disc);
                }
                if (t > distance || t >= bestT) continue;
                bestT = t;
                best.collider = c;
            }
            return best;
        }
    }
}
