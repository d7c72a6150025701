// Stand-in for the Unity engine: plain physics. World-aligned boxes, moving rigidbodies, trigger and
// collision messages, raycasts. No collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126,
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool useGravity = true, isKinematic;
        public RigidbodyConstraints constraints;

        /// <summary>Unit mass; a force acts for one fixed step of 0.02 s.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            velocity += mode == ForceMode.Force || mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime : force;

        /// <summary>
        /// Angular velocity changes as if the inertia tensor were one on every axis, whereas Unity
        /// divides Force and Impulse torques by the body's inertia.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) =>
            angularVelocity += mode == ForceMode.Force || mode == ForceMode.Acceleration ? torque * Time.fixedDeltaTime : torque;

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        public void Sleep()
        {
            velocity = Vector3.zero;
            angularVelocity = Vector3.zero;
        }

        internal Vector3 Constrain(Vector3 v, int shift) => new Vector3(
            ((int)constraints & (2 << shift)) != 0 ? 0 : v.x,
            ((int)constraints & (4 << shift)) != 0 ? 0 : v.y,
            ((int)constraints & (8 << shift)) != 0 ? 0 : v.z);
    }

    public class PhysicMaterial : Object
    {
        public float staticFriction = 0.6f, dynamicFriction = 0.6f;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        public PhysicMaterial material = new PhysicMaterial();

        internal virtual Vector3 Size => Vector3.one;

        internal (Vector3 min, Vector3 max) Bounds()
        {
            // Rotation is left out, so the box stays aligned with the world axes, while Unity's
            // colliders turn with their transform.
            Vector3 s = transform.lossyScale;
            Vector3 half = Vector3.Scale(Size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))) / 2;
            Vector3 c = transform.TransformPoint(center);
            return (c - half, c + half);
        }

        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy && !gameObject.transform.root.gameObject.isAsset;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 Size => size;
    }

    public class CapsuleCollider : Collider
    {
        /// <summary>
        /// A capsule counts as a fixed 1 x 2 x 1 box, whereas Unity's capsule has its own radius,
        /// height and direction, and rounded ends.
        /// </summary>
        internal override Vector3 Size => new Vector3(1, 2, 1);
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public Collider collider;
    }

    public class Collision
    {
        /// <summary>
        /// Only the other collider is given, whereas Unity's Collision also reports contact points,
        /// impulse and relative velocity.
        /// </summary>
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        static Collider[] Colliders() => Engine.objects.SelectMany(g => g.components).OfType<Collider>().Where(c => c.Live).ToArray();

        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Rigidbody>())
            {
                if (rb.isKinematic) continue;
                rb.transform.position += rb.Constrain(rb.velocity, 0) * dt;
                if (rb.useGravity) rb.velocity = rb.Constrain(rb.velocity + gravity * dt, 0);
                Vector3 w = rb.Constrain(rb.angularVelocity, 3);
                if (w != Vector3.zero) rb.transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * rb.transform.rotation;
            }

            Collider[] all = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = a.GetComponentInParent<Rigidbody>(), rb = b.GetComponentInParent<Rigidbody>();
                    // Kinematic bodies count as rigidbodies here too, so they send collision
                    // messages against static or other kinematic colliders, where Unity sends only
                    // trigger messages.
                    if (a.gameObject == b.gameObject || (ra == null && rb == null) || ra == rb) continue;
                    var (amin, amax) = a.Bounds();
                    var (bmin, bmax) = b.Bounds();
                    if (amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z)
                        now.Add((a, b));
                }

            var before = contacts;
            contacts = now;
            foreach (var pair in now) Notify(pair, before.Contains(pair) ? "Stay" : "Enter");
            foreach (var pair in before.Where(p => !now.Contains(p) && p.Item1.Live && p.Item2.Live)) Notify(pair, "Exit");
        }

        static void Notify((Collider a, Collider b) pair, string phase)
        {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            // Unity sends OnCollisionStay each step while bodies touch, but here solid pairs get
            // only Enter and Exit.
            if (!trigger && phase == "Stay") return;
            Send(pair.a, pair.b, trigger, phase);
            Send(pair.b, pair.a, trigger, phase);
        }

        static void Send(Collider to, Collider other, bool trigger, string phase)
        {
            if (!to.Live || !other.Live) return;
            object arg = trigger ? other : new Collision { collider = other };
            foreach (MonoBehaviour mb in to.gameObject.components.OfType<MonoBehaviour>().ToArray())
                Engine.Send(mb, (trigger ? "OnTrigger" : "OnCollision") + phase, arg);
        }

        /// <summary>The nearest collider the ray enters within its length; colliders holding the origin are ignored.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Colliders())
            {
                var (min, max) = c.Bounds();
                if (origin.x >= min.x && origin.x <= max.x && origin.y >= min.y && origin.y <= max.y && origin.z >= min.z && origin.z <= max.z) continue;
                float tEnter = 0, tExit = float.PositiveInfinity;
                int axis = -1;
                bool miss = false;
                for (int k = 0; k < 3 && !miss; k++)
                {
                    float o = k == 0 ? origin.x : k == 1 ? origin.y : origin.z;
                    float v = k == 0 ? d.x : k == 1 ? d.y : d.z;
                    float lo = k == 0 ? min.x : k == 1 ? min.y : min.z;
                    float hi = k == 0 ? max.x : k == 1 ? max.y : max.z;
                    if (Math.Abs(v) < 1e-9f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > tEnter) { tEnter = t1; axis = k; }
                    tExit = Math.Min(tExit, t2);
                    miss = tEnter > tExit;
                }
                if (miss || axis < 0 || tEnter > best) continue;
                best = tEnter;
                found = true;
                Vector3 normal = Vector3.zero;
                float sign = (axis == 0 ? d.x : axis == 1 ? d.y : d.z) > 0 ? -1 : 1;
                if (axis == 0) normal.x = sign; else if (axis == 1) normal.y = sign; else normal.z = sign;
                hitInfo = new RaycastHit { point = origin + d * tEnter, normal = normal, collider = c };
            }
            return found;
        }
    }
}
