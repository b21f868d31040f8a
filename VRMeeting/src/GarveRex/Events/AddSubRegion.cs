using UnityEngine;

namespace GarveRex.Events
{
    /// <summary>
    /// Raised for a subregion marker of the scene.
    /// </summary>
    public class AddSubRegion
    {
        public readonly GameObject theGameobject;

        public AddSubRegion(GameObject go)
        {
            this.theGameobject = go;
        }
    }
}
