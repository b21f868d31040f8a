// Stand-in for UnityEngine.Renderer: holds the material its object is drawn with (nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }
    }
}
