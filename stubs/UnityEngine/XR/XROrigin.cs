// Stand-in for Unity.XR.CoreUtils.XROrigin (XR Core Utilities): the rig's origin, its camera and camera floor offset.
namespace Unity.XR.CoreUtils
{
    using UnityEngine;

    /// <summary>
    /// No device reports a floor here, so the rig works as in device tracking mode: the camera
    /// floor offset object is raised by CameraYOffset.
    /// </summary>
    public class XROrigin : MonoBehaviour
    {
        [SerializeField] private Camera m_Camera;
        [SerializeField] private GameObject m_CameraFloorOffsetObject;
        [SerializeField] private float m_CameraYOffset = 1.1176f;

        /// <summary>Defaults to the first camera under the rig.</summary>
        public Camera Camera
        {
            get { if (m_Camera == null) m_Camera = GetComponentInChildren<Camera>(); return m_Camera; }
        }

        /// <summary>The rig's base object: this one (the scenes set no other).</summary>
        public GameObject Origin => gameObject;

        public GameObject CameraFloorOffsetObject
        {
            get => m_CameraFloorOffsetObject;
            set { m_CameraFloorOffsetObject = value; ApplyCameraYOffset(); }
        }

        public float CameraYOffset
        {
            get => m_CameraYOffset;
            set { m_CameraYOffset = value; ApplyCameraYOffset(); }
        }

        /// <summary>The camera's height above the origin, in the origin's space.</summary>
        public float CameraInOriginSpaceHeight => Origin.transform.InverseTransformPoint(Camera.transform.position).y;

        /// <summary>Moves the origin so that the camera ends at the given world point.</summary>
        public void MoveCameraToWorldLocation(Vector3 desiredWorldLocation)
        {
            Origin.transform.position += desiredWorldLocation - Camera.transform.position;
        }

        protected virtual void Awake()
        {
            ApplyCameraYOffset();
        }

        private void ApplyCameraYOffset()
        {
            if (m_CameraFloorOffsetObject == null) return;
            Transform offset = m_CameraFloorOffsetObject.transform;
            offset.localPosition = new Vector3(offset.localPosition.x, m_CameraYOffset, offset.localPosition.z);
        }
    }
}
