// Stand-in for UnityEngine.EventSystems' click handler: a component that reacts to a pointer click on
// its object (the host's pointer device, StandIn.Pointer, calls it as Unity's EventSystem does).
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
