using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace VRMeeting.Menu.InteractionMenu
{
    /// <summary>
    /// A button of the in-room menus: a click on it (pointer or controller laser) calls its onClick
    /// handlers.
    /// </summary>
    public class InteractButton : MonoBehaviour, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();

        /// <summary>
        /// A disabled button takes no clicks.
        /// </summary>
        public void SetBtnEnable(bool inIsEnable)
        {
            enabled = inIsEnable;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Debug.Log("[InteractButton][OnPointerClick] " + name);
            onClick.Invoke();
        }
    }
}
