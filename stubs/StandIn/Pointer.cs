// Part of the host control: the user's pointer. A click on an object goes, as Unity's EventSystem
// sends it, to the click handlers (buttons, input fields) of the object or of its nearest parent
// that has one; hidden objects cannot be clicked.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace StandIn
{
    public static class Pointer
    {
        /// <summary>Clicks the object; false when it is hidden or nothing on it or above it handles clicks.</summary>
        public static bool Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            for (var t = target.transform; t != null; t = t.parent)
            {
                var handlers = t.GetComponents<IPointerClickHandler>().Where(h => ((Behaviour)h).isActiveAndEnabled).ToArray();
                if (handlers.Length > 0)
                {
                    foreach (var h in handlers)
                    {
                        h.OnPointerClick(new PointerEventData());
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
