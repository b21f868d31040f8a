using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// The desktop viewer's 2D menu canvas; UICamera is the camera that draws it.
    /// </summary>
    public class DesktopViewer2DMenuController : MonoBehaviour
    {
        [SerializeField]
        private Camera uiCamera;

        public Camera UICamera
        {
            get { return uiCamera; }
        }
    }
}
