// Stand-in for UnityEngine.Texture: the base type of textures. A texture's GPU copy is a pixel array
// (row 0 first) that Graphics.Blit reads and writes; nothing is rendered.
namespace UnityEngine
{
    public class Texture : Object
    {
        internal Color32[] m_Pixels;

        public virtual int width { get; protected set; }

        public virtual int height { get; protected set; }
    }
}
