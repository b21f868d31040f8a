// Stand-in for the Gaussian Splatting package's GaussianSplatRenderer: holds the splat asset and the
// render settings it is given; nothing is drawn (a renderer is not rebuilt).
using UnityEngine;

namespace GaussianSplatting.Runtime
{
    public class GaussianSplatRenderer : MonoBehaviour
    {
        public GaussianSplatAsset m_Asset;
        public int m_RenderOrder;
        public float m_SplatScale;
        public float m_OpacityScale;
        public int m_SHOrder;
        public bool m_SHOnly;
        public int m_SortNthFrame;
    }
}
