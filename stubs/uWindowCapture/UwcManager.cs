// Stand-in for uWindowCapture's UwcManager (the scene's one manager, made on first use): the windows of
// the user's desktop device (StandIn.Desktop), where each monitor is a top-level desktop window whose
// id is its monitor handle. Each frame it adds and removes desktops as monitors come and go, then
// captures the windows that asked for it, highest priority first. The device has GDI only, so a capture
// in WindowsGraphicsCapture mode fails and raises onDesktopCapturedError.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace uWindowCapture
{
    public class UwcManager : MonoBehaviour
    {
        private static UwcManager s_Instance;

        private readonly UnityEvent m_OnDesktopCapturedError = new UnityEvent();
        private readonly UnityEvent<UwcWindow> m_OnDesktopAdded = new UnityEvent<UwcWindow>();
        private readonly UnityEvent<UwcWindow> m_OnDesktopRemoved = new UnityEvent<UwcWindow>();
        private readonly Dictionary<int, UwcWindow> m_Windows = new Dictionary<int, UwcWindow>();
        private readonly Dictionary<UwcWindow, CapturePriority> m_Requests = new Dictionary<UwcWindow, CapturePriority>();

        private static UwcManager instance => s_Instance ? s_Instance : (s_Instance = FindObjectOfType<UwcManager>() ?? new GameObject("UwcManager").AddComponent<UwcManager>());

        public static UnityEvent onDesktopCapturedError => instance.m_OnDesktopCapturedError;

        public static UnityEvent<UwcWindow> onDesktopAdded => instance.m_OnDesktopAdded;

        public static UnityEvent<UwcWindow> onDesktopRemoved => instance.m_OnDesktopRemoved;

        public static Dictionary<int, UwcWindow> windows => instance.m_Windows;

        public static Point GetCursorPosition()
        {
            Vector2Int cursor = StandIn.Desktop.Cursor;
            return new Point(cursor.x, cursor.y);
        }

        internal static void RequestCapture(UwcWindow window, CapturePriority priority)
        {
            var requests = instance.m_Requests;
            requests[window] = requests.TryGetValue(window, out var asked) && asked < priority ? asked : priority;
        }

        private void Update()
        {
            var monitors = StandIn.Desktop.Monitors;
            foreach (var window in m_Windows.Values.Where(w => w.id > monitors.Count).ToList())
            {
                m_Windows.Remove(window.id);
                m_Requests.Remove(window);
                m_OnDesktopRemoved.Invoke(window);
            }
            for (int i = 0; i < monitors.Count; i++)
            {
                if (m_Windows.TryGetValue(i + 1, out var window))
                {
                    window.SetRect(monitors[i]);
                }
                else
                {
                    window = new UwcWindow(i + 1, i, monitors[i]);
                    m_Windows[window.id] = window;
                    m_OnDesktopAdded.Invoke(window);
                }
            }
            var requested = m_Requests.OrderBy(r => r.Value).Select(r => r.Key).ToList();
            m_Requests.Clear();
            foreach (var window in requested.Where(w => w.isValid))
            {
                if (window.captureMode == CaptureMode.WindowsGraphicsCapture)
                {
                    m_OnDesktopCapturedError.Invoke();
                }
                else
                {
                    window.Capture();
                }
            }
        }
    }
}
