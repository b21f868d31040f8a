/*
 * Wires a pair of buttons to show and hide one portal GameObject. SetCustomSceneDeepLink stores a
 * world pose, a tag and two callbacks, and makes OpenPortal and ClosePortal the buttons' onPressed
 * handlers. Opening moves the portal to the stored pose, activates it, switches the sibling
 * ViverseOpenSuperAppPortalBtnSwitcher to its opened state and runs the opened callback. Closing
 * deactivates the portal, switches the switcher back and runs the closed callback.
 * SetCustomSceneDeepLink must run before either button is pressed, because both handlers read the
 * state it stores.
 */
using System;
using UnityEngine;
using VRMeeting.Viverse.CustomScene;

namespace VRMeeting.Viverse.Portal
{
    /// <summary>
    /// The portal of a portal button: the open button's press shows the portal (the view's portal
    /// object) at the target pose and switches the button to its opened state; the close button's
    /// press hides it again.
    /// </summary>
    public class ViverseDeeplinkPosterUiHelper : MonoBehaviour
    {
        [SerializeField]
        private GameObject portal = null;

        private Vector3 portalPosition = Vector3.zero;
        private Vector3 portalEulerAngles = Vector3.zero;
        private string portalLinkTag = "";
        private Action onPortalOpened = null;
        private Action onPortalClosed = null;

        public void SetCustomSceneDeepLink(ViverseCustomSceneOpenPortalUiHelper inOpenBtn, ViverseCustomSceneOpenPortalUiHelper inCloseBtn,
            Vector3 inPortalPosition, Vector3 inPortalEulerAngles, string inPortalLinkTag, Action inOnPortalOpened, Action inOnPortalClosed, Transform inAnchor)
        {
            Debug.Log("[ViverseDeeplinkPosterUiHelper][SetCustomSceneDeepLink] " + inAnchor.name + ": " + inPortalLinkTag);
            portalPosition = inPortalPosition;
            portalEulerAngles = inPortalEulerAngles;
            portalLinkTag = inPortalLinkTag;
            onPortalOpened = inOnPortalOpened;
            onPortalClosed = inOnPortalClosed;
            // Plain assignment replaces any handler the buttons had, so a later call rebinds them
            // to this helper's newest pose and callbacks.
            inOpenBtn.onPressed = OpenPortal;
            inCloseBtn.onPressed = ClosePortal;
        }

        private void OpenPortal()
        {
            Debug.Log("[ViverseDeeplinkPosterUiHelper][OpenPortal] " + portalLinkTag);
            // The pose is applied before activation, so the portal appears at the stored place
            // rather than where it last stood.
            portal.transform.position = portalPosition;
            portal.transform.eulerAngles = portalEulerAngles;
            portal.SetActive(true);
            // A ViverseOpenSuperAppPortalBtnSwitcher must sit on this same GameObject; it hides
            // normalBtn and shows pressedBtn.
            GetComponent<ViverseOpenSuperAppPortalBtnSwitcher>().SetOpened(true);
            onPortalOpened?.Invoke();
        }

        private void ClosePortal()
        {
            Debug.Log("[ViverseDeeplinkPosterUiHelper][ClosePortal] " + portalLinkTag);
            portal.SetActive(false);
            GetComponent<ViverseOpenSuperAppPortalBtnSwitcher>().SetOpened(false);
            onPortalClosed?.Invoke();
        }
    }
}
