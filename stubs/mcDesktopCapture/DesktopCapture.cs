// Stand-in for mcDesktopCapture (macOS display capture): the displays of the user's desktop device
// (StandIn.Desktop), one captured at a time; GetTexture2D returns that display's current image.
using System.Linq;
using UnityEngine;

namespace mcDesktopCapture
{
    public static class DesktopCapture
    {
        private static Texture2D s_Texture;

        /// <summary>Display ids start at 1 (0 is no display), in the order of the device's monitors.</summary>
        public static DisplayProperty[] DisplayList => StandIn.Desktop.Monitors.Select((m, i) => new DisplayProperty(i + 1, m.width, m.height)).ToArray();

        /// <summary>The display being captured; 0 before StartCapture.</summary>
        public static int NowDisplayId { get; private set; }

        public static void StartCapture(int displayId)
        {
            NowDisplayId = displayId;
        }

        public static Texture2D GetTexture2D()
        {
            var monitors = StandIn.Desktop.Monitors;
            if (NowDisplayId < 1 || NowDisplayId > monitors.Count)
            {
                return null;
            }
            var (x, y, width, height) = monitors[NowDisplayId - 1];
            s_Texture = StandIn.Desktop.Capture(s_Texture, x, y, width, height);
            return s_Texture;
        }
    }
}
