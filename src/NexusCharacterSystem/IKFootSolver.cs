using UnityEngine;

namespace NexusCharacterSystem
{
    /// <summary>
    /// Keeps its foot target on the ground under the body, at the foot's own side. When the body
    /// has moved a step away, the foot steps there in an arc, but not while the other foot is
    /// stepping.
    /// </summary>
    public class IKFootSolver : MonoBehaviour
    {
        public Transform body;
        public LayerMask terrainLayer;
        public IKFootSolver otherFoot;
        public Vector3 footRotOffset;

        const float stepDistance = 0.3f;
        const float stepHeight = 0.1f;
        const float stepSpeed = 5f;

        private float sideOffset;
        private Vector3 fromPos, toPos;
        private float stepProgress = 1f;

        private void Start()
        {
            sideOffset = body.InverseTransformPoint(transform.position).x;
            fromPos = toPos = transform.position;
        }

        private void Update()
        {
            Ray down = new Ray(body.position + body.right * sideOffset + Vector3.up, Vector3.down);
            if (!IsStepping() && !otherFoot.IsStepping()
                && Physics.Raycast(down, out RaycastHit ground, 10f, terrainLayer)
                && Vector3.Distance(toPos, ground.point) > stepDistance)
            {
                fromPos = toPos;
                toPos = ground.point;
                stepProgress = 0f;
            }

            Vector3 footPos = toPos;
            if (IsStepping())
            {
                stepProgress = Mathf.Min(1f, stepProgress + Time.deltaTime * stepSpeed);
                footPos = Vector3.Lerp(fromPos, toPos, stepProgress);
                footPos.y += Mathf.Sin(stepProgress * Mathf.PI) * stepHeight;
            }
            transform.position = footPos;
            transform.rotation = Quaternion.Euler(0, body.eulerAngles.y, 0) * Quaternion.Euler(footRotOffset);
        }

        public bool IsStepping()
        {
            return stepProgress < 1f;
        }
    }
}
