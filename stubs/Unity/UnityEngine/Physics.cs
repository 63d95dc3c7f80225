// Stand-in for UnityEngine's physics (Unity is not rebuilt here): rigidbodies integrate velocity, forces and
// gravity (no collision response); raycasts hit colliders' shapes; layer masks are honoured.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        internal Vector3 force, acceleration, impulse, velocityChange, torque, angularImpulse;

        // A scene's body rests where the scene put it (on the scene's floor and tables, which are not held here)
        // until the code moves it: a force, a velocity or spin, or turning its gravity or kinematic state.
        internal bool awake;
        Vector3 m_Velocity, m_AngularVelocity;
        bool m_UseGravity = true, m_IsKinematic;
        public Vector3 velocity { get => m_Velocity; set { m_Velocity = value; awake = true; } }
        public Vector3 angularVelocity { get => m_AngularVelocity; set { m_AngularVelocity = value; awake = true; } }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool useGravity { get => m_UseGravity; set { m_UseGravity = value; awake = true; } }
        // A body made kinematic stops: released in a later frame, it starts from rest, as in Unity; released in the
        // same frame (Unity's way of clearing its motion), it rests again as the scene held it.
        int kinematicFrame = -1;
        public bool isKinematic { get => m_IsKinematic; set { m_IsKinematic = value; if (value) { m_Velocity = m_AngularVelocity = Vector3.zero; kinematicFrame = Time.frameCount; } awake = kinematicFrame != Time.frameCount; } }
        public RigidbodyConstraints constraints { get; set; }
        /// <summary>
        /// Both values are fixed in this stub. In Unity, angularDrag and maxAngularVelocity are
        /// settable properties that start at these values.
        /// </summary>
        internal const float angularDrag = 0.05f, maxAngularVelocity = 7f;
        public Vector3 position { get => transform.position; set => transform.position = value; }

        public void AddForce(Vector3 f) => AddForce(f, ForceMode.Force);
        public void AddForce(Vector3 f, ForceMode mode)
        {
            if (isKinematic) return;
            awake = true;
            switch (mode)
            {
                case ForceMode.Force: force += f; break;
                case ForceMode.Acceleration: acceleration += f; break;
                case ForceMode.Impulse: impulse += f; break;
                case ForceMode.VelocityChange: velocityChange += f; break;
            }
        }
        public void AddForceAtPosition(Vector3 f, Vector3 position) => AddForceAtPosition(f, position, ForceMode.Force);
        public void AddForceAtPosition(Vector3 f, Vector3 position, ForceMode mode)
        {
            AddForce(f, mode);
            AddTorque(Vector3.Cross(position - transform.position, f), mode);
        }
        /// <summary>Torque: a unit inertia per unit mass (no shapes' inertia here).</summary>
        void AddTorque(Vector3 t, ForceMode mode)
        {
            // This method is private in this stub and only AddForceAtPosition reaches it. Unity's
            // Rigidbody has a public AddTorque.
            if (isKinematic) return;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) torque += mode == ForceMode.Force ? t / Mathf.Max(mass, 1e-6f) : t;
            else angularImpulse += mode == ForceMode.Impulse ? t / Mathf.Max(mass, 1e-6f) : t;
        }
    }

    public abstract class Collider : Component
    {
        bool enabledFlag = true;
        public bool enabled { get => enabledFlag; set => enabledFlag = value; }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parentTransform)
                    if (t.gameObject.GetComponentNoAdd(typeof(Rigidbody)) is Rigidbody rb) return rb;
                return gameObject.isSceneObject ? gameObject.GetComponent<Rigidbody>() : null; // a scene held the body the code uses
            }
        }

        /// <summary>The shape in the transform's local space, as a box (centre, size); spheres override the ray test.</summary>
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);

        /// <summary>World-space axis-aligned bounds of the shape.</summary>
        public Bounds bounds
        {
            get
            {
                var b = LocalBox;
                var t = transform;
                var worldCenter = t.TransformPoint(b.center);
                var e = Vector3.zero;
                foreach (var axis in new[] { Vector3.right, Vector3.up, Vector3.forward })
                {
                    var w = t.TransformVector(Vector3.Scale(axis, b.extents));
                    e += new Vector3(Mathf.Abs(w.x), Mathf.Abs(w.y), Mathf.Abs(w.z));
                }
                return new Bounds(worldCenter, e * 2);
            }
        }

        /// <summary>The point of the shape nearest to <paramref name="position"/> (itself when inside).</summary>
        public virtual Vector3 ClosestPoint(Vector3 position)
        {
            var b = LocalBox;
            var t = transform;
            var p = t.InverseTransformPoint(position);
            var q = Vector3.Max(b.min, Vector3.Min(b.max, p));
            return t.TransformPoint(q);
        }

        /// <summary>Ray (unit direction) against the shape: the entry distance; a ray starting inside or on it does not hit.</summary>
        internal virtual bool Intersect(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            distance = 0; normal = Vector3.zero;
            var t = transform;
            var b = LocalBox;
            var o = t.InverseTransformPoint(origin);
            var d = t.InverseTransformVector(dir);
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axisHit = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                float lo = b.min[i], hi = b.max[i];
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo || o[i] > hi) return false;
                    continue;
                }
                float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
                float s = -1;
                if (t1 > t2) { var tmp = t1; t1 = t2; t2 = tmp; s = 1; }
                if (t1 > tMin) { tMin = t1; axisHit = i; sign = s; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            if (axisHit < 0 || tMin < 1e-4f || tMax < 0) return false;
            var ln = Vector3.zero; ln[axisHit] = sign;
            distance = tMin;
            normal = t.TransformDirection(ln).normalized;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBox => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Bounds LocalBox => new Bounds(center, Vector3.one * radius * 2);
        float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
        public override Vector3 ClosestPoint(Vector3 position)
        {
            var c = transform.TransformPoint(center);
            var d = position - c;
            return d.magnitude <= WorldRadius ? position : c + d.normalized * WorldRadius;
        }
        internal override bool Intersect(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            distance = 0; normal = Vector3.zero;
            float r = WorldRadius;
            var c = transform.TransformPoint(center);
            var m = origin - c;
            float b = Vector3.Dot(m, dir), q = Vector3.Dot(m, m) - r * r;
            if (q <= 0) return false;
            if (b > 0) return false;
            float disc = b * b - q;
            if (disc < 0) return false;
            distance = -b - Mathf.Sqrt(disc);
            normal = (origin + dir * distance - c).normalized;
            return true;
        }
    }

    /// <summary>
    /// A MeshCollider has no mesh in this stub, so its bounds, ClosestPoint and raycasts use the
    /// unit box that Collider falls back to. Unity uses the mesh's own shape.
    /// </summary>
    public class MeshCollider : Collider { }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
        /// <summary>
        /// This stub always gives the collider's transform. Unity gives the transform of the
        /// collider's attached Rigidbody when there is one.
        /// </summary>
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
    }

    /// <summary>What OnCollisionEnter gets (no collisions are found here).</summary>
    public class Collision
    {
        /// <summary>
        /// Unity's Collision also carries contacts, relative velocity, the other GameObject and its
        /// Rigidbody. Only collider is kept here.
        /// </summary>
        public Collider collider { get; internal set; }
    }

    /// <summary>Layer masks. The bits are held inverted, so that a mask that nothing set (a scene's field) lets every layer through.</summary>
    public struct LayerMask
    {
        int inverted;
        public int value { get => ~inverted; set => inverted = ~value; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        /// <summary>Unity's built-in layers, and a user layer (8 and up) for each other name, given on first use.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = names.IndexOf(layerName);
            if (i >= 0) return i;
            // Unity returns -1 for a name that is not set in its layer settings. This stub instead
            // hands out the next free index, up to 31.
            if (names.Count >= 32) return -1;
            names.Add(layerName);
            return names.Count - 1;
        }
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static float bounceThreshold { get; set; } = 2f;

        /// <summary>Every hit along the ray, nearest first.</summary>
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude == 0) return hits;
            var dir = direction.normalized;
            foreach (var go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << (go.layer & 31))) == 0) continue;
                foreach (var c in go.components.OfType<Collider>())
                {
                    if (c.destroyed || !c.enabled) continue;
                    if (!c.Intersect(origin, dir, out var d, out var n) || d > maxDistance) continue;
                    hits.Add(new RaycastHit { point = origin + dir * d, normal = n, distance = d, m_Collider = c });
                }
            }
            // The sort is this stub's own, since Unity's RaycastAll gives its hits in no set
            // order. Raycast relies on it by taking the first hit as the nearest.
            return hits.OrderBy(h => h.distance).ToList();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => Raycast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = Cast(origin, direction, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray.origin, ray.direction, out hitInfo);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        /// <summary>Every hit, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) => Cast(ray.origin, ray.direction, maxDistance, DefaultRaycastLayers).ToArray();
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>The physics step: for every active, non-kinematic Rigidbody, adds gravity and the applied forces to its
    /// velocity, applies drag and moves the transform. No collision response.</summary>
    public static class PhysicsStep
    {
        public static void Tick(float dt)
        {
            foreach (var go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var rb in go.components.OfType<Rigidbody>().ToList()) if (!rb.destroyed) Step(rb, dt);
            }
        }

        static void Step(Rigidbody rb, float dt)
        {
            var t = rb.transform;
            if (rb.isKinematic || (!rb.awake && rb.gameObject.isSceneObject)) { Clear(rb); return; }
            float m = Mathf.Max(rb.mass, 1e-6f);
            var v = rb.velocity + (rb.force / m + rb.acceleration) * dt + rb.impulse / m + rb.velocityChange;
            if (rb.useGravity) v += Physics.gravity * dt;
            v *= Mathf.Clamp01(1f - rb.drag * dt);
            var c = rb.constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            rb.velocity = v;

            var w = rb.angularVelocity + rb.torque * dt + rb.angularImpulse;
            w *= Mathf.Clamp01(1f - Rigidbody.angularDrag * dt);
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
            if (w.magnitude > Rigidbody.maxAngularVelocity) w = w.normalized * Rigidbody.maxAngularVelocity;
            rb.angularVelocity = w;
            Clear(rb);

            t.position += v * dt;
            if (w.sqrMagnitude > 0) t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * t.rotation;
        }

        static void Clear(Rigidbody rb)
        {
            rb.force = rb.acceleration = rb.impulse = rb.velocityChange = rb.torque = rb.angularImpulse = Vector3.zero;
        }
    }
}
