// Stand-in for UnityEngine.UI.CanvasScaler: the reference resolution a canvas's layout is made for.
namespace UnityEngine.UI
{
    public class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
}
