/*
 * Exercises the virtual desktop manager and the Windows desktop capturer against a simulated
 * desktop. It covers capture announcements, blitting into per-monitor render textures, cursor and
 * mouse routing, monitor removal, the Direct3D 12 and macOS paths, and the desktop menu's
 * keyboard. Each manager test builds the manager from its prefab through PlaceManager, which
 * records every captured-monitor id in heard. The test then drives the engine with Step or
 * RunUntil and compares texture pixels, desktop events and log entries with the simulated
 * desktop's own values. The constructor boots the engine, sets the two-monitor layout and creates
 * the VR system that the menus read.
 */
using System.Collections.Generic;
using System.Linq;
using Backend;
using CommonComponent;
using StandIn;
using UnityEngine;
using UnityEngine.Rendering;
using VRMeeting.DesktopViewer;
using VRMeeting.PDS.VirtualDesktopManager;
using VRMeeting.RemoteDesktop;
using Xunit;
using Object = UnityEngine.Object;

public class DesktopTests
{
    /// <summary>
    /// Monitor ids in the order the manager raised its desktop-captured event; tests wait on its
    /// count to know every monitor's capture has been reported.
    /// </summary>
    private readonly List<int> heard = new List<int>();

    /// <summary>A desktop of a 2560x1080 monitor and a 1920x1080 one on its right; the VR system.</summary>
    public DesktopTests()
    {
        Host.Boot();
        // Monitor 1 starts at x = 2560, so a monitor-local point on it is shifted by 2560 in
        // desktop space, which the cursor and mouse tests rely on.
        Desktop.SetMonitors((0, 0, 2560, 1080), (2560, 0, 1920, 1080));
        new GameObject("VRSystem").AddComponent<VRSystem>();
    }

    private PDSVirtualDesktopManager PlaceManager()
    {
        var manager = Object.Instantiate(Resources.Load<GameObject>("PDS/PDSVirtualDesktopManager")).GetComponent<PDSVirtualDesktopManager>();
        manager.ListenDesktopCapturedEvent(heard.Add);
        return manager;
    }


    [Fact]
    public void WindowsMonitorsArePublishedAtTheEncoderAreaAndBlittedWhileDisplayed()
    {
        var manager = PlaceManager();
        // Both monitors are announced, id 0 before id 1, within the run limit of 10.
        Assert.True(Engine.RunUntil(() => heard.Count == 2, 10));
        Assert.Equal(new[] { 0, 1 }, heard);
        RenderTexture first = manager.GetMonitorRenderTexture(0);
        // The published texture has the encoder area's size, while the width and height queries
        // still report the monitor's own 2560x1080.
        Assert.Equal((1477, 623), (first.width, first.height));
        Assert.Equal((2560, 1080), (manager.GetMonitorWidth(0), manager.GetMonitorHeight(0)));
        Engine.Step(3);
        // Nothing is blitted before DisplayMonitor, so the texture's last texel is still the zero
        // colour.
        Assert.Equal(default(Color32), Gpu.ReadPixel(first, 1476, 622));

        // A capture error (the desktop has no Windows Graphics Capture) switched every texture to BitBlt.
        Assert.All(manager.GetComponentsInChildren<CustomUwcWindowTexture>(), t => Assert.Equal(uWindowCapture.CaptureMode.BitBlt, t.captureMode));
        // Displaying the same monitor twice matters below: one UnDisplayMonitor is then not enough
        // to stop blitting.
        manager.DisplayMonitor(0);
        manager.DisplayMonitor(0);
        Engine.Step(2);
        // The bottom-right texel of the 1477x623 texture holds the desktop pixel at (2559, 1079),
        // the monitor's own corner, so the whole monitor is scaled into the area; monitor 1, never
        // displayed, stays blank.
        Assert.Equal(Desktop.PixelAt(2559, 1079), Gpu.ReadPixel(first, 1476, 622));
        Assert.Equal(default(Color32), Gpu.ReadPixel(manager.GetMonitorRenderTexture(1), 0, 0));

        // After the first of two undisplays, the texture released by hand is created again by the
        // next blit, so the monitor is still displayed once; after the second it stays released.
        manager.UnDisplayMonitor(0);
        first.Release();
        Engine.Step(2);
        Assert.True(first.IsCreated());
        manager.UnDisplayMonitor(0);
        first.Release();
        Engine.Step(2);
        Assert.False(first.IsCreated());
    }

