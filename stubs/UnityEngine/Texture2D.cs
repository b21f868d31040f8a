// Stand-in for UnityEngine.Texture2D: SetPixels32 writes the CPU copy, Apply uploads it to the GPU
// copy that Graphics.Blit reads.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private Color32[] m_CpuPixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length < width * height)
            {
                throw new System.ArgumentException("SetPixels32 called with invalid number of pixels in the array");
            }
            m_CpuPixels = new Color32[width * height];
            System.Array.Copy(colors, m_CpuPixels, m_CpuPixels.Length);
        }

        public void Apply()
        {
            m_Pixels = m_CpuPixels;
        }
    }

    public enum TextureFormat
    {
        ARGB32 = 5,
        RGBA32 = 4
    }
}
