// Stand-in for UnityEngine.Collider, BoxCollider, CharacterController, Rigidbody and RigidbodyConstraints.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        static Collider() { Physics.Hook(); }

        internal virtual bool HasBox => false;
        internal virtual Vector3 BoxCenter => Vector3.zero;
        internal virtual Vector3 BoxSize => Vector3.zero;

        /// <summary>The box in world space: centre, rotation and half extents scaled by lossyScale.</summary>
        internal void WorldBox(out Vector3 center, out Quaternion rotation, out Vector3 half)
        {
            Vector3 s = Vector3.Scale(BoxSize, transform.lossyScale);
            center = transform.TransformPoint(BoxCenter);
            rotation = transform.rotation;
            half = new Vector3(MathF.Abs(s.x), MathF.Abs(s.y), MathF.Abs(s.z)) * 0.5f;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override bool HasBox => true;
        internal override Vector3 BoxCenter => center;
        internal override Vector3 BoxSize => size;
    }

    /// <summary>Its capsule counts as a box for triggers; Move moves the transform, nothing blocks it.</summary>
    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        internal override bool HasBox => true;
        internal override Vector3 BoxCenter => center;
        /// <summary>
        /// The capsule is treated as its bounding box, with height at least the diameter, so
        /// overlaps near the rounded ends count, which Unity's capsule would miss.
        /// </summary>
        internal override Vector3 BoxSize => new Vector3(radius * 2, MathF.Max(height, radius * 2), radius * 2);

        public void Move(Vector3 motion)
        {
            if (enabled) transform.position += motion;
        }
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionY = 4, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64
    }

    /// <summary>
    /// Rigidbody only holds its settings; no gravity, drag or forces move the body, unlike Unity.
    /// </summary>
    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool isKinematic;
        public float drag;
        public RigidbodyConstraints constraints;
    }
}