    [Fact]
    public void OnlyTheFirstFiveMonitorsAreBlittedAndFourReported()
    {
        // Six 32x18 monitors side by side, monitor i starting at x = i * 32.
        Desktop.SetMonitors(Enumerable.Range(0, 6).Select(i => (i * 32, 0, 32, 18)).ToArray());
        var manager = PlaceManager();
        Assert.True(Engine.RunUntil(() => heard.Count == 6, 10));
        // All six captures are announced, yet the count query reports four.
        Assert.Equal(4, manager.GetMonitorsCount());
        for (int i = 0; i < 6; i++)
        {
            manager.DisplayMonitor(i);
        }
        Engine.Step(3);
        // Monitor 4, the fifth, gets the desktop pixel at its origin x = 4 * 32 = 128; monitor 5
        // is displayed too but never blitted.
        Assert.Equal(Desktop.PixelAt(4 * 32, 0), Gpu.ReadPixel(manager.GetMonitorRenderTexture(4), 0, 0));
        Assert.Equal(default(Color32), Gpu.ReadPixel(manager.GetMonitorRenderTexture(5), 0, 0));
    }

    [Fact]
    public void WindowsCursorAndMouseGoToTheMonitorOnTheDesktop()
    {
        var manager = PlaceManager();
        Assert.True(Engine.RunUntil(() => heard.Count == 2, 10));
        // Monitor-local (100, 50) on monitor 1 becomes desktop (2560 + 100, 50) = (2660, 50);
        // reading back gives the local point on monitor 1 and zero on monitor 0, which the cursor
        // is not on.
        manager.SetCursorPositionByMonitorId(1, 100, 50);
        Assert.Equal(new Vector2Int(2660, 50), Desktop.Cursor);
        Assert.Equal(new Vector2(100, 50), manager.GetCursorPositionByMonitorId(1));
        Assert.Equal(Vector2.zero, manager.GetCursorPositionByMonitorId(0));

        // Each button event is sent at its monitor's shifted point, with 2560 added to x on
        // monitor 1 and nothing on monitor 0; wheel up and down are sent as +120 and -120.
        manager.SetMouseLeftDownByMonitorId(1, 10, 20);
        manager.SetMouseLeftUpByMonitorId(1, 11, 20);
        manager.SetMouseRightDownByMonitorId(0, 12, 20);
        manager.SetMouseRightUpByMonitorId(0, 13, 20);
        manager.SetMouseWheelUpByMonitorId(0, 14, 20);
        manager.SetMouseWheelDownByMonitorId(1, 15, 20);
        Assert.Equal(new[] { "LeftDown at (2570, 20)", "LeftUp at (2571, 20)", "RightDown at (12, 20)", "RightUp at (13, 20)", "Wheel 120 at (14, 20)", "Wheel -120 at (2575, 20)" }, Desktop.Events);
    }

    [Fact]
    public void RemovedDesktopReleasesItsTexture()
    {
        var manager = PlaceManager();
        Assert.True(Engine.RunUntil(() => heard.Count == 2, 10));
        RenderTexture second = manager.GetMonitorRenderTexture(1);
        // Unplugging monitor 1 shrinks the list within two steps and destroys its texture, which
        // Unity's overloaded == then reports as null.
        Desktop.SetMonitors((0, 0, 2560, 1080));
        Engine.Step(2);
        Assert.Equal(1, manager.GetMonitorsCount());
        Assert.True(second == null);
        Assert.False(manager.isMonitorAvailable(1));
    }

