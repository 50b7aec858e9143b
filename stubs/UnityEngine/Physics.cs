// Stand-in for Unity's physics, written for this project from the calls in src/, not Unity's code: bodies
// under gravity, boxes taken from position and scale (rotation ignored), triggers, contacts that rest a
// body on top of the other box with friction, and raycasts against the boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Impulse
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64
    }

    public class Rigidbody : Component
    {
        [SerializeField]
        private bool m_IsKinematic;
        [SerializeField]
        private bool m_UseGravity = true;
        [SerializeField]
        private RigidbodyConstraints m_Constraints;
        private Vector3 m_velocity;

        public Vector3 velocity
        {
            get { return m_velocity; }
            set { m_velocity = value; }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
        }

        public RigidbodyConstraints constraints
        {
            get { return m_Constraints; }
            set { m_Constraints = value; }
        }

        /// <summary>
        /// Mass is taken as one here, unlike Unity, which divides the force by the body's mass in
        /// both modes; Unity also offers Acceleration and VelocityChange.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            m_velocity += mode == ForceMode.Impulse ? force : force * Time.fixedDeltaTime;
        }

        internal void Integrate(float dt)
        {
            if (m_UseGravity)
            {
                m_velocity += Physics.gravity * dt;
            }
            if ((m_Constraints & RigidbodyConstraints.FreezePositionX) != 0)
            {
                m_velocity.x = 0f;
            }
            if ((m_Constraints & RigidbodyConstraints.FreezePositionY) != 0)
            {
                m_velocity.y = 0f;
            }
            if ((m_Constraints & RigidbodyConstraints.FreezePositionZ) != 0)
            {
                m_velocity.z = 0f;
            }
            transform.position += m_velocity * dt;
        }
    }

    public class Collider : Component
    {
        [SerializeField]
        private bool m_IsTrigger;
        [SerializeField]
        private bool m_Enabled = true;

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        internal virtual Bounds GetBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField]
        private Vector3 m_Size = Vector3.one;
        [SerializeField]
        private Vector3 m_Center;

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        /// <summary>
        /// Rotation is ignored, so a turned box keeps its unturned extents, while Unity's bounds
        /// enclose the rotated box.
        /// </summary>
        internal override Bounds GetBounds()
        {
            Vector3 scale = transform.lossyScale;
            Vector3 extents = Vector3.Scale(m_Size, scale) * 0.5f;
            extents = new Vector3(Mathf.Abs(extents.x), Mathf.Abs(extents.y), Mathf.Abs(extents.z));
            return new Bounds(transform.position + Vector3.Scale(m_Center, scale), extents);
        }
    }

    internal struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        /// <summary>
        /// Takes half-sizes, unlike Unity's Bounds constructor, which takes the full size.
        /// </summary>
        public Bounds(Vector3 center, Vector3 extents)
        {
            this.center = center;
            this.extents = extents;
        }

        public Vector3 min
        {
            get { return center - extents; }
        }

        public Vector3 max
        {
            get { return center + extents; }
        }

        public bool Intersects(Bounds other)
        {
            return min.x <= other.max.x && max.x >= other.min.x
                && min.y <= other.max.y && max.y >= other.min.y
                && min.z <= other.max.z && max.z >= other.min.z;
        }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }

        public GameObject gameObject
        {
            get { return collider.attachedRigidbody != null ? collider.attachedRigidbody.gameObject : collider.gameObject; }
        }
    }

    public struct RaycastHit
    {
        public float distance { get; internal set; }
        public Vector3 point { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        private const float FRICTION = 0.6f;

        private static HashSet<(Collider, Collider)> s_triggers = new HashSet<(Collider, Collider)>();
        private static HashSet<(Collider, Collider)> s_contacts = new HashSet<(Collider, Collider)>();

        internal static void Reset()
        {
            s_triggers.Clear();
            s_contacts.Clear();
        }

        private static List<Collider> LiveColliders()
        {
            var colliders = new List<Collider>();
            foreach (GameObject go in Host.s_objects.ToList())
            {
                if (go.IsLive && go.activeInHierarchy)
                {
                    colliders.AddRange(go.m_components.OfType<Collider>().Where(c => c.enabled && !c.m_destroyed));
                }
            }
            return colliders;
        }

        /// <summary>
        /// Only OnCollisionEnter and the three trigger messages are sent, while Unity also sends
        /// OnCollisionStay and OnCollisionExit. An overlap is resolved only when exactly one side
        /// is dynamic, by lifting that body onto the other box, so two dynamic bodies pass through
        /// each other, unlike Unity's solver.
        /// </summary>
        internal static void Step(float dt)
        {
            var bodies = new List<Rigidbody>();
            foreach (GameObject go in Host.s_objects.ToList())
            {
                if (go.IsLive && go.activeInHierarchy)
                {
                    bodies.AddRange(go.m_components.OfType<Rigidbody>().Where(b => !b.isKinematic && !b.m_destroyed));
                }
            }
            foreach (Rigidbody body in bodies)
            {
                body.Integrate(dt);
            }

            List<Collider> colliders = LiveColliders();
            var triggers = new HashSet<(Collider, Collider)>();
            var contacts = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    Rigidbody bodyA = a.attachedRigidbody;
                    Rigidbody bodyB = b.attachedRigidbody;
                    if ((bodyA == null && bodyB == null) || (bodyA != null && bodyA == bodyB) || !a.GetBounds().Intersects(b.GetBounds()))
                    {
                        continue;
                    }
                    var pair = (a, b);
                    if (a.isTrigger || b.isTrigger)
                    {
                        triggers.Add(pair);
                        string message = s_triggers.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
                        Send(a, message, b);
                        Send(b, message, a);
                        continue;
                    }
                    bool dynamicA = bodyA != null && !bodyA.isKinematic;
                    bool dynamicB = bodyB != null && !bodyB.isKinematic;
                    if (!dynamicA && !dynamicB)
                    {
                        continue;
                    }
                    contacts.Add(pair);
                    if (dynamicA != dynamicB)
                    {
                        Rest(dynamicA ? bodyA : bodyB, dynamicA ? a : b, dynamicA ? b : a, dt);
                    }
                    if (!s_contacts.Contains(pair))
                    {
                        Send(a, "OnCollisionEnter", new Collision { collider = b });
                        Send(b, "OnCollisionEnter", new Collision { collider = a });
                    }
                }
            }
            foreach ((Collider a, Collider b) in s_triggers.Where(p => !triggers.Contains(p)).ToList())
            {
                if (a && b)
                {
                    Send(a, "OnTriggerExit", b);
                    Send(b, "OnTriggerExit", a);
                }
            }
            s_triggers = triggers;
            s_contacts = contacts;
        }

        private static void Rest(Rigidbody body, Collider own, Collider other, float dt)
        {
            float lift = other.GetBounds().max.y - own.GetBounds().min.y;
            if (lift > 0f)
            {
                body.transform.position += new Vector3(0f, lift, 0f);
            }
            Vector3 velocity = body.velocity;
            velocity.y = Mathf.Max(0f, velocity.y);
            var sliding = new Vector3(velocity.x, 0f, velocity.z);
            float speed = Mathf.Max(0f, sliding.magnitude - FRICTION * -gravity.y * dt);
            sliding = sliding.normalized * speed;
            body.velocity = new Vector3(sliding.x, velocity.y, sliding.z);
        }

        private static void Send(Collider collider, string message, object argument)
        {
            Rigidbody body = collider.attachedRigidbody;
            GameObject target = body != null ? body.gameObject : collider.gameObject;
            if (target && !target.m_destroyed)
            {
                Host.SendMessage(target, message, argument);
            }
        }

        /// <summary>
        /// Triggers are always skipped here, while Unity hits them by default. A box that holds the
        /// origin is reported at distance zero, while Unity ignores colliders that the ray starts
        /// inside.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            Vector3 dir = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (Collider collider in LiveColliders().Where(c => !c.isTrigger))
            {
                Bounds box = collider.GetBounds();
                float near = 0f;
                float far = maxDistance;
                bool hit = true;
                for (int axis = 0; axis < 3 && hit; axis++)
                {
                    float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
                    float d = axis == 0 ? dir.x : axis == 1 ? dir.y : dir.z;
                    float lo = axis == 0 ? box.min.x : axis == 1 ? box.min.y : box.min.z;
                    float hi = axis == 0 ? box.max.x : axis == 1 ? box.max.y : box.max.z;
                    if (Mathf.Abs(d) < 1e-8f)
                    {
                        hit = o >= lo && o <= hi;
                        continue;
                    }
                    float t1 = (lo - o) / d;
                    float t2 = (hi - o) / d;
                    near = Mathf.Max(near, Mathf.Min(t1, t2));
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                    hit = near <= far;
                }
                if (hit && near < best)
                {
                    best = near;
                    hitInfo = new RaycastHit { distance = near, point = origin + dir * near, collider = collider };
                }
            }
            return best <= maxDistance;
        }
    }
}
