using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Viverse.Portal
{
    /// <summary>
    /// The two states of a portal button: normalBtn opens the portal, pressedBtn (the opened state)
    /// closes it; one of them shows at a time.
    /// </summary>
    public class ViverseOpenSuperAppPortalBtnSwitcher : MonoBehaviour
    {
        public InteractButton normalBtn;
        public InteractButton pressedBtn;

        public void SetOpened(bool inIsOpened)
        {
            normalBtn.gameObject.SetActive(!inIsOpened);
            pressedBtn.gameObject.SetActive(inIsOpened);
        }
    }
}
