// The virtual desktop's part of the start: the platform and graphics device the host runs on (here
// from STANDIN_PLATFORM / STANDIN_GRAPHICS, e.g. OSXPlayer or Direct3D12; WindowsPlayer and
// Direct3D11 by default) pick the capture path. Places the PDSVirtualDesktopManager with its texture
// manager, the remote desktop manager and a virtual desktop content window's menu with its keyboard
// control, whose desktop is a remote one. The desktop's monitors are the setting
// VRMeeting/ProjectSettings/Desktop.json. `monitor <id>` shows a monitor and prints its texture,
// `mouse <id> <x> <y> <move|leftdown|leftup|rightdown|rightup|wheelup|wheeldown>` works the mouse
// there (not on macOS) and prints the desktop's cursor and mouse events.
using System;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.Rendering;
using VRMeeting.RemoteDesktop;
using Object = UnityEngine.Object;

public static partial class Program
{
    private static void SetupDesktop()
    {
        Engine.Platform = Enum.Parse<RuntimePlatform>(Environment.GetEnvironmentVariable("STANDIN_PLATFORM") ?? "WindowsPlayer");
        Engine.GraphicsDevice = Enum.Parse<GraphicsDeviceType>(Environment.GetEnvironmentVariable("STANDIN_GRAPHICS") ?? "Direct3D11");
        new GameObject("RemoteDesktopManager").AddComponent<RemoteDesktopManager>();
        var manager = Object.Instantiate(Resources.Load<GameObject>("PDS/PDSVirtualDesktopManager")).GetComponent<PDSVirtualDesktopManager>();
        manager.ListenDesktopCapturedEvent(index => Console.WriteLine("[Example][Desktop] monitor captured: " + index));
        var menu = Object.Instantiate(Resources.Load<GameObject>("PDS/ContentWindow/VirtualDesktopMenu"));
        menu.name = "VirtualDesktopMenu";
        menu.transform.position = new Vector3(-1f, 1.2f, 1.5f);
        menu.GetComponent<VirtualDesktopKeyboardControl>().SetIsUseRemoteDesktop(true);
        if (Engine.GraphicsDevice == GraphicsDeviceType.Direct3D12)
        {
            manager.StartCaptureDisplay();
        }

        Commands["monitor"] = arg =>
        {
            int id = int.Parse(arg);
            manager.DisplayMonitor(id);
            Engine.RunUntil(() => false, 5);
            RenderTexture texture = manager.GetMonitorRenderTexture(id);
            Console.WriteLine(texture == null ? "[Example][Desktop] no monitor " + id
                : $"[Example][Desktop] monitor {id}: {manager.GetMonitorWidth(id)}x{manager.GetMonitorHeight(id)}, texture {texture.width}x{texture.height}, centre pixel {Gpu.ReadPixel(texture, texture.width / 2, texture.height / 2)}");
        };
        if (Engine.Platform == RuntimePlatform.OSXPlayer || Engine.Platform == RuntimePlatform.OSXEditor)
        {
            // The macOS path has no mouse control.
            return;
        }
        Commands["mouse"] = arg =>
        {
            var p = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int id = int.Parse(p[0]), x = int.Parse(p[1]), y = int.Parse(p[2]);
            Action<int, int, int> send = p[3] switch
            {
                "leftdown" => manager.SetMouseLeftDownByMonitorId,
                "leftup" => manager.SetMouseLeftUpByMonitorId,
                "rightdown" => manager.SetMouseRightDownByMonitorId,
                "rightup" => manager.SetMouseRightUpByMonitorId,
                "wheelup" => manager.SetMouseWheelUpByMonitorId,
                "wheeldown" => manager.SetMouseWheelDownByMonitorId,
                _ => manager.SetCursorPositionByMonitorId
            };
            send(id, x, y);
            Console.WriteLine($"[Example][Desktop] cursor on monitor {id}: {manager.GetCursorPositionByMonitorId(id)}, desktop cursor {Desktop.Cursor}, events: {string.Join("; ", Desktop.Events.TakeLast(3))}");
        };
    }
}
