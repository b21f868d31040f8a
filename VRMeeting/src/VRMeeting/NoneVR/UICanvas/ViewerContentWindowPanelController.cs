using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// The content window panel of the non-VR viewer's 2D menu, under a canvas whose CanvasScaler sets
    /// its reference resolution. Panels shown inside the viewer window are parented to it.
    /// </summary>
    public class ViewerContentWindowPanelController : MonoBehaviour
    {
    }
}
