namespace Valsafen
{
    /// <summary>
    /// The StreamingModel's mesh and material options, handed to the GltfInstantiator.
    /// </summary>
    public struct MaterialFlags
    {
        public NormalsMode normals;
        // Cutoff written to materials whose alpha mode is MASK.
        public float alphaClipThreshold;
        // Renderers blend light probes when set, else light probes are off.
        public bool lightProbeUsage;
        // Renderers use the model's material and transparentMaterial themselves instead of copies
        // coloured from the file.
        public bool customMaterials;
    }
}
