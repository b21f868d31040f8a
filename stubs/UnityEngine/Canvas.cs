// Stand-in for UnityEngine.Canvas: the root of a UI layout (nothing is rendered).
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}
