using CommonComponent;
using UnityEngine;
using VRMeeting.Events.ViewerMode;
using VRMeeting.NoneVR;

namespace VRMeeting
{
    /// <summary>
    /// The 2D menu of the non-VR viewer: its canvases hold the viewer's panels (found with
    /// GetComponentInChildren) and the common login account panel, shown again when the login web
    /// view canvas turns to the login account page.
    /// </summary>
    public class VRMeeting2DMenuManager : MonoBehaviour
    {
        public static VRMeeting2DMenuManager instance;

        [SerializeField]
        private RectTransform viewerCommonLoginAccountRoot;

        private void Awake()
        {
            instance = this;
        }

        private void OnEnable()
        {
            EventBus.StartListeningEvent<ViewerModeUpdateWebViewCanvasModeEvent>(OnUpdateWebViewCanvasMode);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<ViewerModeUpdateWebViewCanvasModeEvent>(OnUpdateWebViewCanvasMode);
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public RectTransform GetViewerCommonLoginAccountRootRectTrans()
        {
            return viewerCommonLoginAccountRoot;
        }

        public void SetViewerCommonLoginAccountVisible(bool isVisible)
        {
            Debug.Log("[VRMeeting2DMenuManager][SetViewerCommonLoginAccountVisible] " + isVisible);
            viewerCommonLoginAccountRoot.gameObject.SetActive(isVisible);
        }

        private void OnUpdateWebViewCanvasMode(ViewerModeUpdateWebViewCanvasModeEvent evt)
        {
            if (evt.canvasMode == ViewerCommonLoginWebViewCanvasMode.LoginAccount)
            {
                SetViewerCommonLoginAccountVisible(true);
            }
        }
    }
}
