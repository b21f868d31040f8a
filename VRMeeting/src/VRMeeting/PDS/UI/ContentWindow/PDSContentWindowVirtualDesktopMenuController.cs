using System;
using UnityEngine;

namespace VRMeeting.PDS.UI.ContentWindow
{
    /// <summary>
    /// The menu of a content window that shows a virtual desktop. Its focus button makes this window
    /// the one the user works in; one window has the focus at a time, so the window that had it loses
    /// it. The registered callbacks hear when this window gains or loses the focus.
    /// </summary>
    public class PDSContentWindowVirtualDesktopMenuController : MonoBehaviour
    {
        private static PDSContentWindowVirtualDesktopMenuController focusedMenuController = null;

        private Action<bool> setFocusCallback = null;

        public void RegisterSetFocusCallback(Action<bool> inCallback)
        {
            setFocusCallback += inCallback;
        }

        public void OnBtnClickToMakeFocus()
        {
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnBtnClickToMakeFocus] " + name);
            if (focusedMenuController == this)
            {
                return;
            }
            PDSContentWindowVirtualDesktopMenuController lastFocusedMenuController = focusedMenuController;
            focusedMenuController = this;
            if (null != lastFocusedMenuController)
            {
                lastFocusedMenuController.setFocusCallback?.Invoke(false);
            }
            setFocusCallback?.Invoke(true);
        }

        private void OnDisable()
        {
            if (focusedMenuController == this)
            {
                focusedMenuController = null;
                setFocusCallback?.Invoke(false);
            }
        }
    }
}
