// Stand-in for UnityEngine.Graphics.Blit: copies the source's pixels into the render texture with
// nearest sampling; a material's shader is not run (a renderer is not rebuilt).
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            dest.Create();
            Color32[] from = source.m_Pixels ?? new Color32[source.width * source.height];
            for (int y = 0; y < dest.height; y++)
            {
                int row = (int)((y + 0.5f) * source.height / dest.height) * source.width;
                for (int x = 0; x < dest.width; x++)
                {
                    dest.m_Pixels[y * dest.width + x] = from[row + (int)((x + 0.5f) * source.width / dest.width)];
                }
            }
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat) => Blit(source, dest);
    }
}
