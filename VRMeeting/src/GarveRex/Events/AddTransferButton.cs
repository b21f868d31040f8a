using UnityEngine;

namespace GarveRex.Events
{
    /// <summary>
    /// Raised for a transfer button marker: its collider and looks, the delay before a press acts
    /// and the object whose pose the user is moved to.
    /// </summary>
    public class AddTransferButton
    {
        public readonly GameObject theGameobject;
        public readonly BoxCollider btnCollider;
        public readonly GameObject normalButton;
        public readonly GameObject hoverButton;
        public readonly GameObject pressedButton;
        public readonly float delayTime;
        public readonly GameObject destinationObject;

        public AddTransferButton(GameObject go, BoxCollider collider, GameObject normal, GameObject hover, GameObject pressed, float delay, GameObject destination)
        {
            this.theGameobject = go;
            this.btnCollider = collider;
            this.normalButton = normal;
            this.hoverButton = hover;
            this.pressedButton = pressed;
            this.delayTime = delay;
            this.destinationObject = destination;
        }
    }
}
