using UnityEngine;

namespace VRMeeting.Viverse.Bulletin
{
    /// <summary>
    /// A custom scene's bulletin: its tag chooses the content, uiTransform places its UI.
    /// </summary>
    public class ViverseBulletinUIHelper : MonoBehaviour
    {
        public string uiTag = "";
        public Transform uiTransform;

        public void SetUITag(string inTag)
        {
            Debug.Log("[ViverseBulletinUIHelper][SetUITag] " + inTag);
            uiTag = inTag;
        }
    }
}
