using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valsafen
{
    /// <summary>
    /// Sits on a streamed node beside its collider. It counts as occluded once no occlusion ray has
    /// hit its collider for timeSlicing frames since it came into view.
    /// </summary>
    public class StreamingOcclusionCullingObject : MonoBehaviour
    {
        internal static readonly List<StreamingOcclusionCullingObject> s_objects = new List<StreamingOcclusionCullingObject>();

        // The viewer's frustum, computed once per frame and shared by all objects.
        private static int s_frustumFrame = -1;
        private static Vector3 s_frustumPosition;
        private static Quaternion s_frustumInverseRotation;
        private static float s_frustumTanX, s_frustumTanY, s_frustumFar;

        private Collider m_collider;
        private int m_viewStartFrame = -1;

        public bool IsOccluded { get; private set; }

        public static void ClearFrustumCache()
        {
            s_frustumFrame = -1;
        }

        private void Awake()
        {
            m_collider = GetComponent<Collider>();
        }

        private void OnEnable()
        {
            s_objects.Add(this);
        }

        private void OnDisable()
        {
            s_objects.Remove(this);
            ResetOcclusion();
        }

        internal void ResetOcclusion()
        {
            m_viewStartFrame = -1;
            IsOccluded = false;
        }

        internal void UpdateOcclusion(Camera camera, IColliderIDChecker checker, int timeSlicing, int cameraChangedFrame)
        {
            // Out of view it is not drawn anyway; back in view it is shown until the rays had a full
            // time slice to find it.
            if (!InFrustum(camera, m_collider.bounds))
            {
                ResetOcclusion();
                return;
            }
            if (m_viewStartFrame < 0)
            {
                m_viewStartFrame = Time.frameCount;
            }
            int seen = Math.Max(Math.Max(m_viewStartFrame, cameraChangedFrame), checker.LastHitFrame(m_collider.GetInstanceID()));
            IsOccluded = Time.frameCount - seen >= timeSlicing;
        }

        private static bool InFrustum(Camera camera, Bounds bounds)
        {
            if (s_frustumFrame != Time.frameCount)
            {
                s_frustumFrame = Time.frameCount;
                s_frustumPosition = camera.transform.position;
                s_frustumInverseRotation = Quaternion.Inverse(camera.transform.rotation);
                s_frustumTanY = (float)Math.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
                s_frustumTanX = s_frustumTanY * camera.aspect;
                s_frustumFar = camera.farClipPlane;
            }
            // The bounding sphere against the four side planes and the far plane.
            var p = s_frustumInverseRotation * (bounds.center - s_frustumPosition);
            float r = bounds.extents.magnitude;
            return p.z > -r && p.z < s_frustumFar + r
                && Math.Abs(p.x) - p.z * s_frustumTanX <= r * Mathf.Sqrt(1f + s_frustumTanX * s_frustumTanX)
                && Math.Abs(p.y) - p.z * s_frustumTanY <= r * Mathf.Sqrt(1f + s_frustumTanY * s_frustumTanY);
        }
    }
}
