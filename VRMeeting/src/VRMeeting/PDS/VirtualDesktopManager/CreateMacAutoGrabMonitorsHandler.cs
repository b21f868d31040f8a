using System.Collections.Generic;
using mcDesktopCapture;
using UnityEngine;
using UnityEngine.Events;

namespace VRMeeting.PDS.VirtualDesktopManager
{
    /// <summary>
    /// On macOS: grabs every display at once. Handle makes one monitor entry per display, with a render
    /// texture of the display's size, starts capturing the main (first) display and sends the list.
    /// </summary>
    public class CreateMacAutoGrabMonitorsHandler : MonoBehaviour
    {
        public UnityEvent<List<PDSVirtualDesktopManager.GrabMonitorClass>> OnGrabMonitorsUpdateEvent = new UnityEvent<List<PDSVirtualDesktopManager.GrabMonitorClass>>();

        public void Handle()
        {
            DisplayProperty[] displays = DesktopCapture.DisplayList;
            List<PDSVirtualDesktopManager.GrabMonitorClass> monitors = new List<PDSVirtualDesktopManager.GrabMonitorClass>();
            foreach (DisplayProperty display in displays)
            {
                RenderTexture renderTexture = new RenderTexture(display.width, display.height, 0, RenderTextureFormat.ARGB32);
                renderTexture.name = "CreateMacAutoGrabMonitorsHandler-renderTex-" + display.id;
                renderTexture.Create();
                monitors.Add(new PDSVirtualDesktopManager.GrabMonitorClass(renderTexture, 0, false, null, false, null));
            }
            if (displays.Length > 0)
            {
                DesktopCapture.StartCapture(displays[0].id);
            }
            Debug.Log("[CreateMacAutoGrabMonitorsHandler][Handle] displays : " + displays.Length);
            OnGrabMonitorsUpdateEvent.Invoke(monitors);
        }
    }
}
