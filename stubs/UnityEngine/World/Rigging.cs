// Stand-in for the Animation Rigging package (UnityEngine.Animations.Rigging): rig builder, rigs and constraints keep what code sets; no pose is solved.
using System;
using System.Collections.Generic;

namespace UnityEngine.Animations.Rigging
{
    public class Rig : MonoBehaviour { }

    [Serializable]
    public class RigLayer
    {
        public Rig rig;
        public bool active;
        public RigLayer(Rig rig, bool active = true) { this.rig = rig; this.active = active; }
    }

    public class RigBuilder : MonoBehaviour
    {
        public List<RigLayer> layers = new List<RigLayer>();
        /// <summary>Like Unity, it needs an Animator on the same object.</summary>
        public bool Build() => GetComponent<Animator>() != null;
    }

    [Serializable]
    public struct WeightedTransform
    {
        public Transform transform;
        public float weight;
        public WeightedTransform(Transform transform, float weight) { this.transform = transform; this.weight = weight; }
    }

    [Serializable]
    public struct WeightedTransformArray
    {
        WeightedTransform[] items;
        /// <summary>
        /// The array is fixed at the given size, with no Add or Count, unlike the package's
        /// WeightedTransformArray, which grows as a list.
        /// </summary>
        public WeightedTransformArray(int size) { items = new WeightedTransform[size]; }
        public WeightedTransform this[int index] { get => items[index]; set => items[index] = value; }
    }

    [Serializable]
    public struct MultiParentConstraintData
    {
        public Transform constrainedObject;
        public WeightedTransformArray sourceObjects;
        public bool constrainedPositionXAxis, constrainedPositionYAxis, constrainedPositionZAxis;
        public bool constrainedRotationXAxis, constrainedRotationYAxis, constrainedRotationZAxis;
    }

    public class MultiParentConstraint : MonoBehaviour
    {
        MultiParentConstraintData m_Data;
        public ref MultiParentConstraintData data => ref m_Data;
    }

    [Serializable]
    public struct TwoBoneIKConstraintData
    {
        public Transform root, mid, tip, target, hint;
        public float targetPositionWeight, targetRotationWeight, hintWeight;
    }

    public class TwoBoneIKConstraint : MonoBehaviour
    {
        TwoBoneIKConstraintData m_Data;
        public ref TwoBoneIKConstraintData data => ref m_Data;
    }
}
