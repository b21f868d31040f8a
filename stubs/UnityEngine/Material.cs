// Stand-in for UnityEngine.Material and Shader.PropertyToID: a material keeps its properties by id
// (a copy takes the source's); nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<int, Vector4> m_Vectors = new Dictionary<int, Vector4>();
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly Dictionary<string, Vector2> m_TextureScales = new Dictionary<string, Vector2>();

        public Material(Shader shader) { }

        /// <summary>
        /// Texture scales and renderQueue are not copied here; Unity's copy constructor takes all
        /// of the source's properties and its shader.
        /// </summary>
        public Material(Material source)
        {
            m_Vectors = new Dictionary<int, Vector4>(source.m_Vectors);
            m_Floats = new Dictionary<int, float>(source.m_Floats);
            color = source.color;
        }

        public Color color { get; set; } = Color.white;

        public void SetFloat(string name, float value) => m_Floats[Shader.PropertyToID(name)] = value;

        public Vector4 GetVector(int nameID) => m_Vectors.TryGetValue(nameID, out var v) ? v : Vector4.zero;

        public void SetVector(int nameID, Vector4 value) => m_Vectors[nameID] = value;

        /// <summary>The draw order; 2000 (geometry) is the default shader's.</summary>
        public int renderQueue { get; set; } = 2000;

        public void SetTextureScale(string name, Vector2 scale) => m_TextureScales[name] = scale;
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out var id))
            {
                id = s_Ids.Count + 1;
                s_Ids[name] = id;
            }
            return id;
        }
    }
}
