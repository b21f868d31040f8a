// Stand-in for TriLib's MaterialMapper: makes the engine material of a model's material (its name
// and base colour; shaders and textures are not rebuilt).
using UnityEngine;

namespace TriLibCore.Mappers
{
    public class MaterialMapper : ScriptableObject
    {
        public virtual Material Map(string materialName, Color baseColor)
        {
            return new Material((Shader)null) { name = materialName, color = baseColor };
        }
    }
}
