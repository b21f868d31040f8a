/*
 * Wraps a Vuplex WebViewPrefab behind the IWebView base and drives it through Unity lifecycle
 * methods. Awake creates the prefab as a child of this object and applies browser-wide settings
 * once per process. The initialized flag is set either in the prefab's Initialized handler on
 * Windows and Mac, or on the first Finished load elsewhere, and several input methods do nothing
 * until it is set. After each later finished load, a polling script is injected that reports
 * focus, password and cursor changes back through MessageEmitted. Pause destroys the prefab and
 * Resume rebuilds it from the stored options, mesh and visibility, and a pending popup is handed
 * to the next instance through the static webviewForPopup.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Vuplex.WebView;
namespace SelteRen
{
    public class VuplexWebView : IWebView
    {
        #region Private Variables

        /// <summary>
        /// Shared by all instances. Awake applies it, or this agent with a "VFBCN_avatar " prefix
        /// when IsChinaSku is set. The static SetUserAgent replaces it on Windows.
        /// </summary>
        static string userAgent = "VIVERSEFORBUSINESS Mozilla/5.0 (Macintosh; Intel Mac OS X 10_15_7) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/128.0.0.0 Safari/537.36";
        /// <summary>
        /// Used in place of userAgent when ForceStageServerLocationConfig is set, with the same
        /// prefix rule.
        /// </summary>
        static string stageUserAgent = "VIVERSEFORBUSINESS HTCVRSDET Mozilla/5.0 (Macintosh; Intel Mac OS X 10_15_7) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/128.0.0.0 Safari/537.36";

        private static bool isInitializeGecko = false;
        /// <summary>
        /// Set by the PopupRequested handler and used by the next InitWebViewPrefab, which wraps it
        /// in a new prefab and clears it. Only one popup can be pending, so a second request before
        /// that call overwrites the first.
        /// </summary>
        static Vuplex.WebView.IWebView webviewForPopup = null;
        /// <summary>
        /// Read only when a prefab's Initialized event fires in the SetNewBrowserUISpawner handler,
        /// so a change affects only prefabs initialized afterwards.
        /// </summary>
        public static Vuplex.WebView.PopupMode PopupMode = Vuplex.WebView.PopupMode.LoadInNewWebView;
        /// <summary>
        /// While true, the next Finished progress event marks the view initialized instead of
        /// injecting the polling script. The Initialized handler sets it true and clears it again
        /// at once on Windows and Mac.
        /// </summary>
        private bool onFirstLoad = true;
        private WebViewPrefab _webViewPrefab;
        private bool initialized = false;
        private bool isShow = false;
        /// <summary>
        /// The last factor handed to ZoomBy by SetZoomByInterval, returned by GetZoom. It starts at
        /// 1.
        /// </summary>
        private float zoomFactor = 1.0f;

        /// <summary>
        /// One-shot callback from SetUrl. It is called with false on Started and Updated, and with
        /// true on Finished or Failed, after which it is cleared.
        /// </summary>
        private Action<bool> specialOnLoadedAction = null;

        /// <summary>
        /// A pending zoom queued by Zoom and applied by the 0.35 s SetZoomByInterval poll. Only the
        /// last request made within one interval is applied.
        /// </summary>
        float tmpZoom = 0;
        bool needSetZoom = false;
        private bool useGecko = true;

        bool isGecko = false;

        public bool IsGecko
        {
            get
            {
                return isGecko;
            }
        }
        #endregion


        #region MonoBehaviour Functions

        /// <summary>
        /// Pushed to each new prefab's MipmappedTextureUpdater and by SetUseRenderTexture.
        /// GetTexture returns null while it is false.
        /// </summary>
        private bool isUseRenderTexture = true;

        /// <summary>
        /// The fixed size is stored here so that every rebuilt prefab, including one built by
        /// Resume, gets the same settings.
        /// </summary>
        bool isFixedRenderTextureSize = false;
        int fixedRenderTextureWidth = 1280;
        int fixedRenderTextureHeight = 720;

        
        public bool IsUseRenderTexture
        {
            get { return isUseRenderTexture; }
        }
        /// <summary>
        /// Kept across Pause and Resume. InitWebViewPrefab re-registers it with every new prefab so
        /// popup handling survives a rebuild.
        /// </summary>
        INewWebViewUISpawner uiSpawner;

        /// <summary>
        /// Static guard for the browser-wide setup in Awake. The static SetUserAgent resets it on
        /// Windows, and OnApplicationQuit resets it too, so the next Awake runs the setup again.
        /// </summary>
        static bool isInitializedParms = false;

        /// <summary>
        /// Built once in Awake and reused by Resume, so a rebuilt prefab gets the same plugin
        /// choice.
        /// </summary>
        Vuplex.WebView.WebViewOptions option;
        /// <summary>
        /// Remembered so that Resume can put the same mesh on the rebuilt prefab.
        /// </summary>
        Mesh nowMesh;
        /// <summary>
        /// An async void method: the prefab is created synchronously, but when setup is needed, the
        /// code after the awaited terminate resumes later. So onInstanceAwakeDone and isAwakeDone
        /// can come after Awake returns. A setup exception is only logged, and the guard is still
        /// set, so the setup is not retried.
        /// </summary>
        private async void Awake()
        {
            option = new WebViewOptions
            {
                clickWithoutStealingFocus = false,
                disableVideo = false
            };
            // Only Windows and Mac choose a plugin here; on other platforms preferredPlugins is
            // left unset.
            if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {
                option.preferredPlugins = new WebPluginType[] { WebPluginType.Windows };
                isGecko = false;
            }
            if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
            {
                option.preferredPlugins = new WebPluginType[] { WebPluginType.Mac };
                isGecko = false;
            }
            InitWebViewPrefab(option);
            Debug.Log("[VuplexWebView::Awake] InitWebViewPrefab");
            if (isInitializedParms == false)
            {
                try
                {
                    // The browser process is terminated and awaited before the global autoplay,
                    // camera, microphone and agent settings below are applied.
                    await StandaloneWebView.TerminateBrowserProcess();
                    Web.SetAutoplayEnabled(true);
                    Web.SetCameraAndMicrophoneEnabled(false);

                    // Four outcomes; for example, IsChinaSku true with the stage flag set gives
                    // "VFBCN_avatar " followed by stageUserAgent.
                    if(VRMeeting.Version.IsChinaSku)
                    {
                        Debug.Log("[VuplexWebView::Awake] SetUserAgent IsChinaSku: true");
                        if (VRMeeting.Utility.PDSSettingsUtils.ForceStageServerLocationConfig)
                        {
                            Web.SetUserAgent("VFBCN_avatar " + stageUserAgent);
                        }
                        else
                        {
                            Web.SetUserAgent("VFBCN_avatar " + userAgent);
                        }
                    }
                    else
                    {
                        if (VRMeeting.Utility.PDSSettingsUtils.ForceStageServerLocationConfig)
                        {
                            Debug.Log("[VuplexWebView::Awake] SetUserAgent Stage");
                            Web.SetUserAgent(stageUserAgent);
                        }
                        else
                        {
                            Debug.Log("[VuplexWebView::Awake] SetUserAgent Production");
                            Web.SetUserAgent(userAgent);
                        }
                    }
                    
                }
                catch(Exception e)
                {
                    Debug.LogWarning("Vuplex VuplexWebView -- SetUserAgent or SetAutoplayEnabled: " + e.ToString());
                }
                isInitializedParms = true;
            }
            // Listeners are notified and the flag is set only after the whole setup, including the
            // awaited part, has finished.
            if(onInstanceAwakeDone != null)
            {
                onInstanceAwakeDone();
            }
            isAwakeDone = true;
        }

        void DisableAndroidGeckoLog()
        {
        }
        /// <summary>
        /// Creates either a fresh prefab from the options or, when a popup is pending, a prefab
        /// around that popup's webview. In the popup case it takes the popup's URL so the
        /// Initialized handler loads it. The prefab is then placed 0.5 up and turned 180 degrees
        /// about Y under this transform.
        /// </summary>
        void InitWebViewPrefab(Vuplex.WebView.WebViewOptions option)
        {
            if (webviewForPopup == null)
            {
                // Created at 1 by 1; Resize later sets the size as pixels divided by 1000.
                _webViewPrefab = WebViewPrefab.Instantiate(1, 1, option);
            }
            else
            {
                _webViewPrefab = WebViewPrefab.Instantiate(webviewForPopup);
                Debug.Log("[VuplexWebView::InitWebViewPrefab] has webviewForPopup url " + webviewForPopup.Url);
                url = webviewForPopup.Url;
                webviewForPopup = null;
            }


            _webViewPrefab.gameObject.transform.parent = transform;
            _webViewPrefab.transform.localPosition = new Vector3(0, 0.5f, 0);
            _webViewPrefab.transform.localRotation = Quaternion.Euler(0, -180, 0);
            _webViewPrefab.transform.localScale = new Vector3(1, 1, 1);
            _webViewPrefab.ScrollingEnabled = true;
            _webViewPrefab.ScrollingSensitivity = 0.3f;

            // Settings are pushed before initialization so that a rebuilt prefab matches the
            // stored render texture mode and size.
            _webViewPrefab.GetComponent<MipmappedTextureUpdater>().IsUseRenderTexture = isUseRenderTexture;
            _webViewPrefab.GetComponent<MipmappedTextureUpdater>().SetFixedRenderTextureSize(isFixedRenderTextureSize, fixedRenderTextureWidth, fixedRenderTextureHeight);
            Debug.Log(string.Format("[VuplexWebView::InitWebViewPrefab] MipmappedTextureUpdater IsUseRenderTexture:{0}, isFixedRenderTextureSize:{1}, fixedRenderTextureWidth:{2}, fixedRenderTextureHeight:{3}", isUseRenderTexture, isFixedRenderTextureSize, fixedRenderTextureWidth, fixedRenderTextureHeight));

            // Runs once the new prefab's webview exists. It subscribes the events, loads the
            // stored url or about:blank, and restarts the initialization watchdog.
            _webViewPrefab.Initialized += (sender, e) =>
            {
                Debug.Log("[VuplexWebView::InitWebViewPrefab] do Initialize start..");
                
                InitAndRegisterEvents(option);
                onFirstLoad = true;

                if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
                {
                    initialized = true;
                    if (onInitialized != null)
                    {
                        onInitialized();
                    }

                    //NOTE: if not added, it'll trigger one more call back on OnLoadProgressChangedFunc by Finished Type
                    //      and set Url as blank page.
                    onFirstLoad = false;
                }
                Debug.Log("[VuplexWebView::InitWebViewPrefab] do Initialize with url:" + url);
                // url may come from an earlier SetUrl made before initialization, from a popup, or
                // from the last URL seen before a rebuild.
                if (!string.IsNullOrEmpty(url))
                {
                    _webViewPrefab.WebView.LoadUrl(url);
                }
                else
                {
                    Debug.Log("[VuplexWebView::InitWebViewPrefab] Load blank page...");
                    _webViewPrefab.WebView.LoadUrl("about:blank");
                }
                // Stops any previous watchdog so that only one is counting at a time.
                if(checkIsInitialzationCoroutine != null)
                {
                    StopCoroutine(checkIsInitialzationCoroutine);
                    checkIsInitialzationCoroutine = null;
                }
                checkIsInitialzationCoroutine = StartCoroutine(CheckIsInitialzation());
            };

            gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);

            // Hooks popup handling onto this new prefab's Initialized event, because handlers
            // attached to a destroyed prefab are gone.
            if (uiSpawner != null)
            {
                SetNewBrowserUISpawner(uiSpawner);
            }
            
            // Polls every 0.35 s to apply the zoom queued by Zoom.
            InvokeRepeating("SetZoomByInterval", 0f, 0.35f);
        }
        Coroutine checkIsInitialzationCoroutine;

        /// <summary>
        /// The watchdog counts 0 to 5 and waits one real-time second per pass, so it checks six
        /// times, after 1 to 6 seconds, regardless of timeScale. If the view is still not
        /// initialized, it rebuilds the prefab.
        /// </summary>
        IEnumerator CheckIsInitialzation()
        {
            Debug.Log("[VuplexWebView::CheckIsInitialzation]");
            int maxWaitSeconds = 5;
            int nowWaitSeconds = 0;

            while (nowWaitSeconds <= maxWaitSeconds)
            {
                Debug.Log(string.Format("[VuplexWebView::CheckIsInitialzation] nowWaitSeconds:{0}", nowWaitSeconds));
                yield return new WaitForSecondsRealtime(1f);
                nowWaitSeconds++;
                if(initialized)
                {
                    Debug.Log(string.Format("[VuplexWebView::CheckIsInitialzation] initialized:{0} break", initialized));
                    yield break;
                }
            }
            Debug.Log("[VuplexWebView::CheckIsInitialzation] still not Initialzation destroy and new it again");
            // Pause destroys the prefab and Resume builds a new one. The new Initialized event
            // starts another watchdog, so rebuilds repeat until initialization succeeds.
            Pause();
            Resume();
        }

        /// <summary>
        /// After this runs, methods that use _webViewPrefab without a check, such as Show, Click
        /// and Move, need Resume to run first.
        /// </summary>
        void DestroyWebViewPrefab()
        {
            Destroy(_webViewPrefab.gameObject);
            _webViewPrefab = null;
        }
        
        /// <summary>
        /// Subscribes to the new WebView's events. Each rebuilt prefab gets its own subscriptions,
        /// because the old webview is destroyed with its prefab.
        /// </summary>
        void InitAndRegisterEvents(Vuplex.WebView.WebViewOptions option)
        {
            Debug.Log("[VuplexWebView::InitAndRegisterEvents]");

            _webViewPrefab.WebView.MessageEmitted += WebView_MessageEmitted;
            _webViewPrefab.WebView.LoadProgressChanged += OnLoadProgressChangedFunc;
            _webViewPrefab.WebView.UrlChanged += OnUrlChangedFunc;
            _webViewPrefab.WebView.TitleChanged += OnTitleChangedFunc;
            _webViewPrefab.WebView.LoadFailed += OnLoadFailed;
            _webViewPrefab.WebView.Terminated += OnTerminatedFunc;
            // Reads preferredPlugins[0]. Awake sets that array only for Windows and Mac; on other
            // platforms it is null and CloseRequested is not hooked.
            if (option.preferredPlugins != null && option.preferredPlugins[0] != WebPluginType.Android)
            {
                if (option.preferredPlugins[0] == WebPluginType.AndroidGecko ||
                    option.preferredPlugins[0] == WebPluginType.Windows ||
                    option.preferredPlugins[0] == WebPluginType.Mac)
                {
                    //NOTE: only these plugins support CloseRequested.
                    //https://developer.vuplex.com/webview/IWebView
                    _webViewPrefab.WebView.CloseRequested += (sender, e) =>
                    {
                        Debug.Log("[VuplexWebView::CreateInstance] CloseRequested");
                        // Destroys the prefab and asks the spawner to remove its popup object,
                        // when a spawner is set.
                        _webViewPrefab.Destroy();
                        uiSpawner?.DestroyPopupWebviewObj();
                    };
                }
            }
        }

        /// <summary>
        /// Remembers the last editable state so that a later isPasswordElement message can report
        /// it together with the password flag.
        /// </summary>
        bool nowIsEditable;
        /// <summary>
        /// Reads the JSON type field of messages posted by the injected script and routes them to
        /// callbacks. Each branch returns early while hidden, so nowIsEditable is not updated while
        /// isShow is false. A value of "true" maps to true; any other string maps to false.
        /// </summary>
        private void WebView_MessageEmitted(object sender, EventArgs<string> e)
        {
            string json = e.Value;
            string messageType = JsonUtility.FromJson<Vuplex.WebView.Internal.BridgeMessage>(json).type;
            if(messageType == "isEditableChanged")
            {
                string value = Vuplex.WebView.Internal.StringBridgeMessage.ParseValue(json);
                Debug.Log("VuplexWebView:WebView_MessageEmitted -- isEditableChanged:" + value);
                if(isShow == false)
                    return;
                if(onNodeEditableChanged != null)
                {
                    nowIsEditable = false;
                    if (value == "true")
                    {
                        nowIsEditable = true;
                    }
                    else
                    {
                        nowIsEditable = false;
                    }
                    onNodeEditableChanged("", nowIsEditable, false);
                }
            }
            else if (messageType == "isPasswordElement")
            {
                string value = Vuplex.WebView.Internal.StringBridgeMessage.ParseValue(json);
                Debug.Log("VuplexWebView:WebView_MessageEmitted -- isPasswordElement:" + value);
                if (isShow == false)
                    return;
                if (onNodeEditableChanged != null)
                {
                    bool isPassword = false;
                    if (value == "true")
                    {
                        isPassword = true;
                    }
                    else
                    {
                        isPassword = false;
                    }
                    onNodeEditableChanged("", nowIsEditable, isPassword);
                }
            }
            else if(messageType == "cursorTypeChanged")
            {
                string value = Vuplex.WebView.Internal.StringBridgeMessage.ParseValue(json);
                Debug.Log("VuplexWebView:WebView_MessageEmitted -- cursorTypeChanged:" + value);
                if (isShow == false)
                    return;
                if(onCursorChanged != null)
                {
                    // "default" and "auto" map to Pointer, "text" to IBeam and "pointer" to Hand.
                    // Any other value, such as "move", stays Pointer.
                    CursorType nowCursor = CursorType.Pointer;
                    if(value == "default" || value == "auto")
                    {
                        nowCursor = CursorType.Pointer;
                    }
                    else if(value == "text")
                    {
                        nowCursor = CursorType.IBeam;
                    }
                    else if (value == "pointer")
                    {
                        nowCursor = CursorType.Hand;
                    }
                    onCursorChanged(nowCursor);
                }
            }
            else if (messageType == "OnMessage")
            {
                string value = Vuplex.WebView.Internal.StringBridgeMessage.ParseValue(json);
                Debug.Log("VuplexWebView:WebView_MessageEmitted -- onMessage:" + value);
                if (isShow == false)
                    return;

                // Splits on commas and passes the first two parts. A value without a comma has an
                // empty second part.
                string[] result = value.Split(new char[] { ',' }, StringSplitOptions.None);
                onMessage?.Invoke(result[0], result.Length > 1 ? result[1] : string.Empty);
            }
        }
        private void OnPageLoadFailed(object sender, EventArgs e)
        {
            Debug.LogErrorFormat("[VuplexWebView:OnPageLoadFailed] Url:{0}", _webViewPrefab.WebView?.Url ?? string.Empty);
            if(onLoadFailed != null)
            {
                onLoadFailed();
            }
        }
        /// <summary>
        /// Forwards the failure with no details; the logged URL falls back to an empty string when
        /// WebView is null.
        /// </summary>
        void OnLoadFailed(object sender, Vuplex.WebView.LoadFailedEventArgs e)
        {
            Debug.LogErrorFormat("[VuplexWebView:OnLoadFailed] Url:{0}", _webViewPrefab.WebView?.Url??string.Empty);
            if(onLoadFailed != null)
            {
                onLoadFailed();
            }
        }

        /// <summary>
        /// Passes the termination type to onTerminated as its enum name.
        /// </summary>
        void OnTerminatedFunc(object sender, Vuplex.WebView.TerminatedEventArgs e)
        {
            Debug.LogErrorFormat("[VuplexWebView:OnTerminatedFunc] Url:{0} Type:{1}", _webViewPrefab.WebView?.Url ?? string.Empty, e.Type);
            if(onTerminated != null)
            {
                onTerminated(e.Type.ToString());
            }
        }

        ProgressChangeType nowProgressType;
        float progress;
        /// <summary>
        /// Forwards every progress event to onLoadProgressChanged as the enum's int value and the
        /// progress. It then drives the SetUrl one-shot callback, and on a Finished load either
        /// completes first-load initialization or injects the polling script.
        /// </summary>
        void OnLoadProgressChangedFunc(object sender, Vuplex.WebView.ProgressChangedEventArgs e)
        {
            Debug.LogFormat("[VuplexWebView:OnLoadProgressChangedFunc] Type:{0} Progress:{1}", e.Type, e.Progress);
            nowProgressType = e.Type;
            progress = e.Progress;
            if (onLoadProgressChanged != null)
            {
                onLoadProgressChanged((int)nowProgressType, progress);
            }

            // Started and Updated report false but keep the callback so it can still be completed
            // later.
            if (nowProgressType == ProgressChangeType.Started ||
               nowProgressType == ProgressChangeType.Updated)
            {
                if (specialOnLoadedAction != null)
                {
                    specialOnLoadedAction(false);
                }
            }
            if (nowProgressType == ProgressChangeType.Finished)
            {
                Debug.Log("[VuplexWebView:OnLoadProgressChangedFunc] ProgressType:Finished, ");
                // On platforms other than Windows and Mac, the first Finished load (usually of
                // about:blank or the stored url) is what sets initialized. It returns before
                // injecting the script or completing a SetUrl callback.
                if (onFirstLoad)
                {
                    Debug.Log("[VuplexWebView:OnLoadProgressChangedFunc] Finished and enter OnFirstLoad");

                    // Guards onInitialized so it fires only once for each prefab.
                    if (initialized == false)
                    {
                        Debug.Log("[VuplexWebView:OnLoadProgressChangedFunc] enter initialized");
                        initialized = true;
                        if (onInitialized != null)
                        {
                            onInitialized();
                        }
                    }

                    onFirstLoad = false;
                    Debug.Log("[VuplexWebView:OnLoadProgressChangedFunc] ProgressType:Finished, return when onFirstLoad");
                    return;
                }

                Debug.Log("[VuplexWebView:OnLoadProgressChangedFunc] ProgressType:Finished, Execute java script..}");
                // The injected script posts isEditableChanged, isPasswordElement and
                // cursorTypeChanged messages every 100 ms, but only when a value changes. When
                // focus moves, it first posts editable false and then true if the new element is
                // editable. It runs again after every later Finished load, since a new page drops
                // the earlier one.
                _webViewPrefab.WebView?.ExecuteJavaScript(@"setInterval(sendMessageToCSharp, 100);

var isElementEditable = false;
var isElementPassword = false;
var nowCursorType = 'auto';
var preFocusElement = null;

function sendMessageToCSharp()
{
  if(preFocusElement !== document.activeElement)
  {
    isElementEditable = false;
    window.vuplex.postMessage({ type: 'isEditableChanged', value: isElementEditable });
  }
  var isEditable = focusedElementIsEditable();
  if(isElementEditable != isEditable)
  {
      isElementEditable = isEditable;
      console.log(""sendMessageToCSharp isElementEditable is "" + isElementEditable);
      window.vuplex.postMessage({ type: 'isEditableChanged', value: isEditable });
  }

  var isPassword = isPasswordElement();
  if(isElementPassword != isPassword)
  {
	  isElementPassword = isPassword;
      console.log(""sendMessageToCSharp isElementPassword is "" + isElementPassword);
	  window.vuplex.postMessage({ type: 'isPasswordElement', value: isPassword });
  }
  
   var cursorType = getCursorType();
   if(nowCursorType != cursorType)
   {
      nowCursorType = cursorType;
      console.log(""sendMessageToCSharp cursorType is "" + cursorType);
      window.vuplex.postMessage({ type: 'cursorTypeChanged', value: cursorType });
   }

   preFocusElement = document.activeElement;
}

function getCursorType()
{
    var elements  = document.querySelectorAll(':hover');
    if (!elements.length) {
        return 'default';
    }
    var element = elements[elements.length - 1];
    var style = window.getComputedStyle(element);
    var cursorType = style.cursor;
    if (cursorType === 'auto' && element.tagName.toLowerCase() === 'a') {
        return 'pointer';
    }
    else if(cursorType === 'auto' && element.tagName.toLowerCase() === 'input')
    {
      var typeName = element.getAttribute('type');
      console.log('typeName:' + typeName);
      if(typeName === 'text')
        return 'text';
      else if(typeName == 'button')
        return 'pointer';
      else
        return 'auto';
    }
    return cursorType || 'default';
}

function focusedElementIsEditable()
{
    var element = document.activeElement;
    if (!element) {
        return false;
    }
    return element instanceof HTMLInputElement || element instanceof HTMLTextAreaElement || element.isContentEditable;
}

function isPasswordElement()
{
    var element = document.activeElement;
    if (!element) {
        return false;
    }
	
	var type = document.activeElement.type;
	if(type == ""password"")
	{
		return true;
	}
	return false;
}");
                Debug.Log("[VuplexWebView:OnLoadProgressChangedFunc] ProgressType:Finished, Complete java script..}");
                if (specialOnLoadedAction != null)
                {
                    Debug.Log(string.Format("[VuplexWebView:OnLoadProgressChangedFunc] ProgressType:Finished, call specialOnLoadedAction progress:{0}", e.Progress));
                    specialOnLoadedAction(true);
                    specialOnLoadedAction = null;
                }
            }
            // Failed also passes true, so the callback means the load has ended, not that it
            // succeeded.
            if (nowProgressType == ProgressChangeType.Failed)
            {
                if (specialOnLoadedAction != null)
                {
                    Debug.Log(string.Format("[VuplexWebView:OnLoadProgressChangedFunc] Failed call specialOnLoadedAction progress:{0}", e.Progress));
                    specialOnLoadedAction(true);
                    specialOnLoadedAction = null;
                }
            }
        }

        /// <summary>
        /// Always stores the new URL so a rebuild reloads the current page. It calls onUrlChanged,
        /// with an empty title, only when the URL differs from the last one reported.
        /// </summary>
        void OnUrlChangedFunc(object sender, Vuplex.WebView.UrlChangedEventArgs e)
        {
            Debug.Log("[VuplexWebView:OnUrlChangedFunc] Is initialize: " + initialized);

            url = e.Url;
            if (changedUrl != e.Url)
            {
                changedUrl = e.Url;
                Debug.Log("[VuplexWebView:OnUrlChangedFunc] Invoke url changed callback");
                if(onUrlChanged != null)
                {
                    onUrlChanged(changedUrl, string.Empty);
                }
            }
        }
        /// <summary>
        /// Starts empty, so the first non-empty URL is always reported.
        /// </summary>
        string changedUrl = "";
        /// <summary>
        /// Title changes reuse onUrlChanged with an empty URL and the title second, so listeners
        /// tell the two apart by which argument is empty.
        /// </summary>
        void OnTitleChangedFunc(object sender, Vuplex.WebView.EventArgs<string> e)
        {
            Debug.Log("[VuplexWebView:OnTitleChangedFunc] EventValue(title):" + e.Value);
            if (onUrlChanged != null)
            {
                Debug.Log("[VuplexWebView::OnTitleChangedFunc] Invoke change callback..");
                onUrlChanged(string.Empty, e.Value);
            }
        }
        #endregion

        /// <summary>
        /// Before initialization, only url is stored, and the Initialized handler loads it later;
        /// OnLoaded is not kept in that case. A later call replaces any pending callback without
        /// invoking it.
        /// </summary>
        public override void SetUrl(string nowUrl, Action<bool> OnLoaded = null)
        {
            if (initialized == false)
            {
                url = nowUrl;
                Debug.Log("[VuplexWebView:setUrl] not initialize,  skip the setUrl");
                return;
            }
            url = nowUrl;
            _webViewPrefab.WebView?.LoadUrl(nowUrl);
            specialOnLoadedAction = OnLoaded;
            Debug.Log("[VuplexWebView:setUrl]");
        }

        public override void TypeText(string text)
        {
            if (initialized == false)
            {
                Debug.Log("not initialize skip the typeText:" + text);
                return;
            }
            // Each character is sent as its own key, so an empty string sends nothing.
            for (var i = 0; i < text.Length; i++)
            {
                _webViewPrefab.WebView?.SendKey(text[i].ToString());
            }
        }

        public override void PressKey(KeyCode key)
        {
            if (initialized == false)
            {
                Debug.Log("not initialize skip the pressKey:" + key.ToString());
                return;
            }
            // Only Backspace, Return, F, the four arrows and Escape are translated; every other
            // key is ignored.
            if (key == KeyCode.Backspace)
            {
                _webViewPrefab.WebView?.SendKey("Backspace");
            }

            if (key == KeyCode.Return)
            {
                _webViewPrefab.WebView?.SendKey("Enter");
            }
            if (key == KeyCode.F)
            {
                _webViewPrefab.WebView?.SendKey("F");
            }

            if (key == KeyCode.LeftArrow)
            {
                _webViewPrefab.WebView?.SendKey("ArrowLeft");
            }

            if (key == KeyCode.RightArrow)
            {
                _webViewPrefab.WebView?.SendKey("ArrowRight");
            }

            if (key == KeyCode.UpArrow)
            {
                _webViewPrefab.WebView?.SendKey("ArrowUp");
            }

            if (key == KeyCode.DownArrow)
            {
                _webViewPrefab.WebView?.SendKey("ArrowDown");
            }
            if (key == KeyCode.Escape)
            {
                _webViewPrefab.WebView?.SendKey("Escape");
            }
        }

        public override void GoBack()
        {
            if (initialized == false)
            {
                Debug.Log("not initialize skip the GoBack");
                return;
            }
            _webViewPrefab.WebView?.GoBack();
        }

        public override void GoForward()
        {
            if (initialized == false)
            {
                Debug.Log("not initialize skip the GoForward");
                return;
            }
            _webViewPrefab.WebView?.GoForward();
        }

        public override void Reload()
        {
            if (initialized == false)
            {
                Debug.Log("not initialize skip the reload");
                return;
            }
            _webViewPrefab.WebView?.Reload();
        }

        public override void Resize(int width, int height)
        {
            if (initialized == false)
            {
                Debug.Log("not initialize skip the Resize");
                return;
            }
            // Pixels become prefab units by dividing by 1000; for example, 1920 by 1080 becomes
            // 1.92 by 1.08.
            _webViewPrefab.Resize(width / 1000f, height / 1000f);
        }

        public override bool IsShow()
        {
            return isShow;
        }
        /// <summary>
        /// When hiding, video-only mode is turned off first. isShow also gates the bridge messages
        /// and is reapplied by Resume.
        /// </summary>
        public override void Show(bool bShow)
        {
            isShow = bShow;
            if (isShow == false)
            {
                _webViewPrefab.SetOnlyVideo(false);
            }
            _webViewPrefab.show(isShow);
        }

        public override void Focus()
        {
            _webViewPrefab.WebView?.SetFocused(true);
        }

        public override void Blur()
        {
            _webViewPrefab.WebView?.SetFocused(false);
        }

        public override void Move(Vector2 mousePos, float deltaX, float deltaY)
        {
            _webViewPrefab.Move(mousePos, deltaX, deltaY);
        }
        /// <summary>
        /// Returns early while there is no prefab or webview, and needSetZoom stays true, so the
        /// queued zoom waits for a webview. After a successful apply, zoomFactor holds the factor
        /// that was passed to ZoomBy.
        /// </summary>
        private void SetZoomByInterval()
        {
            if (needSetZoom == true)
            {
                if (_webViewPrefab == null) return;
                if (_webViewPrefab.WebView == null) return;

                _webViewPrefab.ZoomBy(tmpZoom);
                Debug.Log("[VuplexWebView::Zoom] tmpZoom: " + tmpZoom);
                zoomFactor = tmpZoom;
                needSetZoom = false;
            }
        }
        /// <summary>
        /// With useGecko true, the factor is queued as given. Otherwise the absolute factor becomes
        /// a ratio against zoomFactor: from 1, a request of 1.2 gives 1 - 0.2 = 0.8, a request of
        /// 0.8 gives 1 + 0.2 = 1.2, and an equal value gives 1.
        /// </summary>
        public override void Zoom(float factor)
        {
            Debug.Log("[VuplexWebView::Zoom] factor: " + factor);
            float realZoomFactor = 1f;

            if (useGecko == false)
            {
                factor = checkZoomFactor(factor);
                if (zoomFactor - factor < float.Epsilon)
                {
                    realZoomFactor = 1f - (factor - zoomFactor);
                }
                else
                {
                    realZoomFactor = 1f + (zoomFactor - factor);
                }
                realZoomFactor = checkZoomFactor(realZoomFactor);
            }
            else
            {
                realZoomFactor = factor;
            }


            Debug.Log("[VuplexWebView::Zoom] realZoomFactor: " + realZoomFactor);

            tmpZoom = realZoomFactor;
            needSetZoom = true;
        }

        /// <summary>
        /// Values at or below 0.011 become 0.011, and values at or above 100 become 1. For example,
        /// 0 gives 0.011 and 150 gives 1.
        /// </summary>
        float checkZoomFactor(float factor)
        {
            if (factor <= 0.011f)
            {
                factor = 0.011f;
            }
            if (factor >= 100f)
            {
                factor = 1f;
            }

            return factor;
        }

        public override float GetZoom()
        {
            return zoomFactor;
        }

        /// <summary>
        /// Y is flipped first, so (0.25, 0.25) becomes (0.25, 0.75). After that, an x outside the
        /// open range 0 to 1 becomes 0 and such a y becomes 1, and the edge values 0 and 1 count as
        /// outside.
        /// </summary>
        public override void Click(Vector2 mousePos)
        {
            Debug.Log(string.Format("VuplexWebView:Click mousePos: {0}", mousePos));
            mousePos.y = 1f - mousePos.y;
            if (mousePos.x <= 0f || mousePos.x >= 1f)
            {
                mousePos.x = 0f;
            }
            if (mousePos.y <= 0f || mousePos.y >= 1f)
            {
                mousePos.y = 1f;
            }
            _webViewPrefab.MouseClicked(mousePos);
        }

        /// <summary>
        /// Uses the same flip and clamp as Click before pressing.
        /// </summary>
        public override void PressDown(Vector2 mousePos)
        {
            mousePos.y = 1f - mousePos.y;
            if (mousePos.x <= 0f || mousePos.x >= 1f)
            {
                mousePos.x = 0f;
            }
            if (mousePos.y <= 0f || mousePos.y >= 1f)
            {
                mousePos.y = 1f;
            }
            _webViewPrefab.PressDown(mousePos);
        }

        /// <summary>
        /// Uses the same flip and clamp as Click before releasing.
        /// </summary>
        public override void PressUp(Vector2 mousePos)
        {
            mousePos.y = 1f - mousePos.y;
            if (mousePos.x <= 0f || mousePos.x >= 1f)
            {
                mousePos.x = 0f;
            }
            if (mousePos.y <= 0f || mousePos.y >= 1f)
            {
                mousePos.y = 1f;
            }
            _webViewPrefab.PressUp(mousePos);
        }

        /// <summary>
        /// Uses the same flip and clamp as Click before moving the cursor.
        /// </summary>
        public override void CursorMove(Vector2 mousePos)
        {
            mousePos.y = 1f - mousePos.y;
            if (mousePos.x <= 0f || mousePos.x >= 1f)
            {
                mousePos.x = 0f;
            }
            if (mousePos.y <= 0f || mousePos.y >= 1f)
            {
                mousePos.y = 1f;
            }
            _webViewPrefab.CursorMove(mousePos);
        }

        public override void SetOnlyVideo(bool isOnlyVideo)
        {
            _webViewPrefab.SetOnlyVideo(isOnlyVideo);
        }

        /// <summary>
        /// Calls the base first, then sets the mobile or desktop agent for the browser. A failure
        /// there is only logged.
        /// </summary>
        public override void SetUserAgent(bool isMobile)
        {
            base.SetUserAgent(isMobile);
            try
            {
                Web.SetUserAgent(isMobile);
            }
            catch(Exception e)
            {
                Debug.LogWarning("VuplexWebView::SetUserAgent :" + e.ToString());
            }
        }

        public void CaptureScreenshot()
        {
            _webViewPrefab.WebView?.CaptureScreenshot();
        }

        /// <summary>
        /// Prefers the most recent popup's material from the spawner, and otherwise uses the
        /// prefab's shared material.
        /// </summary>
        public override Material GetShareMaterial()
        {
            if (uiSpawner != null && uiSpawner.GetLastPopupWebView() != null)
            {
                return uiSpawner.GetLastPopupWebView().GetShareMaterial();
            }
            else
            {
                return _webViewPrefab.allRenderer.sharedMaterial;
            }
        }

        public override bool GetIsFixedRenderTextureSize()
        {
            return isFixedRenderTextureSize;
        }

        public override int GetFixedRenderTextureSizeWidth()
        {
            return fixedRenderTextureWidth;
        }

        public override int GetFixedRenderTextureSizeHeight()
        {
            return fixedRenderTextureHeight;
        }

        /// <summary>
        /// Stores the values so rebuilt prefabs get them, and applies them to the current prefab,
        /// which must exist.
        /// </summary>
        public override void SetFixedRenderTextureSize(bool isFixedRenderTextureSize, int fixedrenderTextureWidth, int fixedrenderTextureHeight)
        {
            Debug.Log(string.Format("VuplexWebView::SetFixedRenderTextureSize MipmappedTextureUpdater fixed: {0}, fixed size:{1}, {2}", isFixedRenderTextureSize, fixedrenderTextureWidth, fixedrenderTextureHeight));
            this.isFixedRenderTextureSize = isFixedRenderTextureSize;
            this.fixedRenderTextureWidth = fixedrenderTextureWidth;
            this.fixedRenderTextureHeight = fixedrenderTextureHeight;
            _webViewPrefab.GetComponent<MipmappedTextureUpdater>().SetFixedRenderTextureSize(isFixedRenderTextureSize, fixedrenderTextureWidth, fixedrenderTextureHeight);
        }

        public override bool GetIsUseRenderTexture()
        {
            return isUseRenderTexture;
        }

        /// <summary>
        /// Stores the mode, and applies it only when a live prefab exists; a destroyed prefab
        /// converts to false.
        /// </summary>
        public override void SetUseRenderTexture(bool isUseRenderTexture)
        {
            this.isUseRenderTexture = isUseRenderTexture;
            if (_webViewPrefab)
            {
                _webViewPrefab.GetComponent<MipmappedTextureUpdater>().IsUseRenderTexture = isUseRenderTexture;
                Debug.Log("[VuplexWebView::OnEnable] MipmappedTextureUpdater IsUseRenderTexture:" + isUseRenderTexture);
            }
        }

        /// <summary>
        /// Returns null when there is no prefab or render texture mode is off.
        /// </summary>
        public override Texture GetTexture()
        {
            if (_webViewPrefab == null) return null;

            if (isUseRenderTexture == false)
            {
                return null;
            }

            return _webViewPrefab.GetComponent<MipmappedTextureUpdater>().GetRenderTexture();
        }

        /// <summary>
        /// Gives both renderers the same mesh. A failure on the video renderer is only logged, so
        /// the main renderer keeps the new mesh. Resume calls this with the stored mesh, which can
        /// be null.
        /// </summary>
        public override void SetRenderMesh(Mesh newMesh)
        {
            nowMesh = newMesh;
            _webViewPrefab.allRenderer.gameObject.GetComponent<MeshFilter>().mesh = newMesh;
            try
            {
                _webViewPrefab.videoRenderer.gameObject.GetComponent<MeshFilter>().mesh = newMesh;
            }
            catch(Exception e)
            {
                Debug.LogWarning("VuplexWebView::SetRenderMesh -- videoRenderer mesh set failed: " + e.ToString());
            }
        }

        /// <summary>
        /// Runs the script directly, without the initialized check, and hands the result string to
        /// resultCallback.
        /// </summary>
        public override void EvalJS(string script, Action<string> resultCallback = null)
        {
            _webViewPrefab.WebView.ExecuteJavaScript(script, resultCallback);
        }

        public override INewWebViewUISpawner GetNewBrowserUISpawner()
        {
            return uiSpawner;
        }
        /// <summary>
        /// Adds another Initialized handler on the current prefab, so it takes effect only if that
        /// prefab initializes after this call. A popup request stores its webview statically, and
        /// the next InitWebViewPrefab, in any instance, adopts it.
        /// </summary>
        public override void SetNewBrowserUISpawner(INewWebViewUISpawner uiSpawner)
        {
            this.uiSpawner = uiSpawner;
            _webViewPrefab.Initialized += (sender, e) =>
            {
                var webViewWithPopups = _webViewPrefab.WebView as Vuplex.WebView.IWithPopups;
                //notes: if not support, pop up on 3d ui will be NULL - crash
                if (webViewWithPopups == null)
                {
                    Debug.Log("[VuplexWebView::SetNewBrowserUISpawner] NOT_SUPPORTED_HTML webViewWithPopups is null");
                    return;
                }
                
                Debug.Log(string.Format("[VuplexWebView::SetNewBrowserUISpawner] SetPopupMode: {0}", PopupMode));
                webViewWithPopups.SetPopupMode(PopupMode);
                webViewWithPopups.PopupRequested += (webView, eventArgs) =>
                {
                    Debug.Log("[VuplexWebView::PopupRequested] PopupRequested url:" + eventArgs.Url);
                    webviewForPopup = eventArgs.WebView;
                    if (uiSpawner != null)
                    {
                        uiSpawner.PopupNewWebViewUI(eventArgs.Url);
                    }
                };
            };
        }

        /// <summary>
        /// Static, so it affects later instances. On Windows, clearing the guard makes the next
        /// Awake redo the setup with the new agent.
        /// </summary>
        public static void SetUserAgent(string nowUA)
        {
            Debug.Log(string.Format("VuplexWebView::SetUserAgent nowUA:{0} initialize:{1}, reset initialize to false", nowUA, isInitializedParms));
            // Only Windows stores the new agent for the next Awake. Other platforms apply nowUA
            // immediately.
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                userAgent = nowUA;
                isInitializedParms = false;
            }
            else
            {
                Web.SetUserAgent(nowUA);
            }
        }

        public override void Pause()
        {
            Debug.Log("[VuplexWebView::Pause]");
            // Destroys the prefab; initialized is not reset until Resume.
            DestroyWebViewPrefab();
        }

        /// <summary>
        /// Resets the flags so input is ignored until the new prefab initializes. It then rebuilds
        /// with the stored options, mesh and visibility and reloads url. The Initialized handler
        /// sets onFirstLoad true again before loading.
        /// </summary>
        public override void Resume()
        {
            Debug.Log("[VuplexWebView::Resume]");
            onFirstLoad = false;
            initialized = false;
            InitWebViewPrefab(option);
            SetRenderMesh(nowMesh);
            _webViewPrefab.show(isShow);
        }

        private void OnApplicationPause(bool isPaused)
        {
            Debug.Log(string.Format("[VuplexWebView::OnApplicationPause] isPaused:{0}", isPaused));
        }

        /// <summary>
        /// Terminates the browser process only if the setup ran in this process, without waiting
        /// for it to finish. It clears the guard so other instances quitting do not repeat the
        /// termination.
        /// </summary>
        private void OnApplicationQuit()
        {
            if (isInitializedParms == true)
            {
                Debug.LogWarning("Vuplex VuplexWebView -- OnApplicationQuit -- terminateBrowserProcess");
                StandaloneWebView.TerminateBrowserProcess();
                isInitializedParms = false;
            }
        }
        /// <summary>
        /// Uses the prefab's own method when a prefab exists. Otherwise, with a popup pending, it
        /// adds a page-load script that inserts a style hiding scrollbars on pages that popup loads
        /// later.
        /// </summary>
        public override void HideScrollBar()
        {
            Debug.Log("[VuplexWebView]:[HideScrollBar]");
            if (_webViewPrefab != null)
            {
                Debug.Log("[VuplexWebView]:[HideScrollBar]: _webViewPrefab");
                _webViewPrefab.HideScrollBar();
            }
            else if (webviewForPopup != null)
            {
                Debug.Log("[VuplexWebView]:[HideScrollBar]: webviewForPopup");
                string script = @"
                    var styleElement = document.createElement('style');
                    styleElement.innerText = `
                      *::-webkit-scrollbar {
                        display: none;
                      }
                      * {
                        scrollbar-width: none;
                        -ms-overflow-style: none;
                      }
                    `;
                    document.head.appendChild(styleElement);
                ";
                webviewForPopup.PageLoadScripts.Add(script);
            }
        }
    }
}
