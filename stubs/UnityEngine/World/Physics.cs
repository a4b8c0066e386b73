// Stand-in for UnityEngine.Physics, Ray and RaycastHit: raycasts against box colliders, trigger enter/exit each fixed step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    /// <summary>
    /// This RaycastHit carries only the collider and the point; Unity's also gives distance, normal
    /// and more.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static Physics() { Engine.Resetting += () => touching.Clear(); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        /// <summary>Nearest enabled box collider on an active object in the mask, hit from outside within maxDistance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude == 0) return false;
            float best = maxDistance;
            bool found = false;
            // Only BoxColliders are tested, so a CharacterController is never hit here, though
            // Unity's raycasts can hit one.
            foreach (BoxCollider box in Live().OfType<BoxCollider>())
            {
                if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
                box.WorldBox(out Vector3 center, out Quaternion rot, out Vector3 half);
                Quaternion inv = Quaternion.Inverse(rot);
                Vector3 o = inv * (origin - center), d = inv * dir;
                float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    if (MathF.Abs(d[i]) < 1e-8f)
                    {
                        if (MathF.Abs(o[i]) > half[i]) tMin = float.PositiveInfinity;
                        continue;
                    }
                    float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i];
                    tMin = MathF.Max(tMin, MathF.Min(t1, t2));
                    tMax = MathF.Min(tMax, MathF.Max(t1, t2));
                }
                // A ray starting inside a box does not hit it, as in Unity.
                if (tMin > tMax || tMin < 0 || tMin > best) continue;
                best = tMin;
                found = true;
                hitInfo = new RaycastHit { collider = box, point = origin + dir * tMin };
            }
            return found;
        }

        static IEnumerable<Collider> Live() =>
            Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled);

        /// <summary>Subscribes the trigger pass; called once, when the first collider is made.</summary>
        internal static void Hook() => Engine.FixedStepped += TriggerStep;

        /// <summary>Overlapping boxes where one is a trigger get OnTriggerEnter once and OnTriggerExit when they part.</summary>
        static void TriggerStep()
        {
            Collider[] all = Live().Where(c => c.HasBox).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    // Unlike Unity, no Rigidbody or CharacterController is needed on either object
                    // for a pair to raise trigger messages.
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !Overlap(a, b)) continue;
                    now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            var before = touching;
            touching = now;
            // No OnTriggerStay is sent for pairs that stay touching, unlike Unity, which sends it
            // every physics step.
            foreach (var (a, b) in now.Where(p => !before.Contains(p))) Send("OnTriggerEnter", a, b);
            foreach (var (a, b) in before.Where(p => !now.Contains(p) && p.Item1 && p.Item2)) Send("OnTriggerExit", a, b);
        }

        static void Send(string message, Collider a, Collider b)
        {
            if (a.gameObject.activeInHierarchy) Engine.SendMessageTo(a.gameObject, message, b);
            if (b.gameObject.activeInHierarchy) Engine.SendMessageTo(b.gameObject, message, a);
        }

        /// <summary>Separating-axis test of two oriented boxes.</summary>
        static bool Overlap(Collider a, Collider b)
        {
            a.WorldBox(out Vector3 ca, out Quaternion ra, out Vector3 ha);
            b.WorldBox(out Vector3 cb, out Quaternion rb, out Vector3 hb);
            Vector3[] ua = { ra * Vector3.right, ra * Vector3.up, ra * Vector3.forward };
            Vector3[] ub = { rb * Vector3.right, rb * Vector3.up, rb * Vector3.forward };
            var axes = new List<Vector3>(ua.Concat(ub));
            foreach (Vector3 u in ua)
                foreach (Vector3 v in ub)
                {
                    Vector3 c = Vector3.Cross(u, v);
                    if (c.sqrMagnitude > 1e-6f) axes.Add(c.normalized);
                }
            Vector3 d = cb - ca;
            foreach (Vector3 n in axes)
            {
                float ea = 0, eb = 0;
                for (int k = 0; k < 3; k++) { ea += ha[k] * MathF.Abs(Vector3.Dot(ua[k], n)); eb += hb[k] * MathF.Abs(Vector3.Dot(ub[k], n)); }
                if (MathF.Abs(Vector3.Dot(d, n)) > ea + eb) return false;
            }
            return true;
        }
    }
}
