// Engine stand-in (not Unity): rigidbodies and colliders as data, and Physics queries answered from the
// enabled colliders' world boxes (axis-aligned) and spheres. No simulation; collision messages come from the host.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126,
    }

    public class Rigidbody : Component
    {
        Vector3 m_Velocity;
        bool m_Sleeping;
        public Vector3 velocity { get => m_Velocity; set { m_Velocity = value; m_Sleeping = false; } }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }

        // Every body has a mass of 1: Force and Acceleration act over one fixed step, Impulse and VelocityChange at once. Frozen axes keep their speed.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            Vector3 dv = mode == ForceMode.Force || mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime : force;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) dv.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) dv.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) dv.z = 0;
            velocity = m_Velocity + dv;
        }

        public void Sleep() { m_Sleeping = true; m_Velocity = Vector3.zero; }
        public void WakeUp() => m_Sleeping = false;
        public bool IsSleeping() => m_Sleeping;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // The rigidbody on this object or the nearest parent that has one.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // World axis-aligned box of a local box of this size, centred on the transform, under its rotation and scale.
        internal Bounds WorldBox(Vector3 size)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Quaternion r = t.rotation;
            Vector3 e = Vector3.Scale(size, s) * 0.5f;
            Vector3 ax = Abs(r * Vector3.right), ay = Abs(r * Vector3.up), az = Abs(r * Vector3.forward);
            return new Bounds(t.position, (ax * Math.Abs(e.x) + ay * Math.Abs(e.y) + az * Math.Abs(e.z)) * 2f);
        }

        static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => WorldBox(size);
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        internal float worldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }
        public override Bounds bounds { get { float r = worldRadius; return new Bounds(transform.position, new Vector3(r, r, r) * 2f); } }
    }

    // What OnCollisionEnter/Stay/Exit receive. The host or a test builds one for the other collider.
    public class Collision
    {
        Rigidbody m_Rigidbody;
        bool m_RigidbodySet;
        public Collision() { }
        public Collision(Collider collider, params ContactPoint[] contacts) { this.collider = collider; this.contacts = contacts; }
        public Collider collider { get; set; }
        public Rigidbody rigidbody
        {
            get => m_RigidbodySet ? m_Rigidbody : collider != null ? collider.attachedRigidbody : null;
            set { m_Rigidbody = value; m_RigidbodySet = true; }
        }
        // As in Unity: the rigidbody's object if there is one, else the collider's.
        public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null;
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
    }

    public struct ContactPoint
    {
        public Vector3 normal { get; set; }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Collider collider => m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
    }

    public struct LayerMask
    {
        // Unity's built-in layers, then the game's own from 8 up (11 is left free: code sets it by number).
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Player", 8 }, { "Platform", 9 }, { "PlatformNoPlayer", 10 }, { "BackPlane", 12 }, { "PlayerOnly", 13 },
        };
        public int value { get; set; }
        public static int NameToLayer(string layerName) => layerName != null && layers.TryGetValue(layerName, out int l) ? l : -1;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
    }

    public class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2), AllLayers = -1;
        static readonly Vector3 defaultGravity = new Vector3(0, -9.81f, 0);
        public static Vector3 gravity { get; set; } = defaultGravity;

        sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) a, (Collider, Collider) b) => ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2);
            public int GetHashCode((Collider, Collider) p) => RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2);
        }
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>(new PairComparer());

        static Physics() { Engine.Resetting += () => { gravity = defaultGravity; ignored.Clear(); }; }

        public static void IgnoreCollision(Collider collider1, Collider collider2) => IgnoreCollision(collider1, collider2, true);
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            if (collider1 is null || collider2 is null) return;
            if (ignore) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
            else { ignored.Remove((collider1, collider2)); ignored.Remove((collider2, collider1)); }
        }
        // Whether the pair is set to pass through each other (for the host's collision messages and for tests).
        public static bool GetIgnoreCollision(Collider collider1, Collider collider2) => ignored.Contains((collider1, collider2));

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) =>
            Raycast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Nearest(Cast(origin, 0, direction, maxDistance, layerMask, false), out hitInfo);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Nearest(Cast(origin, radius, direction, maxDistance, layerMask, false), out hitInfo);
        public static RaycastHit[] SphereCastAll(Ray ray, float radius) =>
            Cast(ray.origin, radius, ray.direction, float.PositiveInfinity, DefaultRaycastLayers, true).ToArray();

        public static Collider[] OverlapSphere(Vector3 position, float radius) => Overlap(position, radius, AllLayers, false).ToArray();
        public static bool CheckSphere(Vector3 position, float radius) => Overlap(position, radius, DefaultRaycastLayers, true).Count > 0;

        static IEnumerable<Collider> Candidates(int layerMask)
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c != null && c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0)
                    yield return c;
        }

        static bool Nearest(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = default;
            if (hits.Count == 0) return false;
            hitInfo = hits[0];
            foreach (RaycastHit h in hits) if (h.distance < hitInfo.distance) hitInfo = h;
            return true;
        }

        static List<Collider> Overlap(Vector3 p, float radius, int layerMask, bool firstOnly)
        {
            var result = new List<Collider>();
            foreach (Collider c in Candidates(layerMask))
            {
                bool touch = c is SphereCollider s
                    ? (p - s.transform.position).magnitude <= s.worldRadius + radius
                    : (ClosestOnBox(c.bounds, p) - p).magnitude <= radius;
                if (touch) { result.Add(c); if (firstOnly) break; }
            }
            return result;
        }

        // A ray (radius 0) or a sphere swept along direction. Colliders that the start already touches are left out,
        // as Unity does, except for the All forms, which report them at distance 0 with point zero.
        static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, bool keepStartOverlaps)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude == 0) return hits;
            foreach (Collider c in Candidates(layerMask))
            {
                float t; Vector3 point, normal;
                bool hit = c is SphereCollider s
                    ? CastSphere(origin, radius, dir, s.transform.position, s.worldRadius, out t, out point, out normal)
                    : CastBox(origin, radius, dir, c.bounds, out t, out point, out normal);
                if (!hit) continue;
                if (t < 0) { if (!keepStartOverlaps) continue; t = 0; point = Vector3.zero; normal = -dir; }
                if (t > maxDistance) continue;
                hits.Add(new RaycastHit { m_Collider = c, point = point, normal = normal, distance = t });
            }
            return hits;
        }

        // t < 0 means the start already overlaps the sphere.
        static bool CastSphere(Vector3 o, float r, Vector3 d, Vector3 c, float R, out float t, out Vector3 point, out Vector3 normal)
        {
            t = 0; point = normal = Vector3.zero;
            Vector3 m = o - c;
            float rr = R + r, cc = Vector3.Dot(m, m) - rr * rr;
            if (cc <= 0) { t = -1; return true; }
            float b = Vector3.Dot(m, d), disc = b * b - cc;
            if (b > 0 || disc < 0) return false;
            t = -b - (float)Math.Sqrt(disc);
            Vector3 at = o + d * t;
            normal = (at - c).normalized;
            point = c + normal * R;
            return true;
        }

        static bool CastBox(Vector3 o, float r, Vector3 d, Bounds box, out float t, out Vector3 point, out Vector3 normal)
        {
            t = 0; point = normal = Vector3.zero;
            Vector3 lo = box.min, hi = box.max;
            if (r > 0 && (ClosestOnBox(box, o) - o).magnitude <= r) { t = -1; return true; }
            // Slab test against the box grown by r.
            float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity; int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float oi = Get(o, i), di = Get(d, i), a = Get(lo, i) - r, b = Get(hi, i) + r;
                if (Math.Abs(di) < 1e-9f) { if (oi < a || oi > b) return false; continue; }
                float ta = (a - oi) / di, tb = (b - oi) / di;
                if (ta > tb) (ta, tb) = (tb, ta);
                if (ta > t0) { t0 = ta; axis = i; }
                if (tb < t1) t1 = tb;
                if (t0 > t1) return false;
            }
            if (t1 < 0) return false;
            if (r <= 0)
            {
                if (t0 < 0) { t = -1; return true; } // started inside
                t = t0; point = o + d * t;
                normal = Vector3.zero; Set(ref normal, axis, Get(d, axis) > 0 ? -1 : 1);
                return true;
            }
            // Sphere: the distance to the box along the line is convex; find its least point, then the first touch.
            float lo_t = Math.Max(t0, 0), hi_t = t1;
            for (int k = 0; k < 60; k++)
            {
                float m1 = lo_t + (hi_t - lo_t) / 3, m2 = hi_t - (hi_t - lo_t) / 3;
                if (Dist(box, o + d * m1) <= Dist(box, o + d * m2)) hi_t = m2; else lo_t = m1;
            }
            float best = (lo_t + hi_t) * 0.5f;
            if (Dist(box, o + d * best) > r + 1e-5f) return false;
            float a0 = Math.Max(t0, 0), b0 = best;
            for (int k = 0; k < 50; k++) { float mid = (a0 + b0) * 0.5f; if (Dist(box, o + d * mid) <= r) b0 = mid; else a0 = mid; }
            t = b0;
            Vector3 centre = o + d * t;
            point = ClosestOnBox(box, centre);
            normal = (centre - point).normalized;
            if (normal.sqrMagnitude == 0) normal = -d;
            return true;
        }

        static float Dist(Bounds box, Vector3 p) => (ClosestOnBox(box, p) - p).magnitude;
        static Vector3 ClosestOnBox(Bounds box, Vector3 p)
        {
            Vector3 lo = box.min, hi = box.max;
            return new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
        }
        static float Get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
        static void Set(ref Vector3 v, int i, float f) { if (i == 0) v.x = f; else if (i == 1) v.y = f; else v.z = f; }
    }
}
