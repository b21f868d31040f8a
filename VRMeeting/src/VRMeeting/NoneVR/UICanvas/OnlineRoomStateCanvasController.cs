using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// The non-VR viewer's room canvas; ViewCamera is the camera the user looks through.
    /// </summary>
    public class OnlineRoomStateCanvasController : MonoBehaviour
    {
        [SerializeField]
        private Camera viewCamera;

        public Camera ViewCamera
        {
            get { return viewCamera; }
        }
    }
}
