/*
 * Copies Windows monitors into Unity RenderTextures and moves and clicks the system mouse.
 * RefreshMonitorList lists the monitors in displayInfos and gives each one textures and pooled
 * buffers at the same index. StartCapture then runs a background thread. On each pass that thread
 * copies each chosen monitor through GDI BitBlt into a DIB section, converts the BGRA bytes to
 * Color32 in a pooled array and queues an update record under lockObject. On the main thread,
 * Update drains the queue and uploads each record through a staging Texture2D into that monitor's
 * RenderTexture. The cursor and click methods use each monitor's bounds to convert between
 * monitor-relative and desktop coordinates.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace VRMeeting.DesktopViewer
{
    /// <summary>
    /// Windows桌面捕获器
    /// 多线程后台捕获 + 主线程RT更新
    /// </summary>
    public class WindowsDesktopCapturer : MonoBehaviour
    {
        // 捕获设置
        private const float captureInterval = 0.1f; // 捕获间隔（秒）

        // 捕获用的RenderTexture
        private RenderTexture[] captureRenderTextures;
        /// <summary>
        /// One CPU-side staging texture per monitor, sized like the RenderTexture. Pixels are
        /// uploaded here before being blitted to the GPU texture.
        /// </summary>
        private Texture2D[] tempTextures;

        // 捕获状态
        private bool isCapturing = false;
        /// <summary>
        /// Only changed through SetSelectedMonitor, which checks the index against the current
        /// monitor list.
        /// </summary>
        private int selectedMonitorIndex = 0; // 默认选择第一个显示器

        // 多线程相关
        [Header("Multi-Monitor Settings")]
        public bool captureAllMonitors = true; // 是否捕获所有显示器

        /// <summary>
        /// Used only when captureAllMonitors is false. The capture thread reads this list while it
        /// runs.
        /// </summary>
        public List<int> captureMonitorIndices = new List<int>(); // 要捕获的显示器索引列表
        /// <summary>
        /// Holds the thread that runs CaptureThreadLoop. StopCapture waits on it through this
        /// reference and then sets it to null.
        /// </summary>
        private Thread captureThread; // 后台捕获线程
        /// <summary>
        /// Set by StopCapture on the main thread and read by the capture thread. volatile makes
        /// each new value visible across threads without a lock.
        /// </summary>
        private volatile bool threadShouldStop = false; // 线程停止标志
        /// <summary>
        /// Guards textureUpdateQueue and the contents of the pooled colour arrays. Update holds it
        /// for its whole drain. The capture thread holds it while converting a frame and queueing
        /// it. The two sides therefore never touch a frame at the same time.
        /// </summary>
        private readonly object lockObject = new object(); // 线程同步锁
        /// <summary>
        /// Written by the capture thread and read by Update. Every access goes through lockObject.
        /// </summary>
        private Queue<TextureUpdateData> textureUpdateQueue = new Queue<TextureUpdateData>(); // 纹理更新队列

        // 内存池化
        private byte[][] pixelDataBuffers; // 像素数据缓冲池
        /// <summary>
        /// One array per monitor, reused every frame and shared with the queued update data.
        /// </summary>
        private Color32[][] colorBuffers; // 颜色数据缓冲池
        /// <summary>
        /// One prebuilt record per monitor. It is refilled and queued on each capture, so no new
        /// record is allocated per frame. The queue stores a copy of the struct, but the copy's
        /// pixelData still points at the pooled colour array, so Update uploads whatever that array
        /// holds when it dequeues.
        /// </summary>
        private TextureUpdateData[] updateDataBuffers; // 更新数据缓冲池

        #region Windows API Declarations
        /// <summary>
        /// With a null window handle this returns a DC for the whole screen. The capture uses it as
        /// the BitBlt source and hands it back with ReleaseDC.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr GetDC(IntPtr hwnd);
        
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);
        
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool GetCursorPos(out POINT lpPoint);
        
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool SetCursorPos(int x, int y);
        
        /// <summary>
        /// Sends a synthetic mouse event described by flag bits. dwData carries the wheel delta for
        /// wheel events and is 0 for the button events below.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint dwData, UIntPtr dwExtraInfo);
        
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr CreateCompatibleDC(IntPtr hdc);
        
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
        
        /// <summary>
        /// Copies a block of nWidth by nHeight from the source DC at (nXSrc, nYSrc) to the
        /// destination DC at (nXDest, nYDest). dwRop selects how source and destination pixels are
        /// combined.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        private static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, uint dwRop);
        
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        private static extern bool DeleteDC(IntPtr hdc);
        
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        private static extern bool DeleteObject(IntPtr hObject);
        
        /// <summary>
        /// ppvBits receives the address of the bitmap's own pixel memory, which stays valid until
        /// DeleteObject frees the bitmap. A null hSection makes the system allocate that memory
        /// itself.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr CreateDIBSection(IntPtr hdc, ref BITMAPINFO pbmi, uint usage, out IntPtr ppvBits, IntPtr hSection, uint offset);

        /// <summary>
        /// Used only in managed code: it is built inside the enumeration callback, stored in
        /// displayInfos and never passed to a native call. bounds are desktop coordinates with
        /// right and bottom exclusive, so right minus left is the width.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DisplayInfo
        {
            public IntPtr hMonitor;
            public RECT bounds;
            /// <summary>
            /// Label of the form "Monitor 1 (1920x1080)", numbered from 1 in enumeration order.
            /// IsCursorOnDisplay finds monitors by this exact string.
            /// </summary>
            public string name;
        }
        #endregion
        #region Windows API Structures
        /// <summary>
        /// GetCursorPos fills this with the cursor position in desktop coordinates. Its layout of
        /// two 32-bit ints must match the native POINT.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
            
            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }
        
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct BITMAPINFO
        {
            public BITMAPINFOHEADER bmiHeader;
        }

        /// <summary>
        /// Field order and widths follow the native header, which is 40 bytes. The capture sets
        /// biSize from Marshal.SizeOf so the API can tell which header it received.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct BITMAPINFOHEADER
        {
            public uint biSize;
            public int biWidth;
            public int biHeight;
            public ushort biPlanes;
            public ushort biBitCount;
            public uint biCompression;
            public uint biSizeImage;
            public int biXPelsPerMeter;
            public int biYPelsPerMeter;
            public uint biClrUsed;
            public uint biClrImportant;
        }
        #endregion
        #region Multi-Monitor APIs
        /// <summary>
        /// With a null hdc and a null clip rectangle, the callback runs once for each monitor on
        /// the desktop, until it returns false.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumDelegate lpfnEnum, IntPtr dwData);
        
        /// <summary>
        /// Shares its name with the public GetMonitorInfo(int) further down. The two are told apart
        /// only by their parameter lists.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MonitorInfo lpmi);
            
        /// <summary>
        /// rcMonitor is the monitor's full rectangle in desktop coordinates. The capture and cursor
        /// code take each monitor's bounds from it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MonitorInfo
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public uint dwFlags;   
        }
        
        /// <summary>
        /// right and bottom are exclusive edges. The code takes right minus left as the width and
        /// tests x &lt; right for containment.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left, top, right, bottom;            
        }
        #endregion

        /// <summary>
        /// Matches the native enumeration callback. The callback in RefreshMonitorList takes each
        /// monitor's rectangle from GetMonitorInfo rather than from lprcMonitor.
        /// </summary>
        public delegate bool MonitorEnumDelegate(IntPtr hMonitor, IntPtr hdcMonitor, ref RECT lprcMonitor, IntPtr dwData);
        
        /// <summary>
        /// Null until the first RefreshMonitorList, and replaced by a new list on each refresh.
        /// Every monitor index used by the public methods and by the capture thread is a position
        /// in this list.
        /// </summary>
        private List<DisplayInfo> displayInfos;

        /// <summary>
        /// RefreshMonitorList already calls InitializeCaptureTextures, so the second call finds
        /// every texture at its monitor's size and creates nothing. Capture itself does not begin
        /// until StartCapture is called.
        /// </summary>
        void Start()
        {
            // 在初始化时就查询并初始化显示器信息
            RefreshMonitorList();

            // 初始化捕获用的RenderTexture
            InitializeCaptureTextures();
        }

        /// <summary>
        /// Runs each frame on the main thread and is the only place where queued frames reach the
        /// textures. If several frames arrived since the last frame, all are uploaded in order.
        /// Records for the same monitor upload the same pooled array.
        /// </summary>
        void Update()
        {
            // 在主线程处理Unity UI和纹理更新
            lock (lockObject)
            {
                // Drains every queued update in one frame. While this loop runs, the capture
                // thread's conversion and Enqueue block on the same lock, so slow texture uploads
                // here also delay the next capture.
                while (textureUpdateQueue.Count > 0)
                {
                    TextureUpdateData updateData = textureUpdateQueue.Dequeue();
                    UpdateRenderTextureOnMainThread(updateData);
                }
            }
        }

        // 查询显示器信息并重新初始化纹理和缓冲区
        public void RefreshMonitorList()
        {
            // The new list resets all monitor indices. The order of monitors comes from the
            // enumeration below.
            displayInfos = new List<DisplayInfo>();
            
            // Returning true continues the enumeration. Monitors are indexed in the order Windows
            // enumerates them, and a monitor whose GetMonitorInfo fails is left out of the list.
            MonitorEnumDelegate callback = (IntPtr hMonitor, IntPtr hdcMonitor, ref RECT lprcMonitor, IntPtr dwData) => {
                MonitorInfo mi = new MonitorInfo();
                // GetMonitorInfo requires cbSize to be set before the call, so it knows which
                // structure version to fill.
                mi.cbSize = Marshal.SizeOf(mi);
                
                if (GetMonitorInfo(hMonitor, ref mi))
                {
                    // 创建监视器信息并添加到列表
                    DisplayInfo displayInfo = new DisplayInfo
                    {
                        hMonitor = hMonitor,
                        bounds = mi.rcMonitor,
                        name = $"Monitor {displayInfos.Count + 1} ({mi.rcMonitor.right - mi.rcMonitor.left}x{mi.rcMonitor.bottom - mi.rcMonitor.top})"
                    };
                    
                    // Count is read before this Add, so the label number is the list position plus
                    // one. For example, the third monitor added, at index 2, with a 2560 by 1440
                    // rectangle is named "Monitor 3 (2560x1440)".
                    displayInfos.Add(displayInfo);
                }
                return true;
            };
            
            // The enumeration calls back synchronously, so the local delegate stays alive for the
            // whole call.
            EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, callback, IntPtr.Zero);
            // Both steps size their per-monitor arrays from the list just built, so they have to
            // run after the enumeration. Afterwards monitor i owns a RenderTexture, a Texture2D, a
            // byte buffer and a colour buffer, each at index i.
            InitializeCaptureTextures();
            InitializeBuffers();
        }
        
        // 初始化内存池（内存池化）
        void InitializeBuffers()
        {
            // With no monitors found, the existing pools are left as they were.
            if (displayInfos == null || displayInfos.Count == 0) return;

            // New pool arrays are allocated on every call, even when no monitor size has changed.
            int monitorCount = displayInfos.Count;
            pixelDataBuffers = new byte[monitorCount][];
            colorBuffers = new Color32[monitorCount][];
            updateDataBuffers = new TextureUpdateData[monitorCount];

            for (int i = 0; i < monitorCount; i++)
            {
                DisplayInfo display = displayInfos[i];
                int width = display.bounds.right - display.bounds.left;
                int height = display.bounds.bottom - display.bounds.top;
                
                // Zero-size monitors leave null pool entries. ProcessPixelDataInThread allocates
                // buffers on demand if a frame ever arrives for such a slot.
                if (width > 0 && height > 0)
                {
                    // For a 2560x1440 monitor this gives 2560*1440*4 = 14,745,600 bytes and
                    // 3,686,400 Color32 entries. The products are int arithmetic, so they have to
                    // stay below int.MaxValue.
                    int pixelDataSize = width * height * 4;
                    int colorBufferSize = width * height;
                    
                    pixelDataBuffers[i] = new byte[pixelDataSize];
                    colorBuffers[i] = new Color32[colorBufferSize];
                    // The pooled record already points at this monitor's colour array.
                    // ProcessPixelDataInThread therefore only refreshes the index and size before
                    // queueing it.
                    updateDataBuffers[i] = new TextureUpdateData
                    {
                        monitorIndex = i,
                        pixelData = colorBuffers[i],
                        width = width,
                        height = height
                    };
                    
                    Debug.Log($"[InitializeBuffers] Initialized buffers for monitor {i}, size: {width}x{height}");
                }
            }
        }

        // 初始化捕获用的RenderTexture
        void InitializeCaptureTextures()
        {
            // Returns without touching any existing texture when no monitor is known.
            if (displayInfos == null || displayInfos.Count == 0)
                return;

            // 为每个显示器创建一个RenderTexture
            if (captureRenderTextures == null || captureRenderTextures.Length != displayInfos.Count)
            {
                // 清理之前的RenderTexture
                if (captureRenderTextures != null)
                {
                    // This block runs only when the monitor count changed. Every old texture is
                    // destroyed before the arrays are replaced. With an unchanged count the block
                    // is skipped and the slots are reused by the loop below.
                    for (int i = 0; i < captureRenderTextures.Length; i++)
                    {
                        if (captureRenderTextures[i] != null)
                        {
                            captureRenderTextures[i].Release();
                            // Release frees the texture's GPU memory. DestroyImmediate then
                            // destroys the object itself at once rather than at the end of the
                            // frame.
                            DestroyImmediate(captureRenderTextures[i]);
                        }
                    }
                }
                
                if (tempTextures != null)
                {
                    for (int i = 0; i < tempTextures.Length; i++)
                    {
                        if (tempTextures[i] != null)
                        {
                            DestroyImmediate(tempTextures[i]);
                        }
                    }
                }

                // The new arrays start with null slots. The loop below fills the slot of each
                // monitor with positive size.
                captureRenderTextures = new RenderTexture[displayInfos.Count];
                tempTextures = new Texture2D[displayInfos.Count];
            }

            // 为每个显示器创建对应大小的RenderTexture
            for (int i = 0; i < displayInfos.Count; i++)
            {
                DisplayInfo display = displayInfos[i];
                int width = display.bounds.right - display.bounds.left;
                int height = display.bounds.bottom - display.bounds.top;

                // Monitors with zero or negative size leave their slots null.
                if (width > 0 && height > 0)
                {
                    // 检查是否需要创建新的RenderTexture
                    if (captureRenderTextures[i] == null || 
                        captureRenderTextures[i].width != width || 
                        captureRenderTextures[i].height != height)
                    {
                        // 清理旧的RenderTexture
                        if (captureRenderTextures[i] != null)
                        {
                            captureRenderTextures[i].Release();
                            DestroyImmediate(captureRenderTextures[i]);
                        }
                        
                        // 创建新的RenderTexture
                        captureRenderTextures[i] = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
                        captureRenderTextures[i].name = $"DesktopCapture_Monitor_{i}";
                        // Create allocates the GPU surface now rather than on first use, so the
                        // texture exists before the first Blit writes to it.
                        captureRenderTextures[i].Create();
                        
                        Debug.Log($"[InitializeCaptureTextures] Created RenderTexture for monitor {i}, size: {width}x{height}");
                    }
                    
                    // 检查是否需要创建新的Texture2D
                    if (tempTextures[i] == null || 
                        tempTextures[i].width != width || 
                        tempTextures[i].height != height)
                    {
                        // 清理旧的Texture2D
                        if (tempTextures[i] != null)
                        {
                            DestroyImmediate(tempTextures[i]);
                        }
                        
                        // 创建新的Texture2D
                        tempTextures[i] = new Texture2D(width, height, TextureFormat.ARGB32, false);
                        Debug.Log($"[InitializeCaptureTextures] Created Texture2D for monitor {i}, size: {width}x{height}");
                    }
                }
            }
        }

        #region Public Methods
        public void StartCapture()
        {
            // Returns at once while isCapturing is set, so repeated calls do not start more
            // threads.
            if (isCapturing)
                return;

            // 确保在启动捕获前，显示器列表和缓冲区已正确初始化
            RefreshMonitorList();

            // Both flags are set before the thread starts, so its first loop test sees isCapturing
            // true and threadShouldStop false.
            isCapturing = true;
            threadShouldStop = false;
            
            // 创建并启动后台捕获线程
            captureThread = new Thread(CaptureThreadLoop);
            // A background thread does not keep the process running if the application quits while
            // the thread is still in its loop.
            captureThread.IsBackground = true;
            captureThread.Start();
            
            Debug.Log("[StartCapture] Started background capture thread");
        }
        public void StopCapture()
        {
            // isCapturing is cleared first, so a later StartCapture call is no longer ignored.
            // When no thread exists, this method only sets the flags and logs.
            isCapturing = false;
            threadShouldStop = true;
            
            // 等待后台线程停止
            if (captureThread != null && captureThread.IsAlive)
            {
                // Waits at most one second. If the thread is still alive after that, the reference
                // is dropped anyway, and the thread exits on its own at its next check of
                // threadShouldStop.
                captureThread.Join(1000); // 等待最多1秒
                if (captureThread.IsAlive)
                {
                    Debug.LogWarning("[StopCapture] Capture thread did not stop gracefully");
                }
                captureThread = null;
            }
            
            Debug.Log("[StopCapture] Stopped background capture thread");
        }

        // 后台捕获线程主循环
        void CaptureThreadLoop()
        {
            // The loop exits when either flag is set. StopCapture sets both.
            while (!threadShouldStop && isCapturing)
            {
                try
                {
                    // captureAllMonitors is read again on every pass, so switching modes takes
                    // effect on the next pass without restarting the thread. With captureInterval
                    // at 0.1 the thread sleeps 100 ms after each pass, so a pass that takes 40 ms
                    // gives a cycle of about 140 ms. Max(1, ...) keeps the sleep at least 1 ms.
                    if (captureAllMonitors)
                    {
                        // 后台线程：截图所有显示器并处理像素数据
                        CaptureAllDesktopsInThread();
                    }
                    else
                    {
                        // 后台线程：截图指定显示器并处理像素数据
                        CaptureSpecifiedDesktopsInThread();
                    }
                    
                    // 控制捕获频率
                    Thread.Sleep(Mathf.Max(1, (int)(captureInterval * 1000)));
                }
                catch (Exception ex)
                {
                    // Only the message is logged here. The per-monitor capture catches and logs
                    // its own exceptions, so errors that reach this catch come from the loops
                    // around it.
                    Debug.LogError($"[CaptureThreadLoop] Exception: {ex.Message}");
                    // After an exception the thread pauses for 100 ms and retries instead of
                    // ending the loop.
                    Thread.Sleep(100); // 出错时短暂休眠
                }
            }
            
            Debug.Log("[CaptureThreadLoop] Capture thread loop ended");
        }

        // 后台捕获所有显示器
        void CaptureAllDesktopsInThread()
        {
            // The field and its Count are read on every iteration rather than once per pass.
            if (displayInfos == null)
                return;

            for (int i = 0; i < displayInfos.Count; i++)
            {
                // Checked between monitors, so a stop request does not have to wait for every
                // display to be captured.
                if (threadShouldStop) break;
                CaptureDesktopByIndexInThread(i);
            }
        }

        // 后台捕获指定显示器
        void CaptureSpecifiedDesktopsInThread()
        {
            if (displayInfos == null || captureMonitorIndices == null)
                return;

            // SetCaptureMonitors assigns a new list instead of changing this one. A pass that is
            // already iterating keeps the old indices until it finishes.
            foreach (int index in captureMonitorIndices)
            {
                if (threadShouldStop) break;
                // Indices outside the current monitor list are skipped without logging.
                if (index >= 0 && index < displayInfos.Count)
                {
                    CaptureDesktopByIndexInThread(index);
                }
            }
        }

        // 后台线程中根据索引截图显示器
        void CaptureDesktopByIndexInThread(int monitorIndex)
        {
            // The index is checked again because the caller loops over a count it read earlier. A
            // stop request also ends the capture here, before any GDI work.
            if (threadShouldStop || monitorIndex >= displayInfos.Count || monitorIndex < 0)
                return;

            // DisplayInfo is a struct, so this is a copy, and the bounds used below stay fixed for
            // this capture.
            DisplayInfo displayInfo = displayInfos[monitorIndex];
            
            // 检查显示器信息有效性
            int monitorWidth = displayInfo.bounds.right - displayInfo.bounds.left;
            int monitorHeight = displayInfo.bounds.bottom - displayInfo.bounds.top;
            
            if (monitorWidth <= 0 || monitorHeight <= 0)
            {
                Debug.LogError($"[CaptureDesktopByIndexInThread] Invalid monitor size: {monitorWidth}x{monitorHeight}, monitor index: {monitorIndex}");
                return;
            }

            // Every handle starts at zero, so the finally block can tell which handles were
            // actually obtained and release only those.
            IntPtr desktopDC = IntPtr.Zero;
            IntPtr compatibleDC = IntPtr.Zero;
            IntPtr bitmap = IntPtr.Zero;
            IntPtr oldBitmap = IntPtr.Zero;
            IntPtr pixelBits = IntPtr.Zero;

            try
            {
                // 获取桌面设备上下文
                desktopDC = GetDC(IntPtr.Zero);
                if (desktopDC == IntPtr.Zero)
                {
                    Debug.LogError($"[CaptureDesktopByIndexInThread] Unable to get desktop DC, monitor index: {monitorIndex}");
                    return;
                }

                // 创建兼容的设备上下文
                compatibleDC = CreateCompatibleDC(desktopDC);
                if (compatibleDC == IntPtr.Zero)
                {
                    Debug.LogError($"[CaptureDesktopByIndexInThread] Unable to create compatible DC, monitor index: {monitorIndex}");
                    return;
                }

                // 使用DIB Section创建位图（而不是CreateCompatibleBitmap + SelectObject）
                BITMAPINFO bitmapInfo = new BITMAPINFO();
                bitmapInfo.bmiHeader.biSize = (uint)Marshal.SizeOf(typeof(BITMAPINFOHEADER));
                bitmapInfo.bmiHeader.biWidth = monitorWidth;
                // A negative height makes the DIB top-down, so the first row in memory is the top
                // screen row. Because the format is 32 bits with no compression, each row is
                // exactly width*4 bytes with no padding, which is why a single flat copy of
                // width*height*4 bytes below reads the whole image.
                bitmapInfo.bmiHeader.biHeight = -monitorHeight; // 负值表示从上到下的位图
                bitmapInfo.bmiHeader.biPlanes = 1;
                bitmapInfo.bmiHeader.biBitCount = 32; // 32位颜色
                bitmapInfo.bmiHeader.biCompression = 0; // BI_RGB
                // A biSizeImage of 0 is allowed for BI_RGB; the system works the size out, here
                // width*height*4 bytes.
                bitmapInfo.bmiHeader.biSizeImage = 0;

                // A DIB section hands back a pointer (pixelBits) to the bitmap's own memory, so
                // after BitBlt the pixels can be read directly without a separate GetDIBits call.
                // Usage 0 means the colour table holds RGB values, and BI_RGB 32-bit needs none.
                bitmap = CreateDIBSection(desktopDC, ref bitmapInfo, 0, out pixelBits, IntPtr.Zero, 0);
                if (bitmap == IntPtr.Zero || pixelBits == IntPtr.Zero)
                {
                    int error = Marshal.GetLastWin32Error();
                    Debug.LogError($"[CaptureDesktopByIndexInThread] Unable to create DIB Section, error: {error}, monitor index: {monitorIndex}");
                    return;
                }

                // 选择位图到兼容的DC中
                oldBitmap = SelectObject(compatibleDC, bitmap);
                // SelectObject returns the bitmap it replaced. That handle is kept so the finally
                // block can select it back.
                if (oldBitmap == IntPtr.Zero)
                {
                    Debug.LogError($"[CaptureDesktopByIndexInThread] Unable to select DIB Section, monitor index: {monitorIndex}");
                    return;
                }

                // 执行位块传输（屏幕截图）
                bool bitBltResult = BitBlt(compatibleDC, 0, 0, monitorWidth, monitorHeight, 
                                         desktopDC, 
                                         displayInfo.bounds.left, displayInfo.bounds.top, 
                                         0x00CC0020); // SRCCOPY

                // BitBlt copied the monitor's rectangle from its desktop position (bounds.left,
                // bounds.top) into the DIB at (0,0) as a plain copy. For a monitor to the left of
                // the primary one, left is negative, for example -1920.
                if (!bitBltResult)
                {
                    int error = Marshal.GetLastWin32Error();
                    Debug.LogError($"[CaptureDesktopByIndexInThread] BitBlt failed, error: {error}, monitor index: {monitorIndex}");
                    return;
                }

                // 后台线程：处理像素数据
                if (ProcessPixelDataInThread(pixelBits, monitorWidth, monitorHeight, monitorIndex))
                {
                    // By this point the pixels have been copied out of pixelBits. On success this
                    // logs once per monitor per pass, which is about ten times a second for each
                    // monitor at the 100 ms interval.
                    Debug.Log($"[CaptureDesktopByIndexInThread] Successfully captured monitor {monitorIndex} ({monitorWidth}x{monitorHeight}) in background thread");
                }
                else
                {
                    Debug.LogError($"[CaptureDesktopByIndexInThread] Failed to process pixel data for monitor {monitorIndex}");
                }
            }
            catch (Exception ex)
            {
                // Every exception is caught here, so one failing monitor does not stop the other
                // monitors in the same pass.
                Debug.LogError($"[CaptureDesktopByIndexInThread] Exception for monitor {monitorIndex}: {ex.Message}\n{ex.StackTrace}");
            }
            finally
            {
                // 确保资源被清理，即使发生异常
                try
                {
                    if (oldBitmap != IntPtr.Zero && compatibleDC != IntPtr.Zero)
                    {
                        // The original bitmap is selected back first, so the DIB is no longer
                        // selected into any DC when DeleteObject runs.
                        SelectObject(compatibleDC, oldBitmap);
                    }
                    
                    // 清理GDI对象
                    if (bitmap != IntPtr.Zero)
                    {
                        // Deleting the bitmap frees the DIB section's pixel memory. pixelBits must
                        // not be read after this point.
                        DeleteObject(bitmap);
                    }
                    if (compatibleDC != IntPtr.Zero)
                    {
                        // DeleteDC pairs with CreateCompatibleDC. The screen DC is released
                        // instead, because it came from GetDC.
                        DeleteDC(compatibleDC);
                    }
                    if (desktopDC != IntPtr.Zero)
                    {
                        // Pairs with GetDC(IntPtr.Zero). The window handle passed here must match
                        // the one passed to GetDC.
                        ReleaseDC(IntPtr.Zero, desktopDC);
                    }
                }
                catch (Exception cleanupEx)
                {
                    Debug.LogWarning($"[CaptureDesktopByIndexInThread] Cleanup error: {cleanupEx.Message}");
                }
            }
        }
        
        // 后台线程中处理像素数据（使用内存池）
        bool ProcessPixelDataInThread(IntPtr pixelBits, int width, int height, int monitorIndex)
        {
            try
            {
                // 确保缓冲池已初始化
                if (pixelDataBuffers == null || monitorIndex >= pixelDataBuffers.Length ||
                    colorBuffers == null || monitorIndex >= colorBuffers.Length ||
                    updateDataBuffers == null || monitorIndex >= updateDataBuffers.Length)
                {
                    // This fails when the pools were never built or were built for fewer monitors
                    // than the index, for example when no refresh has found a monitor yet.
                    Debug.LogError($"[ProcessPixelDataInThread] Buffers not initialized or invalid monitor index: {monitorIndex}");
                    return false;
                }

                // Sizes for a 1920x1080 monitor: 1920*1080*4 = 8,294,400 bytes of BGRA and
                // 2,073,600 Color32 entries. Existing buffers are reused when they are at least
                // this large.
                int pixelDataSize = width * height * 4;
                int colorBufferSize = width * height;
                
                // 检查缓冲区是否有效
                if (pixelDataBuffers[monitorIndex] == null || pixelDataBuffers[monitorIndex].Length < pixelDataSize)
                {
                    Debug.LogWarning($"[ProcessPixelDataInThread] Reallocating pixel buffer for monitor {monitorIndex}, new size: {pixelDataSize}");
                    // Buffers only ever grow. A larger existing buffer is kept, and only its first
                    // pixelDataSize bytes are used.
                    pixelDataBuffers[monitorIndex] = new byte[pixelDataSize];
                }
                
                if (colorBuffers[monitorIndex] == null || colorBuffers[monitorIndex].Length < colorBufferSize)
                {
                    Debug.LogWarning($"[ProcessPixelDataInThread] Reallocating color buffer for monitor {monitorIndex}, new size: {colorBufferSize}");
                    colorBuffers[monitorIndex] = new Color32[colorBufferSize];
                    // updateDataBuffers holds structs, so indexing the array writes the new array
                    // reference in place. A local copy of the struct would leave the pooled entry
                    // pointing at the old, smaller buffer.
                    updateDataBuffers[monitorIndex].pixelData = colorBuffers[monitorIndex];
                }

                // The copy out of unmanaged memory happens before the lock is taken, so it does
                // not block Update. Only the conversion into colorData, which Update reads, needs
                // the lock.
                byte[] pixelData = pixelDataBuffers[monitorIndex];
                Color32[] colorData = colorBuffers[monitorIndex];

                // 从DIB Section中直接获取像素数据
                Marshal.Copy(pixelBits, pixelData, 0, pixelDataSize);

                // colorData is the pooled array that Update uploads from, so it is written under
                // the same lock: an upload never sees a frame half converted.
                lock (lockObject)
                {
                    // 批量转换BGRA到RGBA
                    for (int i = 0; i < colorBufferSize; i++)
                    {
                        int idx = i * 4;
                        if (idx + 3 < pixelDataSize)
                        {
                            // GDI stores each pixel as B,G,R,A in memory, so bytes 2,1,0 become R,G,B.
                            // The fourth byte is passed through as alpha without change.
                            colorData[i] = new Color32(
                                pixelData[idx + 2], // R
                                pixelData[idx + 1], // G  
                                pixelData[idx],     // B
                                pixelData[idx + 3]  // A
                            );
                        }
                        else
                        {
                            colorData[i] = Color.black;
                        }
                    }

                    // 更新预缓存的数据对象
                    updateDataBuffers[monitorIndex].monitorIndex = monitorIndex;
                    // Index and size are written on every capture, so the record queued next
                    // always carries this frame's dimensions.
                    updateDataBuffers[monitorIndex].width = width;
                    updateDataBuffers[monitorIndex].height = height;

                    // 将纹理更新任务加入队列
                    textureUpdateQueue.Enqueue(updateDataBuffers[monitorIndex]);
                }
                
                return true;
            }
            catch (Exception ex)
            {
                Debug.LogError($"[ProcessPixelDataInThread] Error processing pixel data for monitor {monitorIndex}: {ex.Message}");
                // A false return only makes the caller log a failure. The capture then moves on to
                // the next monitor.
                return false;
            }
        }
        
        // 结构用于线程间传递数据
        private struct TextureUpdateData
        {
            /// <summary>
            /// Selects which RenderTexture and which staging texture receive the frame.
            /// </summary>
            public int monitorIndex;
            /// <summary>
            /// Refers to the pooled colour array, not to a copy, so every queued record for one
            /// monitor shares the same pixels.
            /// </summary>
            public Color32[] pixelData;
            /// <summary>
            /// The size travels with each record, so Update can rebuild a mismatched texture to
            /// exactly the frame's size.
            /// </summary>
            public int width;
            public int height;
        }
        
        // 在主线程更新RenderTexture
        void UpdateRenderTextureOnMainThread(TextureUpdateData updateData)
        {
            try
            {
                // Called only from Update while lockObject is held, so pixelData cannot change
                // during the upload.
                int monitorIndex = updateData.monitorIndex;
                int width = updateData.width;
                int height = updateData.height;

                // 验证监控器索引
                if (monitorIndex < 0 || monitorIndex >= captureRenderTextures.Length)
                {
                    Debug.LogError($"[UpdateRenderTextureOnMainThread] Invalid monitor index: {monitorIndex}");
                    return;
                }

                // 检查纹理是否存在且尺寸匹配
                if (captureRenderTextures[monitorIndex] == null || 
                    captureRenderTextures[monitorIndex].width != width || 
                    captureRenderTextures[monitorIndex].height != height)
                {
                    // This runs when a refresh changed a monitor's size after a frame was queued.
                    // The texture is rebuilt to the frame's size.
                    Debug.LogWarning($"[UpdateRenderTextureOnMainThread] RenderTexture size mismatch for monitor {monitorIndex}, recreating: {width}x{height}");
                    
                    // 重新创建RenderTexture
                    if (captureRenderTextures[monitorIndex] != null)
                    {
                        captureRenderTextures[monitorIndex].Release();
                        DestroyImmediate(captureRenderTextures[monitorIndex]);
                    }
                    // The rebuilt texture takes the frame's width and height. A frame therefore
                    // always fits its target, even when the slot had been left null.
                    captureRenderTextures[monitorIndex] = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
                    captureRenderTextures[monitorIndex].name = $"DesktopCapture_Monitor_{monitorIndex}";
                    captureRenderTextures[monitorIndex].Create();
                }

                // 检查Texture2D是否存在且尺寸匹配
                if (tempTextures[monitorIndex] == null || 
                    tempTextures[monitorIndex].width != width || 
                    tempTextures[monitorIndex].height != height)
                {
                    Debug.LogWarning($"[UpdateRenderTextureOnMainThread] Texture2D size mismatch for monitor {monitorIndex}, recreating: {width}x{height}");
                    
                    // 重新创建Texture2D
                    if (tempTextures[monitorIndex] != null)
                    {
                        DestroyImmediate(tempTextures[monitorIndex]);
                    }
                    // Created with the same format and without mipmaps, as in
                    // InitializeCaptureTextures, so both paths produce matching staging textures.
                    tempTextures[monitorIndex] = new Texture2D(width, height, TextureFormat.ARGB32, false);
                }

                // 将像素数据应用到Texture2D
                tempTextures[monitorIndex].SetPixels32(updateData.pixelData);
                // Apply sends the pixels set by SetPixels32 to the GPU; without it, Blit would
                // copy the texture's old contents. Blit then draws the staging texture into the
                // RenderTexture, which is the texture the getters hand out.
                tempTextures[monitorIndex].Apply();

                // 将Texture2D复制到RenderTexture
                Graphics.Blit(tempTextures[monitorIndex], captureRenderTextures[monitorIndex]);
            }
            catch (Exception ex)
            {
                Debug.LogError($"[UpdateRenderTextureOnMainThread] Error updating texture for monitor {updateData.monitorIndex}: {ex.Message}");
            }
        }        

        // 获取捕获的RenderTexture
        public RenderTexture GetCaptureRenderTexture(int index)
        {
            // Returns the live texture, not a copy. A refresh or a size mismatch in Update can
            // destroy it and put a new one in the slot, so callers have to fetch it again after
            // those.
            if (captureRenderTextures == null || index < 0 || index >= captureRenderTextures.Length)
            {
                Debug.LogWarning($"[GetCaptureRenderTexture] Invalid index: {index}");
                return null;
            }
            return captureRenderTextures[index];
        }
        
        // 获取捕获RenderTexture的宽度
        public int GetCaptureTextureWidth(int index)
        {
            if (captureRenderTextures == null || index < 0 || index >= captureRenderTextures.Length)
            {
                Debug.LogError($"[GetCaptureTextureWidth] Invalid index: {index}");
                // Returns -1 for an invalid index. It still throws if the slot exists but is null,
                // which happens for a zero-size monitor.
                return -1;
            }
            return captureRenderTextures[index].width;
        }
        
        // 获取捕获RenderTexture的高度
        public int GetCaptureTextureHeight(int index)
        {
            if (captureRenderTextures == null || index < 0 || index >= captureRenderTextures.Length)
            {
                Debug.LogError($"[GetCaptureTextureHeight] Invalid index: {index}");
                return -1;
            }
            // Uses the same checks as GetCaptureTextureWidth, including the -1 result for an
            // invalid index.
            return captureRenderTextures[index].height;
        }

        // 获取所有捕获的RenderTexture
        public RenderTexture[] GetAllCaptureRenderTextures()
        {
            // Hands out the internal array itself. An element is null for a zero-size monitor, and
            // the whole result is null until a refresh has found a monitor.
            return captureRenderTextures;
        }
        
        // 获取当前选中的捕获RenderTexture（主要用于预览）
        public RenderTexture GetSelectedCaptureRenderTexture()
        {
            // selectedMonitorIndex is 0 until SetSelectedMonitor changes it, so by default this
            // returns the texture of the first monitor listed.
            return GetCaptureRenderTexture(selectedMonitorIndex);
        }

        // 获取显示器数量
        public int GetMonitorCount()
        {
            // Returns 0 before the first refresh.
            return displayInfos?.Count ?? 0;
        }

        // 获取指定显示器的名称
        public string GetMonitorInfo(int index)
        {
            // Returns the monitor's label, not a native MONITORINFO. An invalid index gives an
            // empty string.
            if (displayInfos == null || index < 0 || index >= displayInfos.Count)
                return "";
            return displayInfos[index].name;
        }

        // 设置要捕获的显示器列表
        public void SetCaptureMonitors(List<int> indices)
        {
            // The list is copied, so later changes to the caller's list have no effect here.
            // Setting specific monitors turns off capturing all of them.
            captureMonitorIndices = new List<int>(indices);
            captureAllMonitors = false; // 如果设置了特定显示器，则关闭捕获所有
        }

        // 设置是否捕获所有显示器
        public void SetCaptureAllMonitors(bool captureAll)
        {
            // Leaves captureMonitorIndices untouched, so turning all-monitor capture off again
            // returns to the last list that was set.
            captureAllMonitors = captureAll;
        }

        // 设置选中显示器（用于兼容性和预览用途）
        public bool SetSelectedMonitor(int monitorIndex)
        {
            if (displayInfos == null || monitorIndex < 0 || monitorIndex >= displayInfos.Count)
            {
                Debug.LogWarning($"[SetSelectedMonitor] Invalid monitor index: {monitorIndex}");
                return false;
            }

            // Only the index is stored. After a refresh that finds fewer monitors it can point
            // past the list, which is why SetCursorPositionOnSelectedDisplay checks it again.
            selectedMonitorIndex = monitorIndex;
            Debug.Log($"[SetSelectedMonitor] Selected monitor set to: {monitorIndex} ({displayInfos[monitorIndex].name})");
            return true;
        }

        // 获取当前选中显示器索引
        public int GetSelectedMonitor()
        {
            return selectedMonitorIndex;
        }        
        #endregion

        // 光标与鼠标相关方法
        public Vector2 GetGlobalCursorPoint()
        {            
            POINT cursorPos;
            // GetCursorPos reports desktop coordinates, which are negative on monitors to the left
            // of or above the primary one.
            if (GetCursorPos(out cursorPos))
            {
                return new Vector2(cursorPos.x, cursorPos.y);
            }
            Debug.LogError("[GetGlobalCursorPoint] Unable to get cursor position");
            return new Vector2(-1, -1);
        }

        /// <summary>
        /// Converts the desktop cursor position to coordinates relative to the monitor's top-left
        /// corner. Example: with bounds left -1920, top 0, right 0, bottom 1080 and the cursor at
        /// (-100, 50), the result is (1820, 50). A cursor on another monitor gives (-1,-1).
        /// </summary>
        public Vector2 GetCursorPointOnMonitor(int monitorIndex)
        {
            if (displayInfos == null || monitorIndex < 0 || monitorIndex >= displayInfos.Count)
            {
                Debug.LogWarning($"[GetCursorPointOnMonitor] Invalid monitor index: {monitorIndex}");
                return new Vector2(-1, -1);
            }       
            
            POINT cursorPos;
            if (!GetCursorPos(out cursorPos))
            {
                Debug.LogError("[GetCursorPointOnMonitor] Unable to get cursor position");
                return new Vector2(-1, -1);
            }
                      
            DisplayInfo display = displayInfos[monitorIndex];
            
            // 检查光标是否在当前监视器范围内
            if (cursorPos.x >= display.bounds.left &&
                cursorPos.x < display.bounds.right &&
                cursorPos.y >= display.bounds.top &&
                cursorPos.y < display.bounds.bottom)
            {
                // 计算相对于监视器左上角的坐标
                int relativeX = cursorPos.x - display.bounds.left;
                int relativeY = cursorPos.y - display.bounds.top;
                return new Vector2(relativeX, relativeY);
            }
            
            // 光标不在当前监视器范围内
            return new Vector2(-1, -1);
        }

        /// <summary>
        /// Uses selectedMonitorIndex, which starts at 0.
        /// </summary>
        public Vector2 GetCursorPointOnSelectedDisplay()
        {
            return GetCursorPointOnMonitor(selectedMonitorIndex);
        }

        /// <summary>
        /// Tests the monitors in list order with right and bottom exclusive. A point on a shared
        /// edge therefore belongs to the monitor whose left or top edge it lies on.
        /// </summary>
        public string GetDisplayNameAtCursor()
        {
            POINT cursorPos;
            if (!GetCursorPos(out cursorPos))
            {
                return "";
            }
            
            // Returns the first monitor that contains the cursor. Throws if called before
            // RefreshMonitorList has created the list.
            foreach (DisplayInfo display in displayInfos)
            {
                if (cursorPos.x >= display.bounds.left &&
                    cursorPos.x < display.bounds.right &&
                    cursorPos.y >= display.bounds.top &&
                    cursorPos.y < display.bounds.bottom)
                {
                    return display.name;
                }
            }
            
            return ""; // 光标不在任何显示器上
        }

        /// <summary>
        /// Uses the same containment test as GetDisplayNameAtCursor, but the result is the position
        /// in the list.
        /// </summary>
        public int GetMonitorIndexAtCursor()
        {
            POINT cursorPos;
            if (!GetCursorPos(out cursorPos))
            {
                return -1;
            }
            
            // Returns an index into displayInfos, so it is valid only until the next refresh.
            for (int i = 0; i < displayInfos.Count; i++)
            {
                DisplayInfo display = displayInfos[i];
                if (cursorPos.x >= display.bounds.left &&
                    cursorPos.x < display.bounds.right &&
                    cursorPos.y >= display.bounds.top &&
                    cursorPos.y < display.bounds.bottom)
                {
                    return i; // 返回监视器索引
                }
            }
            
            return -1; // 光标不在任何显示器上
        }

        /// <summary>
        /// Converts a monitor-relative position to desktop coordinates and moves the cursor there.
        /// Example: with bounds left 1920, top 0, right 4480, bottom 1440, the position (100.7,
        /// 50.2) gives (2020, 50). The position (2560, 0) gives x = 4480, which equals right and is
        /// rejected.
        /// </summary>
        public bool SetCursorPositionOnMonitor(int monitorIndex, Vector2 relativePosition)
        {
            if (displayInfos == null || monitorIndex < 0 || monitorIndex >= displayInfos.Count)
            {
                Debug.LogWarning($"[SetCursorPositionOnMonitor] Invalid monitor index: {monitorIndex}");
                return false;
            }       
            
            DisplayInfo display = displayInfos[monitorIndex];
            // The float is truncated toward zero, for example 99.9 becomes 99. Any value from
            // -0.99 to 0 maps to offset 0 and passes the bounds check.
            int globalX = display.bounds.left + (int)relativePosition.x;
            int globalY = display.bounds.top + (int)relativePosition.y;
            
            // 确保坐标在显示器范围内
            if (globalX < display.bounds.left || globalX >= display.bounds.right ||
                globalY < display.bounds.top || globalY >= display.bounds.bottom)
            {
                Debug.LogWarning($"[SetCursorPositionOnMonitor] Position ({relativePosition.x}, {relativePosition.y}) out of bounds for monitor {monitorIndex}");
                return false;
            }
            
            bool result = SetCursorPos(globalX, globalY);
            if (result)
            {
                Debug.Log($"[SetCursorPositionOnMonitor] Set cursor position successfully: Monitor {monitorIndex}, relative ({relativePosition.x}, {relativePosition.y}), global ({globalX}, {globalY})");
            }
            else
            {
                Debug.LogError($"[SetCursorPositionOnMonitor] Failed to set cursor position: Monitor {monitorIndex}, relative ({relativePosition.x}, {relativePosition.y})");
            }
            
            return result;
        }

        public bool SetCursorPositionOnSelectedDisplay(Vector2 relativePosition)
        {
            // Only the upper bound is checked here. SetSelectedMonitor rejects negative values,
            // and SetCursorPositionOnMonitor repeats the full check.
            if (selectedMonitorIndex >= displayInfos.Count)
            {
                Debug.LogWarning("[SetCursorPositionOnSelectedDisplay] No valid monitor selected");
                return false;
            }
            
            return SetCursorPositionOnMonitor(selectedMonitorIndex, relativePosition);
        }
        
        // 设置全局光标位置（不区分显示器）
        public bool SetGlobalCursorPosition(Vector2 globalPosition)
        {
            // Both components are truncated toward zero. No monitor bounds are checked; the
            // coordinates go straight to SetCursorPos.
            bool result = SetCursorPos((int)globalPosition.x, (int)globalPosition.y);
            if (result)
            {
                Debug.Log($"[SetGlobalCursorPosition] Set global cursor position successfully: ({globalPosition.x}, {globalPosition.y})");
                return result;
            }
            else
            {
                Debug.LogError($"[SetGlobalCursorPosition] Failed to set global cursor position: ({globalPosition.x}, {globalPosition.y})");
                return result;
            }
        }
        
        // 虚拟鼠标相关方法（左键和右键）
        public void SimulateLeftMouseDown()
        {
            const uint MOUSEEVENTF_LEFTDOWN = 0x0002;
            // Flags without the move bit act at the cursor's current position, so the dx and dy of
            // 0 are ignored.
            mouse_event(MOUSEEVENTF_LEFTDOWN, 0, 0, 0, UIntPtr.Zero);
            Debug.Log("[SimulateLeftMouseDown] Simulated left mouse button down");
        }
        
        public void SimulateLeftMouseUp()
        {
            const uint MOUSEEVENTF_LEFTUP = 0x0004;
            mouse_event(MOUSEEVENTF_LEFTUP, 0, 0, 0, UIntPtr.Zero);
            Debug.Log("[SimulateLeftMouseUp] Simulated left mouse button up");
        }
        
        public void SimulateLeftMouseClick()
        {
            // 模拟一次完整的左键点击（按下和释放）
            SimulateLeftMouseDown();
            // Up follows down with no delay between them. Both events act at wherever the cursor
            // is at that moment.
            SimulateLeftMouseUp();
            Debug.Log("[SimulateLeftMouseClick] Simulated left mouse click");
        }
        
        public void SimulateRightMouseDown()
        {
            const uint MOUSEEVENTF_RIGHTDOWN = 0x0008;
            mouse_event(MOUSEEVENTF_RIGHTDOWN, 0, 0, 0, UIntPtr.Zero);
            Debug.Log("[SimulateRightMouseDown] Simulated right mouse button down");
        }
        
        public void SimulateRightMouseUp()
        {
            const uint MOUSEEVENTF_RIGHTUP = 0x0010;
            mouse_event(MOUSEEVENTF_RIGHTUP, 0, 0, 0, UIntPtr.Zero);
            Debug.Log("[SimulateRightMouseUp] Simulated right mouse button up");
        }
        
        /// <summary>
        /// Sends the button down and then up at once, the same pattern as SimulateLeftMouseClick.
        /// </summary>
        public void SimulateRightMouseClick()
        {
            // 模拟一次完整的右键点击（按下和释放）
            SimulateRightMouseDown();
            SimulateRightMouseUp();
            Debug.Log("[SimulateRightMouseClick] Simulated right mouse click");
        }
        
        // 可选的滚轮功能
        public void SimulateMouseScrollUp(int scrollAmount = 1)
        {
            const uint MOUSEEVENTF_WHEEL = 0x0800;
            const uint WHEEL_DELTA = 120; // Windows标准滚轮增量为120
            // One notch is 120 units, so a scroll amount of 3 sends 360.
            uint scrollData = WHEEL_DELTA * (uint)scrollAmount;
            // The uint product is unchecked and wraps. A negative scrollAmount therefore sends the
            // same bits as a negative delta: -1 sends the same value as scrolling down by one
            // notch.
            mouse_event(MOUSEEVENTF_WHEEL, 0, 0, scrollData, UIntPtr.Zero);
            Debug.Log($"[SimulateMouseScrollUp] Simulated mouse scroll up {scrollAmount} units");
        }
        
        public void SimulateMouseScrollDown(int scrollAmount = 1)
        {
            const uint MOUSEEVENTF_WHEEL = 0x0800;
            // Declared as int here, unlike the uint in SimulateMouseScrollUp, so the negation
            // happens in signed arithmetic before the cast.
            const int WHEEL_DELTA = 120; // Windows标准滚轮增量为120
            // For a scroll amount of 2: -120*2 = -240. The cast to uint stores the same bits
            // (4294967056), and Windows reads dwData as a signed wheel delta, so the value means
            // scrolling down.
            uint scrollData = (uint)(-WHEEL_DELTA * scrollAmount); // 负值表示向下滚动
            mouse_event(MOUSEEVENTF_WHEEL, 0, 0, scrollData, UIntPtr.Zero);
            Debug.Log($"[SimulateMouseScrollDown] Simulated mouse scroll down {scrollAmount} units");
        }
        
        /// <summary>
        /// Clicks only if the cursor move succeeded. A position off the monitor returns false and
        /// sends no click.
        /// </summary>
        public bool ClickAtPositionOnMonitor(int monitorIndex, Vector2 relativePosition)
        {
            if (displayInfos == null || monitorIndex < 0 || monitorIndex >= displayInfos.Count)
            {
                Debug.LogWarning($"[ClickAtPositionOnMonitor] Invalid monitor index: {monitorIndex}");
                return false;
            }         
            
            // 设置光标位置到目标位置
            if (SetCursorPositionOnMonitor(monitorIndex, relativePosition))
            {
                // 执行鼠标左键点击
                SimulateLeftMouseClick();
                Debug.Log($"[ClickAtPositionOnMonitor] Clicked at position ({relativePosition.x}, {relativePosition.y}) on monitor {monitorIndex}");
                return true;
            }
            else
            {
                Debug.LogError($"[ClickAtPositionOnMonitor] Failed to click at position ({relativePosition.x}, {relativePosition.y}) on monitor {monitorIndex}");
                return false;
            }
        }

        // 在当前选中显示器上点击指定位置
        public bool ClickAtPositionOnSelectedDisplay(Vector2 relativePosition)
        {
            // Goes through SetCursorPositionOnSelectedDisplay, so the stored selectedMonitorIndex
            // decides the monitor.
            if (SetCursorPositionOnSelectedDisplay(relativePosition))
            {
                SimulateLeftMouseClick();
                Debug.Log($"[ClickAtPositionOnSelectedDisplay] Clicked at position ({relativePosition.x}, {relativePosition.y}) on selected monitor");
                return true;
            }
            else
            {
                Debug.LogError($"[ClickAtPositionOnSelectedDisplay] Failed to click at position ({relativePosition.x}, {relativePosition.y}) on selected monitor");
                return false;
            }
        }
        
        // 在全局位置点击（不区分显示器）
        public bool ClickAtGlobalPosition(Vector2 globalPosition)
        {
            // Clicks wherever SetCursorPos put the cursor; no monitor check applies.
            if (SetGlobalCursorPosition(globalPosition))
            {
                SimulateLeftMouseClick();
                Debug.Log($"[ClickAtGlobalPosition] Clicked at global position ({globalPosition.x}, {globalPosition.y})");
                return true;
            }
            else
            {
                Debug.LogError($"[ClickAtGlobalPosition] Failed to click at global position ({globalPosition.x}, {globalPosition.y})");
                return false;
            }
        }
        
        // 在指定位置按右键
        public bool RightClickAtPositionOnMonitor(int monitorIndex, Vector2 relativePosition)
        {
            // Follows the same flow as ClickAtPositionOnMonitor, with right-button events in place
            // of left-button ones.
            if (displayInfos == null || monitorIndex < 0 || monitorIndex >= displayInfos.Count)
            {
                Debug.LogWarning($"[RightClickAtPositionOnMonitor] Invalid monitor index: {monitorIndex}");
                return false;
            }         
            
            // 设置光标位置到目标位置
            if (SetCursorPositionOnMonitor(monitorIndex, relativePosition))
            {
                // 执行鼠标右键点击
                SimulateRightMouseClick();
                Debug.Log($"[RightClickAtPositionOnMonitor] Right-clicked at position ({relativePosition.x}, {relativePosition.y}) on monitor {monitorIndex}");
                return true;
            }
            else
            {
                Debug.LogError($"[RightClickAtPositionOnMonitor] Failed to right-click at position ({relativePosition.x}, {relativePosition.y}) on monitor {monitorIndex}");
                return false;
            }
        }

        // 在当前选中显示器上右键点击指定位置
        public bool RightClickAtPositionOnSelectedDisplay(Vector2 relativePosition)
        {
            if (SetCursorPositionOnSelectedDisplay(relativePosition))
            {
                SimulateRightMouseClick();
                Debug.Log($"[RightClickAtPositionOnSelectedDisplay] Right-clicked at position ({relativePosition.x}, {relativePosition.y}) on selected monitor");
                return true;
            }
            else
            {
                Debug.LogError($"[RightClickAtPositionOnSelectedDisplay] Failed to right-click at position ({relativePosition.x}, {relativePosition.y}) on selected monitor");
                return false;
            }
        }
        
        // 在显示器上拖动（长按左键并移动鼠标）
        public bool DragFromToOnMonitor(int monitorIndex, Vector2 startPosition, Vector2 endPosition, float dragDuration = 0.5f)
        {
            // Returns true as soon as the button is down and the coroutine has started. The drag
            // runs over the following frames, and the button is released only when the coroutine
            // ends. Unity stops coroutines when this object is deactivated or destroyed, in which
            // case that release never runs.
            if (displayInfos == null || monitorIndex < 0 || monitorIndex >= displayInfos.Count)
            {
                Debug.LogWarning($"[DragFromToOnMonitor] Invalid monitor index: {monitorIndex}");
                return false;
            }         
            
            // 先设置起始位置
            if (!SetCursorPositionOnMonitor(monitorIndex, startPosition))
            {
                Debug.LogError($"[DragFromToOnMonitor] Unable to set start position: ({startPosition.x}, {startPosition.y})");
                return false;
            }
            
            // 按下左键
            SimulateLeftMouseDown();
            
            // 使用协程逐步移动鼠标到结束位置（模拟拖动动作）
            StartCoroutine(DragCoroutine(monitorIndex, startPosition, endPosition, dragDuration));
            
            return true;
        }
        
        // 拖动协程
        private System.Collections.IEnumerator DragCoroutine(int monitorIndex, Vector2 startPosition, Vector2 endPosition, float duration)
        {
            float elapsedTime = 0f;
            // The step count is duration*60 with a minimum of 10, for example 0.5 s gives 30 steps
            // and 31 positions. The loop advances one step per frame, so the real drag time
            // depends on the frame rate, not on duration.
            int steps = Mathf.Max(10, (int)(duration * 60f)); // 拖动步骤数（每帧一步）
            
            // The bound is inclusive, so t reaches 1 and the last position set is exactly
            // endPosition.
            for (int i = 0; i <= steps; i++)
            {
                // 计算当前步骤的位置
                float t = (float)i / steps;
                // Each step goes through SetCursorPositionOnMonitor. A step that falls off the
                // monitor is skipped with a warning while the button stays down.
                Vector2 currentPosition = Vector2.Lerp(startPosition, endPosition, t);
                
                // 设置鼠标位置
                SetCursorPositionOnMonitor(monitorIndex, currentPosition);
                
                // 等待下一帧
                elapsedTime += Time.unscaledDeltaTime;
                yield return null;
            }
            
            // 释放左键
            SimulateLeftMouseUp();
            Debug.Log($"[DragFromToOnMonitor] Drag operation completed: from ({startPosition.x}, {startPosition.y}) to ({endPosition.x}, {endPosition.y})");
        }
        
        // 在显示器上按下左键（不松开）
        public bool LeftPressDownAtPositionOnMonitor(int monitorIndex, Vector2 relativePosition)
        {
            // Leaves the left button held. LeftPressUpAtPositionOnMonitor or SimulateLeftMouseUp
            // releases it.
            if (displayInfos == null || monitorIndex < 0 || monitorIndex >= displayInfos.Count)
            {
                Debug.LogWarning($"[LeftPressDownAtPositionOnMonitor] Invalid monitor index: {monitorIndex}");
                return false;
            }         
            
            // 设置光标位置到目标位置
            if (SetCursorPositionOnMonitor(monitorIndex, relativePosition))
            {
                // 执行鼠标左键按下（不释放）
                SimulateLeftMouseDown();
                Debug.Log($"[LeftPressDownAtPositionOnMonitor] Left mouse down at position ({relativePosition.x}, {relativePosition.y}) on monitor {monitorIndex}");
                return true;
            }
            else
            {
                Debug.LogError($"[LeftPressDownAtPositionOnMonitor] Failed to press left mouse at position ({relativePosition.x}, {relativePosition.y}) on monitor {monitorIndex}");
                return false;
            }
        }
        
        // 在显示器上松开左键
        public bool LeftPressUpAtPositionOnMonitor(int monitorIndex, Vector2 relativePosition)
        {
            // Moves the cursor first and then releases, so the release happens at the given
            // position. If the move fails, no release is sent and the button stays down.
            if (displayInfos == null || monitorIndex < 0 || monitorIndex >= displayInfos.Count)
            {
                Debug.LogWarning($"[LeftPressUpAtPositionOnMonitor] Invalid monitor index: {monitorIndex}");
                return false;
            }         
            
            // 设置光标位置到目标位置
            if (SetCursorPositionOnMonitor(monitorIndex, relativePosition))
            {
                // 执行鼠标左键释放
                SimulateLeftMouseUp();
                Debug.Log($"[LeftPressUpAtPositionOnMonitor] Left mouse up at position ({relativePosition.x}, {relativePosition.y}) on monitor {monitorIndex}");
                return true;
            }
            else
            {
                Debug.LogError($"[LeftPressUpAtPositionOnMonitor] Failed to release left mouse at position ({relativePosition.x}, {relativePosition.y}) on monitor {monitorIndex}");
                return false;
            }
        }
        
        // 在显示器上按下右键（不松开）
        public bool RightPressDownAtPositionOnMonitor(int monitorIndex, Vector2 relativePosition)
        {
            // Right-button counterpart of LeftPressDownAtPositionOnMonitor; the button stays held
            // until a right-button release.
            if (displayInfos == null || monitorIndex < 0 || monitorIndex >= displayInfos.Count)
            {
                Debug.LogWarning($"[RightPressDownAtPositionOnMonitor] Invalid monitor index: {monitorIndex}");
                return false;
            }         
            
            // 设置光标位置到目标位置
            if (SetCursorPositionOnMonitor(monitorIndex, relativePosition))
            {
                // 执行鼠标右键按下（不释放）
                SimulateRightMouseDown();
                Debug.Log($"[RightPressDownAtPositionOnMonitor] Right mouse down at position ({relativePosition.x}, {relativePosition.y}) on monitor {monitorIndex}");
                return true;
            }
            else
            {
                Debug.LogError($"[RightPressDownAtPositionOnMonitor] Failed to press right mouse at position ({relativePosition.x}, {relativePosition.y}) on monitor {monitorIndex}");
                return false;
            }
        }
        
        // 在显示器上松开右键
        public bool RightPressUpAtPositionOnMonitor(int monitorIndex, Vector2 relativePosition)
        {
            // Right-button counterpart of LeftPressUpAtPositionOnMonitor. A failed move sends no
            // release.
            if (displayInfos == null || monitorIndex < 0 || monitorIndex >= displayInfos.Count)
            {
                Debug.LogWarning($"[RightPressUpAtPositionOnMonitor] Invalid monitor index: {monitorIndex}");
                return false;
            }         
            
            // 设置光标位置到目标位置
            if (SetCursorPositionOnMonitor(monitorIndex, relativePosition))
            {
                // 执行鼠标右键释放
                SimulateRightMouseUp();
                Debug.Log($"[RightPressUpAtPositionOnMonitor] Right mouse up at position ({relativePosition.x}, {relativePosition.y}) on monitor {monitorIndex}");
                return true;
            }
            else
            {
                Debug.LogError($"[RightPressUpAtPositionOnMonitor] Failed to release right mouse at position ({relativePosition.x}, {relativePosition.y}) on monitor {monitorIndex}");
                return false;
            }
        }
        
        // 检查光标是否在指定显示器上
        public bool IsCursorOnDisplay(string displayName, Vector2 cursorPosition)
        {
            // 找到指定名称的显示器
            DisplayInfo? targetDisplay = null;
            // Searches by the exact label string. The label holds the list number and the size, so
            // a name taken before a refresh stops matching if the order or a size changed.
            foreach (DisplayInfo display in displayInfos)
            {
                if (display.name == displayName)
                {
                    targetDisplay = display;
                    break;
                }
            }
            
            if (!targetDisplay.HasValue)
            {
                Debug.LogWarning($"[IsCursorOnDisplay] Display '{displayName}' not found");
                return false;
            }
            
            // 检查光标坐标是否在显示器范围内
            DisplayInfo target = targetDisplay.Value;
            // Compares global desktop coordinates, not coordinates relative to the monitor.
            return cursorPosition.x >= target.bounds.left &&
                   cursorPosition.x < target.bounds.right &&
                   cursorPosition.y >= target.bounds.top &&
                   cursorPosition.y < target.bounds.bottom;
        }
        
        // 检查当前光标是否在指定显示器上
        public bool IsCurrentCursorOnDisplay(string displayName)
        {
            Vector2 currentPosition = GetGlobalCursorPoint();
            // (-1,-1) is the failure value returned by GetGlobalCursorPoint. Any negative
            // component is treated as that failure.
            if (currentPosition.x < 0 || currentPosition.y < 0)
            {
                Debug.LogError("[IsCurrentCursorOnDisplay] Unable to get current cursor position");
                return false;
            }
            
            return IsCursorOnDisplay(displayName, currentPosition);
        }
        
        // 检查相对坐标是否在显示器范围内
        public bool IsRelativePositionValidOnMonitor(int monitorIndex, Vector2 relativePosition)
        {
            // Compares the float position directly. (1919.5, 0) is valid on a 1920-wide monitor
            // because 1919.5 < 1920, and SetCursorPositionOnMonitor would truncate it to 1919.
            if (displayInfos == null || monitorIndex < 0 || monitorIndex >= displayInfos.Count)
            {
                Debug.LogWarning($"[IsRelativePositionValidOnMonitor] Invalid monitor index: {monitorIndex}");
                return false;
            }
            
            DisplayInfo display = displayInfos[monitorIndex];
            int width = display.bounds.right - display.bounds.left;
            int height = display.bounds.bottom - display.bounds.top;
            
            // 检查相对坐标是否在显示器尺寸范围内
            return relativePosition.x >= 0 && relativePosition.x < width &&
                   relativePosition.y >= 0 && relativePosition.y < height;
        }

        // 获取指定显示器的尺寸
        public Vector2 GetMonitorSize(int monitorIndex)
        {
            // Gives (-1,-1) for an invalid index. Otherwise it gives the width and height of
            // rcMonitor, for example (1920, 1080).
            if (displayInfos == null || monitorIndex < 0 || monitorIndex >= displayInfos.Count)
            {
                Debug.LogWarning($"[GetMonitorSize] Invalid monitor index: {monitorIndex}");
                return new Vector2(-1, -1);
            }
            
            DisplayInfo display = displayInfos[monitorIndex];
            int width = display.bounds.right - display.bounds.left;
            int height = display.bounds.bottom - display.bounds.top;
            return new Vector2(width, height);
        }

        // 获取指定显示器的边界
        public Vector4 GetMonitorBounds(int monitorIndex)
        {
            if (displayInfos == null || monitorIndex < 0 || monitorIndex >= displayInfos.Count)
            {
                Debug.LogWarning($"[GetMonitorBounds] Invalid monitor index: {monitorIndex}");
                // Returns all zeros for an invalid index.
                return Vector4.zero;
            }
            
            DisplayInfo display = displayInfos[monitorIndex];
            // Packs left, top, right and bottom into x, y, z and w; right and bottom are
            // exclusive.
            return new Vector4(display.bounds.left, display.bounds.top, display.bounds.right, display.bounds.bottom);
        }

        // 获取所有显示器信息的详细字符串
        public string[] GetAllMonitorInfos()
        {
            // Before the first refresh the result is an empty array, not null.
            if (displayInfos == null)
                return new string[0];
                
            // Holds one label per monitor in list order, so entry i matches monitor index i.
            string[] monitorInfos = new string[displayInfos.Count];
            for (int i = 0; i < displayInfos.Count; i++)
            {
                monitorInfos[i] = displayInfos[i].name;
            }
            return monitorInfos;
        }
        
        // 最后确保释放所有纹理资源
        void OnDestroy()
        {
            // 停止捕获线程
            StopCapture();
            
            // 释放纹理
            if (captureRenderTextures != null)
            {
                // StopCapture has already told the capture thread to stop before the textures and
                // pools it feeds are released. Update no longer runs once this object is
                // destroyed, so nothing else uploads into these textures.
                for (int i = 0; i < captureRenderTextures.Length; i++)
                {
                    if (captureRenderTextures[i] != null)
                    {
                        captureRenderTextures[i].Release();
                        DestroyImmediate(captureRenderTextures[i]);
                    }
                }
            }
            
            if (tempTextures != null)
            {
                for (int i = 0; i < tempTextures.Length; i++)
                {
                    if (tempTextures[i] != null)
                    {
                        DestroyImmediate(tempTextures[i]);
                    }
                }
            }
            
            // 清理内存池
            pixelDataBuffers = null;
            // The pool arrays are left to the garbage collector. A thread still running after the
            // join timeout finds them null, and ProcessPixelDataInThread then logs uninitialized
            // buffers and returns false.
            colorBuffers = null;
            updateDataBuffers = null;
        }
        
        void OnApplicationPause(bool pauseStatus)
        {
            // Capture stops when the app is paused and is not restarted when it resumes.
            if (pauseStatus)
            {
                // 应用暂停时停止捕获
                StopCapture();
            }
        }
    }
}
