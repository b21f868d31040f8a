// Stand-in for UnityEngine.Renderer and MeshRenderer: state only (enabled, materials, light probe
// usage); nothing is drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        public Material[] sharedMaterials { get; set; } = new Material[0];

        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
    }

    public class MeshRenderer : Renderer { }
}

namespace UnityEngine.Rendering
{
    public enum LightProbeUsage
    {
        Off = 0,
        BlendProbes = 1
    }
}
