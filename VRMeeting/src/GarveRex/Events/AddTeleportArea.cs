using UnityEngine;

namespace GarveRex.Events
{
    /// <summary>
    /// Raised for a scene object the user can teleport onto.
    /// </summary>
    public class AddTeleportArea
    {
        public readonly GameObject theGameobject;

        public AddTeleportArea(GameObject go)
        {
            this.theGameobject = go;
        }
    }
}
