// Stand-in for UnityEngine.UI.Image: a UI graphic showing a sprite (nothing is rendered).
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}
