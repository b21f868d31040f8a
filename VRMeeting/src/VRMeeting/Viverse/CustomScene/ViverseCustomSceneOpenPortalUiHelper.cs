using System;
using UnityEngine;

namespace VRMeeting.Viverse.CustomScene
{
    /// <summary>
    /// One state's button of a portal button (open or close): it sits on the marker (the anchor) whose
    /// looks it shows while its state is shown. A click (the InteractButton's onClick in the view)
    /// runs onPressed after the press.
    /// </summary>
    public class ViverseCustomSceneOpenPortalUiHelper : ViverseCustomSceneInteractButtonUiHelper
    {
        /// <summary>
        /// Set by the portal poster: opens or closes its portal.
        /// </summary>
        public Action onPressed = null;

        private int index = 0;

        public void SetIndex(int inIndex)
        {
            index = inIndex;
        }

        public void SetupInteractBtn(GameObject inNormal, GameObject inHover, GameObject inPressed, Transform inAnchor)
        {
            SetupInteractBtn(inNormal, inHover, inPressed);
            transform.SetParent(inAnchor, false);
            if (!isActiveAndEnabled)
            {
                SetLook(null);
            }
        }

        public void OnClickPortalBtn()
        {
            Debug.Log("[ViverseCustomSceneOpenPortalUiHelper][OnClickPortalBtn] " + name + ", index: " + index);
            StartCoroutine(Press(onPressed));
        }

        private void OnEnable()
        {
            SetLook(normalButton);
        }

        private void OnDisable()
        {
            SetLook(null);
        }
    }
}
