// Stand-in for UnityEngine (Unity's engine, not rebuilt here): plain physics. Box colliders with world bounds,
// overlap queries by layer mask, rigidbodies moved by gravity, forces and torques in the fixed step,
// OnCollisionEnter when a moving body's collider starts to overlap another; joints only hold their values.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        static readonly Vector3 s_gravity = new Vector3(0f, -9.81f, 0f);
        static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Active() =>
            PlayerLoop.gameObjects.Where(g => g && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToArray();

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
        {
            int n = 0;
            foreach (Collider c in Active())
                if (n < results.Length && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Overlaps(position, radius))
                    results[n++] = c;
            return n;
        }

        internal static void Step(float dt)
        {
            var moving = new List<Collider>();
            foreach (Rigidbody b in PlayerLoop.gameObjects.Where(g => g && g.activeInHierarchy)
                         .SelectMany(g => g.components.OfType<Rigidbody>()).ToArray())
            {
                if (!b.isKinematic)
                {
                    b.Move(dt, s_gravity);
                    moving.AddRange(b.GetComponents<Collider>().Where(c => c.enabled));
                }
                b.ClearForces();
            }
            var touching = new HashSet<(Collider, Collider)>();
            Collider[] all = Active().ToArray();
            // Colliders that overlap here only get OnCollisionEnter and then pass through each
            // other, whereas Unity's solver pushes non-trigger colliders apart.
            foreach (Collider a in moving)
                foreach (Collider b in all)
                {
                    if (b.gameObject == a.gameObject || !a.bounds.Intersects(b.bounds)) continue;
                    var pair = a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
                    if (!touching.Add(pair) || s_touching.Contains(pair)) continue;
                    Send(a.gameObject, b);
                    Send(b.gameObject, a);
                }
            s_touching = touching;
        }

        static void Send(GameObject to, Collider other)
        {
            if (to && to.activeInHierarchy)
                to.SendMessage("OnCollisionEnter", new Collision(other));
        }

        internal static void Reset() => s_touching.Clear();
    }

    public class Collision
    {
        internal Collision(Collider collider) { this.collider = collider; }
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        internal virtual bool Overlaps(Vector3 p, float r) => (bounds.ClosestPoint(p) - p).sqrMagnitude <= r * r;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        // The world box around the eight transformed corners.
        public override Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + new Vector3(
                        size.x * ((i & 1) == 0 ? -0.5f : 0.5f), size.y * ((i & 2) == 0 ? -0.5f : 0.5f), size.z * ((i & 4) == 0 ? -0.5f : 0.5f))));
                return b;
            }
        }

        // The sphere against the box itself: the nearest point of the box, found in the box's own space.
        internal override bool Overlaps(Vector3 p, float r)
        {
            Vector3 l = transform.InverseTransformPoint(p) - center;
            Vector3 q = center + new Vector3(Mathf.Clamp(l.x, -size.x / 2, size.x / 2), Mathf.Clamp(l.y, -size.y / 2, size.y / 2), Mathf.Clamp(l.z, -size.z / 2, size.z / 2));
            return (transform.TransformPoint(q) - p).sqrMagnitude <= r * r;
        }
    }

    public class Rigidbody : Component
    {
        Vector3 m_force, m_torque;
        bool m_kinematic;

        // A body made kinematic stops; it moves again only from new forces or gravity.
        public bool isKinematic
        {
            get { return m_kinematic; }
            set
            {
                m_kinematic = value;
                if (value) velocity = angularVelocity = Vector3.zero;
            }
        }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        /// <summary>
        /// This value is only held, because Move ignores it, while Unity turns a body about its
        /// centre of mass.
        /// </summary>
        public Vector3 centerOfMass { get; set; }

        public void AddForce(Vector3 force) => m_force = m_force + force;
        public void AddTorque(Vector3 torque) => m_torque = m_torque + torque;

        internal void Move(float dt, Vector3 gravity)
        {
            // Forces act here as plain accelerations, which matches Unity only for its default
            // mass of 1. Torque is applied without an inertia tensor and with no angular drag,
            // unlike Unity.
            velocity = velocity + gravity * dt + m_force * dt;
            angularVelocity = angularVelocity + m_torque * dt;
            transform.position = transform.position + velocity * dt;
            Vector3 w = angularVelocity;
            if (w.sqrMagnitude > 0f)
                transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
        }

        internal void ClearForces() => m_force = m_torque = Vector3.zero;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
    }

    public class HingeJoint : Joint
    {
        public JointLimits limits { get; set; }
        public JointMotor motor { get; set; }
    }

    public class FixedJoint : Joint { }

    [System.Serializable]
    public struct JointLimits { }

    [System.Serializable]
    public struct JointMotor { }
}
