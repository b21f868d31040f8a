// Part of the host control: reads what a texture holds on the GPU (what a renderer would show).
using UnityEngine;

namespace StandIn
{
    public static class Gpu
    {
        /// <summary>The texture's pixel at (x, y), row 0 first; blank when it holds none.</summary>
        public static Color32 ReadPixel(Texture texture, int x, int y) => texture.m_Pixels == null ? default(Color32) : texture.m_Pixels[y * texture.width + x];
    }
}
