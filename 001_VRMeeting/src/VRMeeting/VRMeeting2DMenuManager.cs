using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The 2D menu of the non-VR viewer: its canvases hold the viewer's panels (found with
    /// GetComponentInChildren) and the common login account panel.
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
    }
}