    [Fact]
    public void WithDirect3D12OnWindowsEveryQueryGoesToTheWindowsCapturer()
    {
        // With Direct3D 12 the manager answers from the Windows capturer, so count and size are
        // known without waiting for capture events, and the texture has the monitor's full
        // 1920x1080.
        Engine.GraphicsDevice = GraphicsDeviceType.Direct3D12;
        var manager = PlaceManager();
        Assert.Equal(2, manager.GetMonitorsCount());
        Assert.Equal((1920, 1080), (manager.GetMonitorWidth(1), manager.GetMonitorHeight(1)));
        manager.StartCaptureDisplay();
        RenderTexture second = manager.GetMonitorRenderTexture(1);
        // The last texel gets a non-zero alpha once capture has written it, and it matches the
        // desktop pixel at 2560 + 1919 on monitor 1.
        Assert.True(Engine.RunUntil(() => Gpu.ReadPixel(second, 1919, 1079).a != 0, 100));
        Assert.Equal(Desktop.PixelAt(2560 + 1919, 1079), Gpu.ReadPixel(second, 1919, 1079));

        manager.SetCursorPositionByMonitorId(1, 5, 6);
        Assert.Equal(new Vector2(5, 6), manager.GetCursorPositionByMonitorId(1));
        manager.SetMouseLeftDownByMonitorId(1, 7, 8);
        // The wheel ignores the (0, 0) it is given and is sent at the cursor that the preceding
        // click left at (2567, 8).
        manager.SetMouseWheelDownByMonitorId(1, 0, 0);
        Assert.Equal(new[] { "LeftDown at (2567, 8)", "Wheel -120 at (2567, 8)" }, Desktop.Events);
    }

    [Fact]
    public void MacDisplaysReplaceTheListAndTheCapturedOneIsBlittedIntoItsMonitor()
    {
        // On macOS the captured display list replaces the monitor list; monitor 0's texture has
        // the display's full size, read at its last texel, and monitor 1 is listed with its width
        // but not blitted.
        Engine.Platform = RuntimePlatform.OSXPlayer;
        var manager = PlaceManager();
        Engine.Step(2);
        Assert.Equal(new[] { 0, 1 }, heard);
        Assert.Equal(1920, manager.GetMonitorWidth(1));
        Assert.Equal(Desktop.PixelAt(2559, 1079), Gpu.ReadPixel(manager.GetMonitorRenderTexture(0), 2559, 1079));
        Assert.Equal(default(Color32), Gpu.ReadPixel(manager.GetMonitorRenderTexture(1), 0, 0));
    }

    [Fact]
    public void WindowsCapturerCopiesEachMonitorOnItsThreadUntilStopped()
    {
        // The capturer is used alone here: its monitor list is refreshed before any call refers to
        // a monitor index.
        var capturer = new GameObject("Capturer").AddComponent<WindowsDesktopCapturer>();
        capturer.RefreshMonitorList();
        Assert.Equal(new[] { "Monitor 1 (2560x1080)", "Monitor 2 (1920x1080)" }, capturer.GetAllMonitorInfos());
        capturer.StartCapture();
        RenderTexture second = capturer.GetCaptureRenderTexture(1);
        Assert.True(Engine.RunUntil(() => Gpu.ReadPixel(second, 10, 20).a != 0, 100));
        Assert.Equal(Desktop.PixelAt(2570, 20), Gpu.ReadPixel(second, 10, 20));
        // The capture thread's end is already logged when StopCapture returns.
        capturer.StopCapture();
        Assert.Contains((LogType.Log, "[CaptureThreadLoop] Capture thread loop ended"), Engine.Log.ToArray());
    }

    [Fact]
    public void WindowsCapturerClicksDragsAndScrollsOnTheDesktop()
    {
        var capturer = new GameObject("Capturer").AddComponent<WindowsDesktopCapturer>();
        capturer.RefreshMonitorList();
        Assert.True(capturer.SetCursorPositionOnMonitor(1, new Vector2(5, 6)));
        Assert.Equal(new Vector2(5, 6), capturer.GetCursorPointOnMonitor(1));
        // A monitor the cursor is not on reports (-1, -1), unlike the manager's zero vector.
        Assert.Equal(new Vector2(-1, -1), capturer.GetCursorPointOnMonitor(0));
        Assert.True(capturer.ClickAtPositionOnMonitor(1, new Vector2(10, 20)));
        Assert.True(capturer.RightClickAtPositionOnMonitor(0, new Vector2(30, 40)));
        // Scrolls go to the cursor that the right click left at (30, 40), as notches times 120: 3
        // gives 360 and 2 gives -240.
        capturer.SimulateMouseScrollUp(3);
        capturer.SimulateMouseScrollDown(2);
        // The drag presses at once, moves the cursor over 0.1 s, reaching the midpoint (50, 25)
        // after five steps, and releases at the end point later.
        Assert.True(capturer.DragFromToOnMonitor(0, new Vector2(0, 0), new Vector2(100, 50), 0.1f));
        Assert.Equal("LeftDown at (0, 0)", Desktop.Events.Last());
        Engine.Step(5);
        Assert.Equal(new Vector2Int(50, 25), Desktop.Cursor);
        Assert.True(Engine.RunUntil(() => Desktop.Events.Last() == "LeftUp at (100, 50)", 10));
        Assert.Equal(new[] { "LeftDown at (2570, 20)", "LeftUp at (2570, 20)", "RightDown at (30, 40)", "RightUp at (30, 40)", "Wheel 360 at (30, 40)", "Wheel -240 at (30, 40)", "LeftDown at (0, 0)", "LeftUp at (100, 50)" }, Desktop.Events);

        // An index past the two monitors returns false and logs a warning instead of sending
        // input.
        Assert.False(capturer.ClickAtPositionOnMonitor(2, new Vector2(1, 1)));
        Assert.Contains((LogType.Warning, "[ClickAtPositionOnMonitor] Invalid monitor index: 2"), Engine.Log);
    }

