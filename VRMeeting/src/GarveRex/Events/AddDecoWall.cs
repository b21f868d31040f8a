using UnityEngine;

namespace GarveRex.Events
{
    /// <summary>
    /// Raised for a marker where the deco wall stands.
    /// </summary>
    public class AddDecoWall
    {
        public readonly GameObject theGameobject;

        public AddDecoWall(GameObject go)
        {
            this.theGameobject = go;
        }
    }
}
