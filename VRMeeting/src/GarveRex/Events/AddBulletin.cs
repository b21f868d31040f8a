using UnityEngine;

namespace GarveRex.Events
{
    /// <summary>
    /// Raised for a bulletin marker: the tag choosing its content and where its UI is placed.
    /// </summary>
    public class AddBulletin
    {
        public readonly GameObject theGameobject;
        public readonly string bulletinTag;
        public readonly Transform bulletinTransform;

        public AddBulletin(GameObject go, string tag, Transform uiTransform)
        {
            this.theGameobject = go;
            this.bulletinTag = tag;
            this.bulletinTransform = uiTransform;
        }
    }
}
