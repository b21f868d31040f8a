/*
 * Keeps an ordered list of captured monitors, each paired with a render texture that other code
 * reads by list position, and forwards cursor and mouse input to those monitors. At startup it
 * picks one of three capture paths. On Windows with Direct3D 12 it adds a WindowsDesktopCapturer
 * and sends most queries and input to it. On macOS a CreateMacAutoGrabMonitorsHandler supplies the
 * list and Update blits the current display's frame. Otherwise uWindowCapture desktop events
 * create scaled render textures that are refreshed each frame while in use. Listeners added
 * through ListenDesktopCapturedEvent get the list index of each new monitor, which is the id every
 * accessor takes.
 */
using System;
using System.Collections.Generic;
using mcDesktopCapture;
using UnityEngine;
using uWindowCapture;
using VRMeeting.DesktopViewer;
using VRMeeting.PDS.VirtualDesktopManager;

public class PDSVirtualDesktopManager : MonoBehaviour {

    /// <summary>
    /// One captured monitor: its published render texture, a count of outstanding DisplayMonitor
    /// calls, flags stored for callers, and on the window-capture path the source window texture.
    /// </summary>
    public class GrabMonitorClass {
        public RenderTexture renderTexture;
        public int usedCount;
        public bool isOpenPrivateWindow;
        public GameObject rootObj;
        public bool isGrabTexture;
        public bool isPublished;
        public CustomUwcWindowTexture windowTexture;
        /// <summary>
        /// isGrabTexture is not a parameter and starts false until DisplayMonitor sets it.
        /// </summary>
        public GrabMonitorClass(RenderTexture renderTexture, int usedCount, bool isOpenPrivateWindow, GameObject rootObj, bool isPublished, CustomUwcWindowTexture windowTexture) {
            this.renderTexture = renderTexture;
            this.usedCount = usedCount;
            this.isOpenPrivateWindow = isOpenPrivateWindow;
            this.rootObj = rootObj;
            this.isPublished = isPublished;
            this.windowTexture = windowTexture;
        }
    }

    private static PDSVirtualDesktopManager mgr;

    /// <summary>
    /// Lazily found singleton: the first read searches the scene and caches the result. If none is
    /// found it logs an error and returns null, and the next read searches again.
    /// </summary>
    public static PDSVirtualDesktopManager instance {
        get {
            if (null == mgr) {
                mgr = FindObjectOfType(typeof(PDSVirtualDesktopManager)) as PDSVirtualDesktopManager;
                if (null == mgr) {
                    Debug.LogError("There need to be one active PDSVirtualDesktopManager script on a GameObject in your scene.");
                }
            }
            return mgr;
        }
    }

    /// <summary>
    /// Fires with the grabMonitors index of a newly added monitor.
    /// </summary>
    private Action<int> OnDesktopTextureCapturedEvent;

    [SerializeField] private CustomUwcWindowTextureManager customUwcWindowTextureManager;
    [SerializeField] private Material blitTextureMaterial;

    private float timer = 0f;

    [SerializeField] private CreateMacAutoGrabMonitorsHandler createMacAutoGrabMonitorsHandler;

    /// <summary>
    /// List positions are the monitor ids the accessors take; removing an entry shifts every later
    /// entry's id down by one.
    /// </summary>
    private List<GrabMonitorClass> grabMonitors = new List<GrabMonitorClass>();

    private WindowsDesktopCapturer windowsDesktopCapturer;
    /// <summary>
    /// True only on Windows editor or player running Direct3D 12. It is set in Awake and read by
    /// Start, OnDestroy and most accessors to choose the capturer path over grabMonitors.
    /// </summary>
    private bool isWinAndDx12;

    private void Awake()
    {
        isWinAndDx12 = UnityEngine.Rendering.GraphicsDeviceType.Direct3D12 == SystemInfo.graphicsDeviceType && (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer);
        // The capturer is added to this GameObject at most once, and its monitor list is refreshed
        // right away.
        if (isWinAndDx12 && null == windowsDesktopCapturer)
        {
            windowsDesktopCapturer = this.gameObject.AddComponent<WindowsDesktopCapturer>();
            if (null != windowsDesktopCapturer)
            {
                windowsDesktopCapturer.RefreshMonitorList();
            }
        }
    }

