using UnityEngine;

namespace VRMeeting.PDSBigScreen
{
    /// <summary>
    /// A big screen of the room; its index tells the room's screens apart.
    /// </summary>
    public class PDSBigScreenController : MonoBehaviour
    {
        public int screenIndex = 0;

        public void SetScreenIndex(int inIndex)
        {
            Debug.Log("[PDSBigScreenController][SetScreenIndex] " + inIndex);
            screenIndex = inIndex;
        }
    }
}
