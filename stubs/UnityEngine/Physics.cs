// Part of the stand-in for the Unity engine: box colliders, raycasts, trigger overlaps and rigidbody motion.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 o, d;
        public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
        public Vector3 origin { get => o; set => o = value; }
        public Vector3 direction { get => d; set => d = value.normalized; }
        public override string ToString() => $"Origin: {o}, Dir: {d}";
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Contains(Vector3 p) =>
            p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        /// <summary>
        /// Only the collider's own GameObject is searched. Unity also returns a Rigidbody found on
        /// a parent.
        /// </summary>
        public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        // World-space axis-aligned box around the transformed box.
        public override Bounds bounds
        {
            get
            {
                var t = transform;
                Quaternion r = t.rotation;
                Vector3 h = Vector3.Scale(size * 0.5f, t.lossyScale);
                Vector3 ax = r * new Vector3(h.x, 0, 0), ay = r * new Vector3(0, h.y, 0), az = r * new Vector3(0, 0, h.z);
                var ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                    Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                // Raycasts and overlaps test this enclosing axis-aligned box. A rotated box is
                // therefore hit on its corners' hull, while Unity tests the oriented box itself.
                return new Bounds(t.TransformPoint(center), ext * 2f);
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool useGravity = true;
        [NonSerialized] Vector3 force;

        // A force acts over the next physics step.
        public void AddForce(Vector3 f) => force += f / mass;
        public void AddRelativeForce(Vector3 f) => AddForce(transform.TransformDirection(f));

        internal override bool Ticks => true;
        internal void Move(float dt)
        {
            if (useGravity) velocity += Physics.gravity * dt;
            velocity += force * dt;
            force = Vector3.zero;
            // Colliders are ignored during motion, so the body passes through other boxes, where
            // Unity's solver would stop or push it.
            transform.position += velocity * dt;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float Touch = 1e-3f;

        static List<(Collider c, Bounds b)> Live() =>
            Engine.objects.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Collider>())
                .Where(c => c.enabled).Select(c => (c, c.bounds)).ToList();

        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity);

        // Nearest non-trigger box the ray enters within maxDistance; boxes holding the origin are not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            Vector3 d = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (var (c, b) in Live())
            {
                // Triggers are always skipped here. Unity hits triggers by default, because
                // Physics.queriesHitTriggers is true unless it is changed.
                if (c.isTrigger || b.Contains(origin)) continue;
                if (!Enter(origin, d, b, out float t, out Vector3 n) || t > maxDistance || t >= best) continue;
                best = t;
                hit = new RaycastHit { collider = c, distance = t, point = origin + d * t, normal = n };
            }
            return hit.collider != null;
        }

        static bool Enter(Vector3 o, Vector3 d, Bounds b, out float tEnter, out Vector3 normal)
        {
            double t0 = double.NegativeInfinity, t1 = double.PositiveInfinity;
            normal = Vector3.zero; tEnter = 0;
            Vector3 min = b.min, max = b.max;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                double a = (min[i] - o[i]) / d[i], z = (max[i] - o[i]) / d[i];
                if (a > z) (a, z) = (z, a);
                if (a > t0)
                {
                    t0 = a;
                    normal = Vector3.zero; normal[i] = d[i] > 0 ? -1 : 1;
                }
                t1 = Math.Min(t1, z);
                if (t0 > t1) return false;
            }
            if (t0 < 0) return false;
            tEnter = (float)t0;
            return true;
        }

        static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax) =>
            amin.x < bmax.x - Touch && amax.x > bmin.x + Touch && amin.y < bmax.y - Touch && amax.y > bmin.y + Touch &&
            amin.z < bmax.z - Touch && amax.z > bmin.z + Touch;

        // Rigidbodies move; then every trigger and the collider overlapping it get OnTriggerStay(other).
        internal static void Step(float dt)
        {
            foreach (var rb in Engine.tickers.OfType<Rigidbody>().ToArray())
                if (!rb.destroyed && rb.gameObject.activeInHierarchy) rb.Move(dt);
            var live = Live();
            int n = live.Count;
            var min = new Vector3[n]; var max = new Vector3[n];
            for (int i = 0; i < n; i++) { min[i] = live[i].b.min; max[i] = live[i].b.max; }
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    Collider a = live[i].c, b = live[j].c;
                    // No Rigidbody is required for a pair to be reported. Unity sends trigger
                    // messages only when at least one of the two objects has a Rigidbody.
                    if (!a.isTrigger && !b.isTrigger || !Overlap(min[i], max[i], min[j], max[j]) || a.gameObject == b.gameObject) continue;
                    Engine.SendTrigger(a, b);
                    Engine.SendTrigger(b, a);
                }
        }
    }
}
