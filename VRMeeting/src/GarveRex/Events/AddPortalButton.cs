using UnityEngine;

namespace GarveRex.Events
{
    /// <summary>
    /// Raised for a portal button marker: the looks of its normal and opened states, the delay
    /// before a press acts, the object giving the portal's pose and the portal's link tag.
    /// </summary>
    public class AddPortalButton
    {
        public readonly GameObject theGameobject;
        public readonly GameObject normalButton;
        public readonly GameObject hoverButton;
        public readonly GameObject pressedButton;
        public readonly GameObject openedNormalButton;
        public readonly GameObject openedHoverButton;
        public readonly GameObject openedPressedButton;
        public readonly float delayTime;
        public readonly GameObject portalObject;
        public readonly string portalLinkTag;

        public AddPortalButton(GameObject go, GameObject normal, GameObject hover, GameObject pressed, GameObject openedNormal, GameObject openedHover, GameObject openedPressed, float delay, GameObject portal, string linkTag)
        {
            this.theGameobject = go;
            this.normalButton = normal;
            this.hoverButton = hover;
            this.pressedButton = pressed;
            this.openedNormalButton = openedNormal;
            this.openedHoverButton = openedHover;
            this.openedPressedButton = openedPressed;
            this.delayTime = delay;
            this.portalObject = portal;
            this.portalLinkTag = linkTag;
        }
    }
}
