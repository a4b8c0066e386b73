// Stand-in for the XR Interaction Toolkit's locomotion (UnityEngine.XR.Interaction.Toolkit): LocomotionSystem, providers (teleport, continuous move, snap turn), TeleportRequest, TeleportationArea.
using System;
using Unity.XR.CoreUtils;
using UnityEngine.InputSystem;

namespace UnityEngine.XR.Interaction.Toolkit
{
    /// <summary>Names the rig its providers move (by default the XROrigin above it, or any in the scene).</summary>
    public class LocomotionSystem : MonoBehaviour
    {
        [SerializeField] private XROrigin m_XROrigin;

        public XROrigin xrOrigin { get => m_XROrigin; set => m_XROrigin = value; }

        protected virtual void Awake()
        {
            if (m_XROrigin == null) m_XROrigin = GetComponentInParent<XROrigin>();
            if (m_XROrigin == null) m_XROrigin = FindObjectOfType<XROrigin>();
        }
    }

    /// <summary>Moves the rig of its locomotion system, or with none the XROrigin above it.</summary>
    public class LocomotionProvider : MonoBehaviour
    {
        [SerializeField] private LocomotionSystem m_System;

        public LocomotionSystem system { get => m_System; set => m_System = value; }

        public event Action<LocomotionSystem> beginLocomotion;
        public event Action<LocomotionSystem> endLocomotion;

        protected virtual void Awake()
        {
            if (m_System == null) m_System = GetComponentInParent<LocomotionSystem>();
            if (m_System == null) m_System = FindObjectOfType<LocomotionSystem>();
        }

        internal XROrigin origin => m_System != null && m_System.xrOrigin != null ? m_System.xrOrigin : GetComponentInParent<XROrigin>();

        protected void BeginLocomotion() => beginLocomotion?.Invoke(m_System);
        protected void EndLocomotion() => endLocomotion?.Invoke(m_System);
    }

    public struct TeleportRequest
    {
        public Vector3 destinationPosition;
        /// <summary>Kept for the caller; the rig keeps world up and its own facing (Unity's default orientation matching).</summary>
        public Quaternion destinationRotation;
    }

    /// <summary>
    /// A queued request is carried out in this provider's next Update, between beginLocomotion and
    /// endLocomotion: the rig moves so that its camera stands at its present height over the destination.
    /// </summary>
    public class TeleportationProvider : LocomotionProvider
    {
        private TeleportRequest m_Request;
        private bool m_HasRequest;

        public virtual bool QueueTeleportRequest(TeleportRequest teleportRequest)
        {
            m_Request = teleportRequest;
            m_HasRequest = true;
            return true;
        }

        protected virtual void Update()
        {
            if (!m_HasRequest) return;
            m_HasRequest = false;
            XROrigin rig = origin;
            if (rig == null || rig.Camera == null) return;
            BeginLocomotion();
            rig.MoveCameraToWorldLocation(m_Request.destinationPosition + rig.Origin.transform.up * rig.CameraInOriginSpaceHeight);
            EndLocomotion();
        }
    }

    /// <summary>
    /// The left hand's move action moves the rig on the ground plane, forward along the
    /// rig's camera, at moveSpeed metres a second; through the rig's
    /// CharacterController when it has an enabled one. Moving starts and ends a locomotion.
    /// </summary>
    public class ActionBasedContinuousMoveProvider : LocomotionProvider
    {
        [SerializeField] private float m_MoveSpeed = 1f;
        [SerializeField] private InputActionProperty m_LeftHandMoveAction;
        private bool m_Moving;

        public float moveSpeed { get => m_MoveSpeed; set => m_MoveSpeed = value; }
        public InputActionProperty leftHandMoveAction { get => m_LeftHandMoveAction; set => m_LeftHandMoveAction = value; }

        protected virtual void OnEnable()
        {
            m_LeftHandMoveAction.action?.Enable();
        }

        protected virtual void OnDisable()
        {
            m_LeftHandMoveAction.action?.Disable();
        }

        protected virtual void Update()
        {
            XROrigin rig = origin;
            if (rig == null) return;
            Vector2 input = Read(m_LeftHandMoveAction);
            if (input == Vector2.zero)
            {
                if (m_Moving) { m_Moving = false; EndLocomotion(); }
                return;
            }
            if (!m_Moving) { m_Moving = true; BeginLocomotion(); }
            Transform source = rig.Camera != null ? rig.Camera.transform : rig.transform;
            Vector3 forward = Vector3.ProjectOnPlane(source.forward, Vector3.up).normalized;
            Vector3 right = Vector3.Cross(Vector3.up, forward);
            input = Vector2.ClampMagnitude(input, 1f);
            Vector3 motion = (forward * input.y + right * input.x) * (m_MoveSpeed * Time.deltaTime);
            CharacterController body = rig.Origin.GetComponent<CharacterController>();
            if (body != null && body.enabled) body.Move(motion);
            else rig.Origin.transform.position += motion;
        }

        private static Vector2 Read(InputActionProperty property) =>
            property.action != null ? property.action.ReadValue<Vector2>() : Vector2.zero;
    }

    /// <summary>Turning in steps; the callers only switch it on and off.</summary>
    public class SnapTurnProviderBase : LocomotionProvider { }

    /// <summary>The floor one may teleport onto; the callers set its provider.</summary>
    public class TeleportationArea : XRBaseInteractable
    {
        [SerializeField] private TeleportationProvider m_TeleportationProvider;

        public TeleportationProvider teleportationProvider { get => m_TeleportationProvider; set => m_TeleportationProvider = value; }
    }
}