    void Start() {
        // On macOS the handler is added at runtime, replacing any serialized reference.
        // Subscribing before Handle means an update raised during Handle still reaches
        // OnGrabMonitorsUpdated.
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer) {
            createMacAutoGrabMonitorsHandler = this.gameObject.AddComponent<CreateMacAutoGrabMonitorsHandler>();
            createMacAutoGrabMonitorsHandler.OnGrabMonitorsUpdateEvent.AddListener(OnGrabMonitorsUpdated);
            createMacAutoGrabMonitorsHandler.Handle();
        } else
        {
            if (isWinAndDx12)
            {
                // The Direct3D 12 path subscribes to no uWindowCapture or texture-manager events;
                // the capturer is queried directly instead.
                return;
            }
            // 監聽視窗偵測到與執行緒監聽事件
            UwcManager.onDesktopCapturedError.AddListener(OnDesktopCapturedError);
            UwcManager.onDesktopAdded.AddListener(OnDesktopAdded);
            UwcManager.onDesktopRemoved.AddListener(OnDesktopRemoved);
            // 監聽視窗catch事件
            customUwcWindowTextureManager.onWindowTextureAdded.AddListener(OnWindowTextureAdded);
            customUwcWindowTextureManager.onWindowTextureRemoved.AddListener(OnWindowTextureRemoved);
        }
    }


    /// <summary>
    /// Uses the same platform split as Start, so each listener added there is removed here.
    /// </summary>
    void OnDestroy() {
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer) {
            createMacAutoGrabMonitorsHandler.OnGrabMonitorsUpdateEvent.RemoveListener(OnGrabMonitorsUpdated);
        }
        else
        {
            if (isWinAndDx12)
            {
                return;
            }
            UwcManager.onDesktopCapturedError.RemoveListener(OnDesktopCapturedError);
            UwcManager.onDesktopAdded.RemoveListener(OnDesktopAdded);
            UwcManager.onDesktopRemoved.RemoveListener(OnDesktopRemoved);
            customUwcWindowTextureManager.onWindowTextureAdded.RemoveListener(OnWindowTextureAdded);
            customUwcWindowTextureManager.onWindowTextureRemoved.RemoveListener(OnWindowTextureRemoved);
        }
    }

    /// <summary>
    /// If uWindowCapture knows any windows, all window textures are switched to BitBlt capture
    /// mode; with none there is nothing to switch.
    /// </summary>
    private void OnDesktopCapturedError() {
        Debug.Log("[PDSVirtualDesktopManager][OnDesktopCapturedError]");

        Dictionary<int, UwcWindow> windows = UwcManager.windows;
        if (windows == null || windows.Count == 0) {
            Debug.Log("[PDSVirtualDesktopManager][OnDesktopCapturedError] windows == null || Count == 0, return");
            return;
        }

        customUwcWindowTextureManager.UpdateAllWindowTexturesCaptureModeBitBlt();
    }

    private void OnDesktopAdded(UwcWindow window) {
        // Only top-level, visible desktop windows are treated as monitors; child windows and
        // ordinary windows are ignored.
        if (window.parentWindow != null) {
            return;
        }

        if (!window.isVisible || !window.isDesktop) {
            return;
        }

        Debug.Log("[PDSVirtualDesktop] : Detect monitor window with id " + window.id);
        
        window.RequestCapture(CapturePriority.High);

        customUwcWindowTextureManager.AddWindowTexture(window);
    }

    private void OnDesktopRemoved(UwcWindow window) {
        customUwcWindowTextureManager.RemoveWindowTexture(window);
        window.Dispose();
    }

    private void OnWindowTextureAdded(CustomUwcWindowTexture customUwcWindowTexture)
    {
        // 1280x720 are defaults only; both are overwritten by the encode size the Agora service
        // reports.
        int encodeWidth = 1280;
        int encodeHeight = 720;
        SyncImage.AgoraEngineService agoraEngineService = new SyncImage.AgoraEngineService();
        encodeWidth = agoraEngineService.GetEncodeSize().x;
        encodeHeight = agoraEngineService.GetEncodeSize().y;
        // The height keeps the window's aspect ratio while the pixel count stays near the encode
        // area: h = floor(sqrt(W*H / aspect)). For a 1280x720 encode and a 1920x1200 monitor,
        // aspect is 1.6, 921600 / 1.6 = 576000, and sqrt gives 758.9, so h = 758. The width below
        // is then round(1.6 * 758) = 1213.
        int pubTexHeight = Mathf.FloorToInt(Mathf.Sqrt((float)(encodeWidth * encodeHeight) / ((float)customUwcWindowTexture.window.rawWidth / customUwcWindowTexture.window.rawHeight)));
        
        // Uses ARGB32 with no depth buffer; the width is the aspect ratio times the height,
        // rounded.
        RenderTexture renderTexture = new RenderTexture(Mathf.RoundToInt(((float)customUwcWindowTexture.window.rawWidth / customUwcWindowTexture.window.rawHeight) * pubTexHeight), pubTexHeight, 0, RenderTextureFormat.ARGB32);
        renderTexture.name = "PDSVirtualDesktopManager-renderTex";
        // Mipmaps exist but are not generated automatically; Update calls GenerateMips after each
        // blit. anisoLevel 4 keeps the texture sharper when it is viewed at an angle.
        renderTexture.autoGenerateMips = false;
        renderTexture.useMipMap = true;
        renderTexture.anisoLevel = 4;
        renderTexture.Create();

        Debug.LogFormat("[PDSVirtualDesktopManager] : Create pubished texture for monitor {0}, width - {1}, height - {2}", customUwcWindowTexture.desktopIndex, renderTexture.width, renderTexture.height);

        // A new entry starts with zero users, its private window closed, no root object, and
        // unpublished.
        GrabMonitorClass grabMonitor = new GrabMonitorClass(renderTexture, 0, false, null, false, customUwcWindowTexture);
        grabMonitors.Add(grabMonitor);
        // Listeners receive the entry's position in grabMonitors, the id every accessor takes; the
        // desktop index can differ from it once a monitor was removed.
        OnDesktopTextureCapturedEvent?.Invoke(grabMonitors.Count - 1);
    }

    /// <summary>
    /// Finds the entry that wraps this texture, releases its render texture and removes it. Only
    /// the first match is removed, and later entries' ids drop by one.
    /// </summary>
    private void OnWindowTextureRemoved(CustomUwcWindowTexture customUwcWindowTexture)
    {
        for (int i = 0; i < grabMonitors.Count; i++) {
            if (grabMonitors[i].windowTexture == customUwcWindowTexture) {
                ReleaseRenderTexture(ref grabMonitors[i].renderTexture);
                grabMonitors.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// macOS path: the handler's list replaces grabMonitors entirely, and listeners are told every
    /// index from 0 upward, including monitors they already knew about.
    /// </summary>
    private void OnGrabMonitorsUpdated(List<GrabMonitorClass> monitors) {
        Debug.Log("[PDSVirtualDesktopManager][OnGrabMonitorsUpdated]");

        grabMonitors.Clear();

        for (int i = 0; i < monitors.Count; ++i)
        {
            grabMonitors.Add(monitors[i]);
            OnDesktopTextureCapturedEvent?.Invoke(i);
        }
    }

    void Update() {
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer) {
            // Only a positive display id means macOS capture has a current display. Its frame is
            // blitted into the grabMonitors entry at the same position that display has in
            // DisplayList.
            int nowMonitorDisplayID = DesktopCapture.NowDisplayId;
            if (nowMonitorDisplayID > 0 ) {
                Texture2D tex2D = DesktopCapture.GetTexture2D();
                if (tex2D == null)
                {
                    return;
                }
                DisplayProperty[] monitors = DesktopCapture.DisplayList;
                if(monitors == null || monitors.Length == 0)
                {
                    return;
                }
                for (int i = 0; i < monitors.Length; i++)
                {
                    if (monitors[i].id == nowMonitorDisplayID)
                    {
                        // i indexes both DisplayList and grabMonitors, so grabMonitors must follow
                        // DisplayList order. Nothing is drawn while the list is empty or that
                        // entry has no texture.
                        if (grabMonitors.Count == 0 || grabMonitors[i].renderTexture == null)
                        {
                            return;
                        }
                        Graphics.Blit(tex2D, grabMonitors[i].renderTexture, blitTextureMaterial);
                    }
                }
            }

        } else {
            // limit to max 4 monitors
            for (int i = 0; i < grabMonitors.Count; i++)
            {
                // Entries at index 5 and above are skipped.
                if(i > 4)
                {
                    // do nothing
                }
                else if(grabMonitors[i].windowTexture.isValid && grabMonitors[i].usedCount > 0)
                {
                    // An entry is refreshed only while its source is valid and at least one
                    // DisplayMonitor call is outstanding, so unused monitors cost no blit. Mips
                    // are rebuilt after each blit because autoGenerateMips is off.
                    Graphics.Blit(grabMonitors[i].windowTexture.getTexture, grabMonitors[i].renderTexture, blitTextureMaterial);
                    grabMonitors[i].renderTexture.GenerateMips();
                }
            }
        }
    }

    /// <summary>
    /// Tests the cursor against the monitor's rectangle in raw desktop coordinates. For a 1920x1080
    /// monitor at (1920,0), x from 1920 to 3839 and y from 0 to 1079 count as inside.
    /// </summary>
    private bool  IsCursorInDesktop(int index, Point cursorPoint)
    {
        int topLeftX = grabMonitors[index].windowTexture.window.rawX;
        int topLeftY = grabMonitors[index].windowTexture.window.rawY;
        int bottomRightX = grabMonitors[index].windowTexture.window.rawX + grabMonitors[index].windowTexture.window.rawWidth;
        int bottomRightY = grabMonitors[index].windowTexture.window.rawY + grabMonitors[index].windowTexture.window.rawHeight;

        // The right and bottom edges are exclusive: the pixel past them is the next monitor's.
        if (cursorPoint.x >= topLeftX && cursorPoint.x < bottomRightX && cursorPoint.y >= topLeftY && cursorPoint.y < bottomRightY)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Callbacks receive the grabMonitors index; monitors added before subscribing are not
    /// replayed.
    /// </summary>
    public void ListenDesktopCapturedEvent(Action<int> callback) {
        OnDesktopTextureCapturedEvent += callback;
    }

    public void RemoveDesktopCapturedEvent(Action<int> callback) {
        OnDesktopTextureCapturedEvent -= callback;
    }

    /// <summary>
    /// On Direct3D 12 a monitor is available when the capturer returns non-empty info for it.
    /// Otherwise the id must be in range and its window non-null and valid.
    /// </summary>
    public bool isMonitorAvailable(int monitorId)
    {
        if (isWinAndDx12)
        {
            if (string.IsNullOrEmpty(windowsDesktopCapturer.GetMonitorInfo(monitorId)))
            {
                Debug.LogError(string.Format("[PDSVirtualDesktopManager][isMonitorAvailable] monitor {0} NULL, return", monitorId));
                return false;
            }
            return true;
        }
        else
        {
            if (monitorId >= grabMonitors.Count || monitorId < 0)
            {
                return false;
            }

            UwcWindow desktop = grabMonitors[monitorId].windowTexture.window;
            if (desktop == null)
            {
                Debug.LogError(string.Format("[PDSVirtualDesktopManager][isMonitorAvailable] monitor {0} NULL, return", monitorId));
                return false;
            }
            return desktop.isValid;
        }
    }

    /// <summary>
    /// Returns null for an out-of-range id, or on Direct3D 12 when no capturer exists.
    /// </summary>
    public RenderTexture GetMonitorRenderTexture(int monitorId)
    {
        if (isWinAndDx12)
        {
            if (null != windowsDesktopCapturer && monitorId < windowsDesktopCapturer.GetMonitorCount() && monitorId >= 0)
            {
                return windowsDesktopCapturer.GetCaptureRenderTexture(monitorId);
            }
        }
        else
        {
            if (monitorId < grabMonitors.Count && monitorId >= 0)
            {
                return grabMonitors[monitorId].renderTexture;
            }
        }

        return null;
    }

    /// <summary>
    /// Same lookup and null cases as GetMonitorRenderTexture.
    /// </summary>
    public RenderTexture GetSelfMonitorRenderTexture(int monitorId) {
        if (isWinAndDx12)
        {
            if (null != windowsDesktopCapturer && monitorId < windowsDesktopCapturer.GetMonitorCount() && monitorId >= 0)
            {
                return windowsDesktopCapturer.GetCaptureRenderTexture(monitorId);
            }
        }
        else
        {
            if (monitorId < grabMonitors.Count && monitorId >= 0)
            {
                return grabMonitors[monitorId].renderTexture;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns -1 for an out-of-range id. On macOS it gives the render texture's width; on the
    /// window-capture path it gives the source window's raw width, which can differ from the scaled
    /// published texture.
    /// </summary>
    public int GetMonitorWidth(int monitorId) {
        if (isWinAndDx12)
        {
            if (null != windowsDesktopCapturer && monitorId < windowsDesktopCapturer.GetMonitorCount() && monitorId >= 0)
            {
                return windowsDesktopCapturer.GetCaptureTextureWidth(monitorId);
            }
        }
        else
        {
            if (monitorId < grabMonitors.Count && monitorId >= 0)
            {
                if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
                {
                    return grabMonitors[monitorId].renderTexture.width;
                }
                else
                {
                    return grabMonitors[monitorId].windowTexture.window.rawWidth;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Height counterpart of GetMonitorWidth, with the same -1 result and platform split.
    /// </summary>
    public int GetMonitorHeight(int monitorId) {
        if (isWinAndDx12)
        {
            if (null != windowsDesktopCapturer && monitorId < windowsDesktopCapturer.GetMonitorCount() && monitorId >= 0)
            {
                return windowsDesktopCapturer.GetCaptureTextureHeight(monitorId);
            }
        }
        else
        {
            if (monitorId < grabMonitors.Count && monitorId >= 0)
            {
                if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
                {
                    return grabMonitors[monitorId].renderTexture.height;
                }
                else
                {
                    return grabMonitors[monitorId].windowTexture.window.rawHeight;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Each call adds one user, and Update blits the texture while the count is above zero. Pair
    /// each call with UnDisplayMonitor.
    /// </summary>
    public void DisplayMonitor(int monitorId) {
        if (monitorId < grabMonitors.Count && monitorId >= 0)
        {
            grabMonitors[monitorId].isGrabTexture = true;
            grabMonitors[monitorId].usedCount++;
        }
    }

    /// <summary>
    /// Decrements only while isGrabTexture is set. Once the count reaches zero the flag clears, so
    /// extra calls are ignored and the count never goes negative here.
    /// </summary>
    public void UnDisplayMonitor(int monitorId) {
        if (monitorId < grabMonitors.Count && monitorId >= 0)
        {
            if (grabMonitors[monitorId].isGrabTexture)
            {
                grabMonitors[monitorId].usedCount--;
                if(grabMonitors[monitorId].usedCount == 0)
                {
                    grabMonitors[monitorId].isGrabTexture = false;
                }
            }
        }
    }

    /// <summary>
    /// Has an effect only on the Direct3D 12 path, where Awake created the capturer; elsewhere it
    /// logs an error.
    /// </summary>
    public void StartCaptureDisplay()
    {
        if (null != windowsDesktopCapturer)
        {
            windowsDesktopCapturer.StartCapture();
        }
        else
        {
            Debug.LogError("[PDSVirtualDesktopManager][StartCaptureDisplay] windowsDesktopCapturer is null");
        }
    }

    /// <summary>
    /// Outside Direct3D 12 the count is capped at 4, even if grabMonitors holds more entries.
    /// </summary>
    public int GetMonitorsCount() {
        if (isWinAndDx12)
        {
            if (null != windowsDesktopCapturer)
            {
                return windowsDesktopCapturer.GetMonitorCount();
            }
            else
            {
                return 0;
            }
        }
        else
        {
            return grabMonitors.Count > 4 ? 4 : grabMonitors.Count;
        }
    }

    /// <summary>
    /// These per-entry flags are only stored for callers to read back. Out-of-range ids read false,
    /// and writes to them are ignored.
    /// </summary>
    public bool IsPrivateWindowOpened(int monitorId) {
        if (monitorId < grabMonitors.Count && monitorId >= 0)
        {
            return grabMonitors[monitorId].isOpenPrivateWindow;
        }
        return false;
    }

    public void SetPrivateWindow(int monitorId, bool isOpen)
    {
        if (monitorId < grabMonitors.Count && monitorId >= 0)
        {
            grabMonitors[monitorId].isOpenPrivateWindow = isOpen;
        }
    }

    public void SetMonitorPublish(int monitorId, bool isPublished) {
        if (monitorId < grabMonitors.Count && monitorId >= 0)
        {
            grabMonitors[monitorId].isPublished = isPublished;
        }
    }

    public bool GetIsPublicByMonitorId(int monitorId)
    {
        if (monitorId < grabMonitors.Count && monitorId >= 0)
        {
            return grabMonitors[monitorId].isPublished;
        }
        return false;
    }

    /// <summary>
    /// On Direct3D 12 the capturer maps the cursor. Otherwise the global cursor becomes
    /// monitor-local pixels by subtracting the monitor's top-left. Vector2.zero comes back for a
    /// bad id or a cursor on another monitor, which looks the same as the top-left corner.
    /// </summary>
    public Vector2 GetCursorPositionByMonitorId(int monitorId) {
        if (isWinAndDx12)
        {
            return windowsDesktopCapturer.GetCursorPointOnMonitor(monitorId);
        }
        else
        {            
            if (monitorId < grabMonitors.Count && monitorId >= 0)
            {
                Point cursor = UwcManager.GetCursorPosition();
                
                if (IsCursorInDesktop(monitorId, cursor))
                {
                    return new Vector2((cursor.x - grabMonitors[monitorId].windowTexture.window.rawX), (cursor.y - grabMonitors[monitorId].windowTexture.window.rawY));
                }
            }
        }
        return Vector2.zero;
    }

    /// <summary>
    /// x and y are monitor-local pixels, shifted by the monitor's raw top-left into desktop
    /// coordinates. For example, (100,50) on a monitor at (1920,0) lands at (2020,50).
    /// </summary>
    public void SetCursorPositionByMonitorId(int monitorId, int x, int y) {
        if (isWinAndDx12)
        {
            windowsDesktopCapturer.SetCursorPositionOnMonitor(monitorId, new Vector2(x, y));
        }
        else
        {
            if (monitorId < grabMonitors.Count && monitorId >= 0)
            {
                int newX = x + grabMonitors[monitorId].windowTexture.window.rawX;
                int newY = y + grabMonitors[monitorId].windowTexture.window.rawY;
                Utility.setCursorPos(newX, newY);
            }
        }
    }

    /// <summary>
    /// Uses the same local-to-desktop offset as SetCursorPositionByMonitorId; out-of-range ids send
    /// nothing.
    /// </summary>
    public void SetMouseLeftDownByMonitorId(int monitorId, int x, int y) {
        if (isWinAndDx12)
        {
            windowsDesktopCapturer.LeftPressDownAtPositionOnMonitor(monitorId, new Vector2(x, y));
        }
        else
        {
            if (monitorId < grabMonitors.Count && monitorId >= 0)
            {
                int newX = x + grabMonitors[monitorId].windowTexture.window.rawX;
                int newY = y + grabMonitors[monitorId].windowTexture.window.rawY;
                Utility.sendMouseLeftDown(newX, newY);
            }
        }
    }

    public void SetMouseLeftUpByMonitorId(int monitorId, int x, int y) {
        if (isWinAndDx12)
        {
            windowsDesktopCapturer.LeftPressUpAtPositionOnMonitor(monitorId, new Vector2(x, y));
        }
        else
        {
            if (monitorId < grabMonitors.Count && monitorId >= 0)
            {
                int newX = x + grabMonitors[monitorId].windowTexture.window.rawX;
                int newY = y + grabMonitors[monitorId].windowTexture.window.rawY;
                Utility.sendMouseLeftUp(newX, newY);
            }
        }
    }

    public void SetMouseRightDownByMonitorId(int monitorId, int x, int y)
    {
        if (isWinAndDx12)
        {
            windowsDesktopCapturer.RightPressDownAtPositionOnMonitor(monitorId, new Vector2(x, y));
        }
        else
        {
            if (monitorId < grabMonitors.Count && monitorId >= 0)
            {
                int newX = x + grabMonitors[monitorId].windowTexture.window.rawX;
                int newY = y + grabMonitors[monitorId].windowTexture.window.rawY;
                Utility.sendMouseRightDown(newX, newY);
            }
        }
    }

    public void SetMouseRightUpByMonitorId(int monitorId, int x, int y)
    {
        if (isWinAndDx12)
        {
            windowsDesktopCapturer.RightPressUpAtPositionOnMonitor(monitorId, new Vector2(x, y));
        }
        else
        {
            if (monitorId < grabMonitors.Count && monitorId >= 0)
            {
                int newX = x + grabMonitors[monitorId].windowTexture.window.rawX;
                int newY = y + grabMonitors[monitorId].windowTexture.window.rawY;
                Utility.sendMouseRightUp(newX, newY);
            }
        }
    }

    /// <summary>
    /// On Direct3D 12, monitorId, x and y are not passed on; elsewhere the position is offset as it
    /// is for clicks.
    /// </summary>
    public void SetMouseWheelUpByMonitorId(int monitorId, int x, int y)
    {
        if (isWinAndDx12)
        {
            windowsDesktopCapturer.SimulateMouseScrollUp(1);
        }
        else
        {
            if (monitorId < grabMonitors.Count && monitorId >= 0)
            {
                int newX = x + grabMonitors[monitorId].windowTexture.window.rawX;
                int newY = y + grabMonitors[monitorId].windowTexture.window.rawY;
                Utility.sendMouseWheelUp(newX, newY);
            }
        }
    }

    public void SetMouseWheelDownByMonitorId(int monitorId, int x, int y)
    {
        if (isWinAndDx12)
        {
            windowsDesktopCapturer.SimulateMouseScrollDown(1);
        }
        else
        {
            if (monitorId < grabMonitors.Count && monitorId >= 0)
            {
                int newX = x + grabMonitors[monitorId].windowTexture.window.rawX;
                int newY = y + grabMonitors[monitorId].windowTexture.window.rawY;
                Utility.sendMouseWheelDown(newX, newY);
            }
        }
    }

    public void SetContentWindowObj(int monitorId, GameObject obj) {
        if (monitorId < grabMonitors.Count && monitorId >= 0)
        {
            grabMonitors[monitorId].rootObj = obj;
        }
    }

    /// <summary>
    /// Returns the Unity instance id of the object set by SetContentWindowObj, or -1 when none is
    /// set or the id is out of range.
    /// </summary>
    public int GetMonitorInstanceIdByMonitorId(int monitorId) {
        if (monitorId < grabMonitors.Count && monitorId >= 0) {
            if(grabMonitors[monitorId].rootObj != null)
            {
                return grabMonitors[monitorId].rootObj.GetInstanceID();
            }
        }
        return -1;
    }

    /// <summary>
    /// Unlike the other accessors this has no range check and reads windowTexture, so it needs a
    /// valid index on the window-capture path.
    /// </summary>
    public Vector2 GetMonitorTopLeftPositionByMonitorId(int monitorId) {
        return new Vector2(grabMonitors[monitorId].windowTexture.window.rawX, grabMonitors[monitorId].windowTexture.window.rawY);
    }

    public void EnableWireframeByMonitorId(int monitorId)
    {
        customUwcWindowTextureManager.EnableWireframe(monitorId);
    }

    public void DisableWireframeByMonitorId(int monitorId)
    {
        customUwcWindowTextureManager.DisableWireframe(monitorId);
    }

    /// <summary>
    /// Null or already-destroyed textures are skipped through Unity's bool conversion. Otherwise
    /// the GPU resource is released, the object destroyed, and the caller's reference set to null.
    /// </summary>
    internal static void ReleaseRenderTexture(ref RenderTexture rt)
    {
        if (!rt)
        {
            return;
        }
        rt.Release();
        Destroy(rt);
        rt = null;
    }
}
