// Stand-in for the Gaussian Splatting package's GaussianSplatAsset and its data formats: the formats
// its splat data was stored in (the splat data itself is not rebuilt).
using UnityEngine;

namespace GaussianSplatting.Runtime
{
    public class GaussianSplatAsset : ScriptableObject
    {
        public enum VectorFormat
        {
            Float32,
            Norm16,
            Norm11,
            Norm6
        }

        public enum ColorFormat
        {
            Float32x4,
            Float16x4,
            Norm8x4,
            BC7
        }

        public enum SHFormat
        {
            Float32,
            Float16,
            Norm11,
            Norm6,
            Cluster64k,
            Cluster32k,
            Cluster16k,
            Cluster8k,
            Cluster4k
        }

        public VectorFormat posFormat;
        public VectorFormat scaleFormat;
        public ColorFormat colorFormat;
        public SHFormat shFormat;
    }
}
