using UnityEngine;

namespace GarveRex.Events
{
    /// <summary>
    /// Raised for a big screen marker with the index of its screen.
    /// </summary>
    public class AddBigScreen
    {
        public readonly GameObject theGameobject;
        public readonly float screenIndex;

        public AddBigScreen(GameObject go, float index)
        {
            this.theGameobject = go;
            this.screenIndex = index;
        }
    }
}
