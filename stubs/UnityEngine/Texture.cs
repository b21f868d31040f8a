// Stand-in for UnityEngine.Texture: the base type of textures (nothing is rendered).
namespace UnityEngine
{
    public class Texture : Object
    {
    }
}
