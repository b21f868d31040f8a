// Stand-in for UnityEngine.UI.RawImage: a UI element showing a texture through its material (nothing
// is drawn); enabled shows or hides it.
namespace UnityEngine.UI
{
    public class RawImage : MonoBehaviour
    {
        public Material material { get; set; }
    }
}
