// Stand-in for UnityEngine.Camera: Camera.main and ScreenPointToRay through the field of view over the screen size.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.SceneObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        /// <summary>A ray from the near plane through a screen point (pixels, origin bottom left), vertical field of view.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float w = Math.Max(1, Screen.width), h = Math.Max(1, Screen.height);
            float tan = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3((pos.x / w * 2f - 1f) * tan * (w / h), (pos.y / h * 2f - 1f) * tan, 1f);
            Quaternion rot = transform.rotation;
            return new Ray(transform.position + rot * (local * nearClipPlane), rot * local);
        }
    }
}
