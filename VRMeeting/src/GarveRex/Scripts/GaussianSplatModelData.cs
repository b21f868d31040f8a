using UnityEngine;
using GaussianSplatting.Runtime;

namespace GarveRex.Scripts
{
    /// <summary>
    /// Set on a Gaussian splat model marker by the scene: the splat asset and its render settings.
    /// </summary>
    public class GaussianSplatModelData : MonoBehaviour
    {
        public GaussianSplatAsset asset;
        public int renderOrder;
        public float splatScale;
        public float opacityScale;
        public int shOrder;
        public bool shOnly;
        public int sortNthFrame;
    }
}
