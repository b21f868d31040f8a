// Stand-in for UnityEngine.MeshFilter: holds the mesh its object shows (state only).
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }
}
