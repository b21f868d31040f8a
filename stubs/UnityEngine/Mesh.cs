// Stand-in for UnityEngine.Mesh: geometry is not rebuilt; a mesh is passed around by reference.
namespace UnityEngine
{
    public class Mesh : Object
    {
    }
}
