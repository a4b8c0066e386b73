using UnityEngine;

namespace NexusCharacterSystem
{
    /// <summary>
    /// Keeps the avatar's body under the tracked head, turned the way the head looks, and moves
    /// the head and hand IK targets onto their tracked transforms each frame.
    /// </summary>
    public class IKTargetFollowVRRig : MonoBehaviour
    {
        public VRMap head = new VRMap();
        public VRMap leftHand = new VRMap();
        public VRMap rightHand = new VRMap();

        public Vector3 headBodyPositionOffset;

        private void LateUpdate()
        {
            // The offset is taken in the body's turn, so "behind the head" stays behind it.
            Quaternion bodyTurn = Quaternion.Euler(0, head.vrTarget.eulerAngles.y, 0);
            transform.rotation = bodyTurn;
            transform.position = head.vrTarget.TransformPoint(head.trackingPositionOffset) + bodyTurn * headBodyPositionOffset;

            head.Map();
            rightHand.Map();
            leftHand.Map();
        }
    }
}
