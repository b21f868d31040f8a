// Stand-in for UnityEngine.RenderTexture: Create allocates its pixels (blank), Release frees them;
// a Blit into a released texture creates it again, as Unity does.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public bool autoGenerateMips { get; set; } = true;

        public bool useMipMap { get; set; }

        public int anisoLevel { get; set; }

        public bool IsCreated() => m_Pixels != null;

        public bool Create()
        {
            if (m_Pixels == null)
            {
                m_Pixels = new Color32[width * height];
            }
            return true;
        }

        public void Release()
        {
            m_Pixels = null;
        }

        /// <summary>Mips are not kept; Unity refuses unless mips are on and not generated automatically.</summary>
        public void GenerateMips()
        {
            if (!useMipMap || autoGenerateMips)
            {
                Debug.LogError("GenerateMips failed: useMipMap must be on and autoGenerateMips off for " + name);
            }
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }
}
