using UnityEngine;

namespace VRMeeting.RecordMemory
{
    /// <summary>
    /// Sits on a loaded model and estimates the memory it takes: its meshes' vertices (position and
    /// normal) and indices, plus its textures.
    /// </summary>
    public class ModelMemoryUsageEstimator : MonoBehaviour
    {
        private const int bytesPerVertex = 24, bytesPerIndex = 4;

        public string objectName;
        public string ownerName;
        public float memoryUsageMB;

        /// <summary>
        /// A polygon-streaming model counts only the nodes it shows now (hidden nodes are inactive
        /// and may have freed their meshes); other models count all their meshes.
        /// </summary>
        public float EstimateMemoryUsage(string inObjectName, string inOwnerName, long textureAccumulatedSize, bool isPolygonStreaming)
        {
            long bytes = textureAccumulatedSize;
            foreach (MeshFilter meshFilter in GetComponentsInChildren<MeshFilter>(!isPolygonStreaming))
            {
                if (meshFilter.sharedMesh != null)
                {
                    bytes += (long)meshFilter.sharedMesh.vertices.Length * bytesPerVertex + (long)meshFilter.sharedMesh.triangles.Length * bytesPerIndex;
                }
            }
            objectName = inObjectName;
            ownerName = inOwnerName;
            memoryUsageMB = bytes / (1024f * 1024f);
            Debug.Log("[ModelMemoryUsageEstimator][EstimateMemoryUsage] " + objectName + ": " + memoryUsageMB + " MB");
            return memoryUsageMB;
        }
    }
}
