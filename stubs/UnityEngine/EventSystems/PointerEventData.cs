// Stand-in for UnityEngine.EventSystems.PointerEventData: the pointer event handed to click handlers
// (none of them reads it).
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }
}
