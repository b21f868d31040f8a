using UnityEngine;
using uWindowCapture;

namespace VRMeeting.PDS.VirtualDesktopManager
{
    /// <summary>
    /// One captured desktop window (a monitor): asks uWindowCapture for the window's image every frame
    /// in its capture mode. Its wireframe marks the monitor when shown.
    /// </summary>
    public class CustomUwcWindowTexture : MonoBehaviour
    {
        [SerializeField]
        private GameObject wireframe = default(GameObject);
        [SerializeField]
        private CapturePriority capturePriority = CapturePriority.High;

        public UwcWindow window = null;
        public int desktopIndex = 0;
        public CaptureMode captureMode = CaptureMode.WindowsGraphicsCapture;

        /// <summary>
        /// True once the window is alive and has been captured at least once.
        /// </summary>
        public bool isValid
        {
            get { return null != window && window.isValid && null != window.texture; }
        }

        public Texture2D getTexture
        {
            get { return window.texture; }
        }

        public void SetWireframeVisible(bool inIsVisible)
        {
            wireframe.SetActive(inIsVisible);
        }

        private void Update()
        {
            if (null != window && window.isValid)
            {
                window.captureMode = captureMode;
                window.RequestCapture(capturePriority);
            }
        }
    }
}
