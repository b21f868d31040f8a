using UnityEngine;

namespace GarveRex.Events
{
    /// <summary>
    /// Raised for a scene object the user must not teleport onto.
    /// </summary>
    public class AddNonTeleportArea
    {
        public readonly GameObject theGameobject;

        public AddNonTeleportArea(GameObject go)
        {
            this.theGameobject = go;
        }
    }
}