    private static GameObject PlaceMenu(string name)
    {
        var menu = Object.Instantiate(Resources.Load<GameObject>("PDS/ContentWindow/VirtualDesktopMenu"));
        menu.name = name;
        return menu;
    }

    /// <summary>
    /// Fails the test if the object at the path is missing or refuses the click.
    /// </summary>
    private static void Click(string path) => Assert.True(Pointer.Click(GameObject.Find(path)));

    private static bool KeyboardShown() => GameObject.Find("InRoomKeyboard(Clone)") != null;

    [Fact]
    public void DesktopKeyboardSendsToTheRemoteDesktopWhileItIsInUse()
    {
        // The list of what the remote desktop route received is static, so it is cleared before
        // this test records into it.
        Host.StartServer();
        RemoteDesktopRoutes.Received.Clear();
        new GameObject("KeyboardManager").AddComponent<VRMeeting.Menu.MultiLanguageKeyboardManager>();
        new GameObject("RemoteDesktopManager").AddComponent<RemoteDesktopManager>();
        var control = PlaceMenu("Desktop").GetComponent<VirtualDesktopKeyboardControl>();
        Click("Desktop/KeyboardButton");
        Assert.True(KeyboardShown());
        // Keys typed before SetIsUseRemoteDesktop(true) send nothing; only the seven sends that
        // follow are counted.
        foreach (var key in new[] { "x", "OUTPUT", "ENTER" })
        {
            Click("InRoomKeyboard(Clone)/Keys/" + key);
        }
        control.SetIsUseRemoteDesktop(true);
        // Letters are held until OUTPUT and sent as one type command, "type hi" then "type o";
        // DELETE, ENTER, the arrows and ESC are each sent at once as clicks of backspace, enter,
        // left, right and escape.
        foreach (var key in new[] { "h", "i", "OUTPUT", "o", "OUTPUT", "DELETE", "ENTER", "LEFTARROW", "RIGHTARROW", "ESC" })
        {
            Click("InRoomKeyboard(Clone)/Keys/" + key);
        }
        Assert.True(Engine.RunUntil(() => Engine.Log.Count(l => l.message.StartsWith("[RemoteDesktopManager][Send]")) == 7));
        Assert.Equal(new[] { "type hi", "type o", "click backspace", "click enter", "click left", "click right", "click escape" }, RemoteDesktopRoutes.Received);

        PlaceMenu("Other");
        // Focusing another menu hides the keyboard, and the desktop's button shows it again.
        Click("Other/FocusButton");
        Assert.False(KeyboardShown());
        Click("Desktop/KeyboardButton");
        Assert.True(KeyboardShown());
        // Disabling the button hides the keyboard and makes the button refuse clicks.
        control.DisableKeyboardBtn();
        Assert.False(KeyboardShown());
        Assert.False(Pointer.Click(GameObject.Find("Desktop/KeyboardButton")));
    }

    [Fact]
    public void DesktopKeyboardButtonIsHiddenInNonVrMode()
    {
        VRSystem.instance.IsNonVRMode = true;
        PlaceMenu("Desktop");
        // In non-VR mode the menu has no keyboard button, so the path finds nothing.
        Assert.Null(GameObject.Find("Desktop/KeyboardButton"));
    }
}
