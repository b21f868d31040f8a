// Stand-in for UnityEngine.MeshFilter: holds the mesh its object shows (state only; `mesh` is the
// shared mesh, no per-object copy is made).
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            get => sharedMesh;
            set => sharedMesh = value;
        }
    }
}
