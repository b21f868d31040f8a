// Stand-in for UnityEngine.Camera: state only (nothing is rendered); Camera.main is the first enabled
// camera on an active object tagged "MainCamera". A perspective projection gives viewport rays.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => StandIn.Engine.FindObjects(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView { get; set; } = 60f;

        public float aspect { get; set; } = 16f / 9f;

        public float farClipPlane { get; set; } = 1000f;

        public bool allowMSAA { get; set; } = true;

        /// <summary>The ray from the camera through a viewport point ((0,0) bottom left, (1,1) top right).</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3((2f * position.x - 1f) * tan * aspect, (2f * position.y - 1f) * tan, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }
}
