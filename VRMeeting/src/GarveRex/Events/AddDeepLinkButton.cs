using UnityEngine;

namespace GarveRex.Events
{
    /// <summary>
    /// Raised for a deep link button marker: its collider and looks, the delay before a press acts,
    /// and the app package or URL it opens.
    /// </summary>
    public class AddDeepLinkButton
    {
        public readonly GameObject theGameobject;
        public readonly BoxCollider btnCollider;
        public readonly GameObject normalButton;
        public readonly GameObject hoverButton;
        public readonly GameObject pressedButton;
        public readonly float delayTime;
        public readonly string packageName;
        public readonly string url;

        public AddDeepLinkButton(GameObject go, BoxCollider collider, GameObject normal, GameObject hover, GameObject pressed, float delay, string package, string link)
        {
            this.theGameobject = go;
            this.btnCollider = collider;
            this.normalButton = normal;
            this.hoverButton = hover;
            this.pressedButton = pressed;
            this.delayTime = delay;
            this.packageName = package;
            this.url = link;
        }
    }
}
