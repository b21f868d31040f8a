using UnityEngine;
using Valsafen;

namespace GarveRex.Scripts
{
    /// <summary>
    /// Set on a polygon streaming model marker by the scene: the model's URL and how it streams.
    /// </summary>
    public class PolygonStreamingModelData : MonoBehaviour
    {
        public string sourceURL;
        public NormalsMode normalOption;
        public float qualityPriority;
        public bool lightProbeUsage;
    }
}
