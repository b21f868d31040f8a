// Stand-in for UnityEngine.Sprite: art is not rebuilt, a sprite is a named blank placeholder.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
