using UnityEngine;

namespace Valsafen
{
    /// <summary>
    /// Casts raysPerFrame rays a frame from the viewer camera through its viewport, spread over the
    /// view by a Halton sequence, and stamps the colliders they hit; then updates every
    /// StreamingOcclusionCullingObject.
    /// </summary>
    public class StreamingOcclusionCulling
    {
        private readonly int m_timeSlicing;
        private readonly int m_raysPerFrame;
        private readonly int m_cullingMask;
        private readonly IColliderIDChecker m_colliderIDChecker;
        private int m_rayIndex;
        private int m_cameraChangedFrame;

        public StreamingOcclusionCulling(int timeSlicing, int raysPerFrame, LayerMask cullingMask, IColliderIDChecker colliderIDChecker)
        {
            m_timeSlicing = timeSlicing;
            m_raysPerFrame = raysPerFrame;
            m_cullingMask = cullingMask;
            m_colliderIDChecker = colliderIDChecker;
        }

        public void Update(Camera camera)
        {
            if (camera == null)
            {
                return;
            }
            for (int i = 0; i < m_raysPerFrame; i++)
            {
                m_rayIndex++;
                var ray = camera.ViewportPointToRay(new Vector3(Halton(m_rayIndex, 2), Halton(m_rayIndex, 3), 0f));
                if (Physics.Raycast(ray, out var hit, camera.farClipPlane, m_cullingMask))
                {
                    m_colliderIDChecker.MarkHit(hit.collider.GetInstanceID());
                }
            }
            foreach (var obj in StreamingOcclusionCullingObject.s_objects)
            {
                obj.UpdateOcclusion(camera, m_colliderIDChecker, m_timeSlicing, m_cameraChangedFrame);
            }
        }

        /// <summary>
        /// Hits seen by the previous camera say nothing about the new view: nothing is hidden until
        /// the new camera's rays had a full time slice.
        /// </summary>
        public void OnCameraChanged(Camera newCamera)
        {
            m_cameraChangedFrame = Time.frameCount;
        }

        /// <summary>
        /// With no culler left to update them, no object may stay marked occluded.
        /// </summary>
        public void OnDestroy()
        {
            foreach (var obj in StreamingOcclusionCullingObject.s_objects)
            {
                obj.ResetOcclusion();
            }
        }

        private static float Halton(int index, int radix)
        {
            float result = 0f, f = 1f;
            for (int i = index; i > 0; i /= radix)
            {
                f /= radix;
                result += f * (i % radix);
            }
            return result;
        }
    }
}
