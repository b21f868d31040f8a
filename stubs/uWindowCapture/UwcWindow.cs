// Stand-in for uWindowCapture's UwcWindow: one window of the desktop device (here each is a monitor's
// desktop), its place on the desktop and the texture its last capture filled.
using UnityEngine;

namespace uWindowCapture
{
    public class UwcWindow
    {
        internal UwcWindow(int id, int desktopIndex, (int x, int y, int width, int height) rect)
        {
            SetRect(rect);
            this.id = id;
            this.desktopIndex = desktopIndex;
            isDesktop = true;
            isVisible = true;
            isValid = true;
        }

        public int id { get; }

        public int desktopIndex { get; }

        /// <summary>Null: a desktop is a top-level window.</summary>
        public UwcWindow parentWindow { get; }

        public bool isDesktop { get; }

        public bool isVisible { get; }

        public bool isValid { get; private set; }

        public int rawX { get; private set; }

        public int rawY { get; private set; }

        public int rawWidth { get; private set; }

        public int rawHeight { get; private set; }

        public CaptureMode captureMode { get; set; } = CaptureMode.WindowsGraphicsCapture;

        public Texture2D texture { get; private set; }

        public void RequestCapture(CapturePriority priority = CapturePriority.High) => UwcManager.RequestCapture(this, priority);

        public void Dispose()
        {
            isValid = false;
            texture = null;
        }

        internal void SetRect((int x, int y, int width, int height) rect)
        {
            (rawX, rawY, rawWidth, rawHeight) = rect;
        }

        internal void Capture()
        {
            texture = StandIn.Desktop.Capture(texture, rawX, rawY, rawWidth, rawHeight);
        }
    }
}
