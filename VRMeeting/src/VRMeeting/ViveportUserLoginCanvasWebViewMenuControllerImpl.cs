/*
 * Manages one canvas-based browser view used for account login in non-VR mode and on desktop
 * builds. InitCanvasWebView creates the view under the login root and subscribes
 * OnCanvasWebViewInitialized. That handler marks the instance initialized, loads any URL stored
 * earlier by SetUrl and forwards URL changes to UrlChangedCallback. Until that event fires,
 * SetScrollBarVisible does nothing and WaitWebPageFinished defers itself, while SetUrl only stores
 * its URL. UnInitCanvasWebView destroys the view so that a later InitCanvasWebView can build a new
 * one, and ClearLoginCookie works through the library's CookieManager without using the view.
 */
using System;
using UnityEngine;
using Vuplex.WebView;
using System.Collections.Generic;
using UnityEngine.UI;
using VRMeeting.Events.ViewerMode;
using VRMeeting.NoneVR;

namespace VRMeeting
{
    /// <summary>
    /// A plain class rather than a component, so its owner must call InitCanvasWebView and
    /// UnInitCanvasWebView itself; the instance fields below are the state those calls share.
    /// </summary>
    public class ViveportUserLoginCanvasWebViewMenuControllerImpl 
    {
        private static bool isReadyClearAllData = false;

        /// <summary>
        /// Null until InitCanvasWebView creates it and again after UnInitCanvasWebView; most public
        /// methods return early while it is null.
        /// </summary>
        private CanvasWebViewPrefab canvasWebView = null;
        /// <summary>
        /// Invoked from OnCanvasWebUrlChanged with the new URL and always the Viewer type; it must
        /// be assigned before navigation starts to see every change.
        /// </summary>
        public Action<string, ViveportUserLoginWebViewMenuController.WebViewType> UrlChangedCallback;

        /// <summary>
        /// Last URL given to SetUrl, kept so OnCanvasWebViewInitialized can load it when SetUrl ran
        /// before the view was ready.
        /// </summary>
        private string url = null;
        /// <summary>
        /// Set only by OnCanvasWebViewInitialized and cleared by UnInitCanvasWebView; it gates
        /// SetScrollBarVisible and WaitWebPageFinished.
        /// </summary>
        private bool isInitialize = false;

        /// <summary>
        /// True in non-VR mode on any platform; otherwise true only on Windows or macOS editor and
        /// player builds, and it logs which case applied. Example: in VR mode on an Android build
        /// it returns false, so InitCanvasWebView creates nothing.
        /// </summary>
        private bool IsNeedInitilizedCanvasWebView()
        {
            if (CommonComponent.VRSystem.instance.IsNonVRMode)
                return true;

            if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.OSXPlayer)
            {
                Debug.LogWarning($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::InitCanvasWebView] isn't nonVRMode and platform is {Application.platform}, don't initialize CanvasWebView");
                return false;
            }else
            {
                Debug.LogWarning($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::InitCanvasWebView] isn't nonVRMode and platform is {Application.platform}, initialize CanvasWebView");
                return true;
            }
        }

        /// <summary>
        /// Checks the same desktop platforms but not non-VR mode, so a non-VR session on another
        /// platform gets a view without the key input helper.
        /// </summary>
        private bool IsNeedInitilizeKeyboardConstraintOnWebView()
        { 
            return Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer;
        }

        public void ResizeWebViewToLoginPageSize()
        {
            Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::ResizeWebViewToLoginPageSize]");

            if (canvasWebView == null)
                return;

            if (!IsNeedInitilizedCanvasWebView())
                return;
        }

        public void ResizeWebViewToCreateAvatarPageSize()
        {
            Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::ResizeWebViewToCreateAvatarPageSize]");

            if (canvasWebView == null)
                return;

            if (!IsNeedInitilizedCanvasWebView())
                return;

            // Instead of resizing the view here, publishes the avatar-creation canvas mode on the
            // event bus and leaves the layout change to whatever handles that event.
            CommonComponent.EventBus.TriggerEvent(new ViewerModeUpdateWebViewCanvasModeEvent(ViewerCommonLoginWebViewCanvasMode.AvatarCreate, eLoginPageType.NotLoginPage));
        }

        /// <summary>
        /// Hiding adds hideScrollBarScriptString to the page load scripts at most once, and showing
        /// removes it. Page load scripts run when a page loads, so the change takes effect on the
        /// next load, not on the page already shown.
        /// </summary>
        public void SetScrollBarVisible(bool isVisible)
        {
            // Returns quietly before initialization, so a call made that early is dropped rather
            // than queued.
            if (!isInitialize || canvasWebView == null || canvasWebView.WebView == null || canvasWebView.WebView.PageLoadScripts == null )
                return;

            var web = canvasWebView.WebView;

            if (web != null)
            {
                if(isVisible)
                {
                    if (web.PageLoadScripts.Count > 0 && web.PageLoadScripts.Contains(hideScrollBarScriptString))
                    {
                        web.PageLoadScripts.Remove(hideScrollBarScriptString);
                    }
                }
                else
                {
                    if (!web.PageLoadScripts.Contains(hideScrollBarScriptString))
                    {
                        web.PageLoadScripts.Add(hideScrollBarScriptString);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribed to the WebView's UrlChanged in OnCanvasWebViewInitialized; the log masks the
        /// URL through GetHideString, but the callback receives it unmasked.
        /// </summary>
        public void OnCanvasWebUrlChanged(object sender, UrlChangedEventArgs evt)
        {
            Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::OnCanvasWebUrlChanged] url:{evt.Url.GetHideString()}");

            UrlChangedCallback?.Invoke(evt.Url, ViveportUserLoginWebViewMenuController.WebViewType.Viewer);
        }

        /// <summary>
        /// Reports a status byte and a message through action: 0 and null once the next page load
        /// finishes, 2 and the exception text if waiting throws, and 1 and "Webview not found" when
        /// no WebView exists. Being async void, it cannot be awaited, so callers learn the outcome
        /// only through action.
        /// </summary>
        public async void WaitWebPageFinished(Action<Byte, string> action, string actionNote = "")
        {
            // Before initialization completes, the request is retried once the Initialized event
            // fires, so this call returns without invoking the action. Each early call adds
            // another handler, and each handler runs the wait again. Without a web view there is
            // nothing to wait for, and status 1 is reported below.
            if (!isInitialize && canvasWebView != null)
            {
                canvasWebView.Initialized += (sender, args) =>
                {
                    WaitWebPageFinished(action, actionNote);
                };

                return;
            }

            // Reached once initialized, or when no view was ever created or it has been destroyed;
            // the last two cases end with status 1.
            var webView = canvasWebView?.WebView;
            if (webView != null)
            {
                try
                {
                    Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::WaitWebPageFinished] action:{actionNote} Start");
                    // Waits for the next load, not the current one, so the call has to be made
                    // before the navigation it is meant to observe begins.
                    await webView.WaitForNextPageLoadToFinish();
                    Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::WaitWebPageFinished] action:{actionNote} Finish, url={webView.Url.GetHideString()}");
                    action.Invoke(0, null);
                }
                catch (Exception e)
                {
                    Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::WaitWebPageFinished] action:{actionNote} Fail, url={webView.Url.GetHideString()}, e:{e}");
                    action.Invoke(2, e.ToString());
                }

                
            }else
            {
                Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::WaitWebPageFinished] action:{actionNote}, Webview not found");
                action.Invoke(1, "Webview not found");
            }
        }

        /// <summary>
        /// A second call while a view exists returns early. When IsNeedInitilizedCanvasWebView
        /// returns false, no view is created and the other methods stay inert.
        /// </summary>
        public void InitCanvasWebView()
        {
            if (canvasWebView != null)
            {
                Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::InitCanvasWebView] canvasWebView already exist");
                return;
            }

            if (!IsNeedInitilizedCanvasWebView())
                return;

            Debug.Log("[ViveportUserLoginCanvasWebViewMenuControllerImpl::InitCanvasWebView] ");
            canvasWebView = Vuplex.WebView.CanvasWebViewPrefab.Instantiate();
            // Parents the view under the 2D menu manager's login account root and then announces
            // the login-account canvas mode.
            canvasWebView.transform.SetParent(VRMeeting2DMenuManager.instance.GetViewerCommonLoginAccountRootRectTrans());
            CommonComponent.EventBus.TriggerEvent(new ViewerModeUpdateWebViewCanvasModeEvent(ViewerCommonLoginWebViewCanvasMode.LoginAccount, eLoginPageType.NotLoginPage));
            
            var rect = canvasWebView.transform as RectTransform;

            // Zero offsets make the rect exactly match its anchors; position and scale are reset
            // because SetParent keeps the world transform by default.
            rect.offsetMax = Vector2.zero;
            rect.offsetMin = Vector2.zero;
            rect.anchoredPosition3D = Vector3.zero;

            canvasWebView.transform.localScale = Vector3.one;

            // Setup that needs the underlying WebView waits for this event.
            canvasWebView.Initialized += OnCanvasWebViewInitialized;
        }

        /// <summary>
        /// Sets isInitialize before checking the WebView, so the other methods treat the view as
        /// ready even when the error branch below runs. Then loads any stored URL, subscribes to
        /// URL changes, sets the material's render queue and adds the key input helper on desktop
        /// platforms.
        /// </summary>
        private void OnCanvasWebViewInitialized(object sender, EventArgs args)
        {
            if(canvasWebView.Material != null)
            {
                // A texture scale of 1 by 1 shows the page image once, neither stretched nor
                // tiled.
                canvasWebView.Material.SetTextureScale("_MainTex", new Vector2(1f, 1f));
            }
            else
            {
                Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::OnCanvasWebViewInitialized] Webview material is null.");
            }
            isInitialize = true;

            if (canvasWebView != null)
            {

                Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::OnCanvasWebViewInitialized] {canvasWebView}");

                var theWeb = canvasWebView.WebView;
                if (theWeb != null)
                {
                    Debug.Log("[ViveportUserLoginCanvasWebViewMenuControllerImpl::OnCanvasWebViewInitialized] theWeb != null");

                    // Null or empty means SetUrl has not supplied a URL yet, so nothing is loaded
                    // here.
                    if (!string.IsNullOrEmpty(url))
                    {
                        Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::OnCanvasWebViewInitialized] Load Url: {url.GetHideString()}");
                        theWeb.LoadUrl(url);
                    }

                    theWeb.UrlChanged += OnCanvasWebUrlChanged;

                    var image = canvasWebView.GetComponentsInChildren<RawImage>();

                    // 3000 is the value of Unity's Transparent render queue.
                    if (canvasWebView.Material != null)
                        canvasWebView.Material.renderQueue = 3000;

                    if(IsNeedInitilizeKeyboardConstraintOnWebView())
                        canvasWebView.gameObject.AddComponent<WebViewRestrictedKeyInputHelper>();
                }
                else
                    Debug.LogError($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::OnCanvasWebViewInitialized] theWeb is null");
            }
        }

        /// <summary>
        /// Destroys the view even if it never initialized; the flag, the stored URL and the login
        /// panel's visibility are reset only when initialization had completed.
        /// </summary>
        public void UnInitCanvasWebView()
        {
            if (canvasWebView != null)
            {
                Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::UnInitCanvasWebView] Destroy canvas webview.");

                // The prefab's GameObject goes with it, so no view is left under the login root.
                UnityEngine.Object.Destroy(canvasWebView.gameObject);
                // Clearing the field lets a later InitCanvasWebView create a fresh view.
                canvasWebView = null;
            }

            if (!isInitialize)
                return;

            Debug.Log("[ViveportUserLoginCanvasWebViewMenuControllerImpl::UnInitCanvasWebView]");

            isInitialize = false;
            url = "";

            VRMeeting2DMenuManager.instance.SetViewerCommonLoginAccountVisible(false);
        }

        /// <summary>
        /// Deletes cookies for the account domain supplied by the social manager, falling back to a
        /// fixed production address when that domain is null or empty. Being async void, it cannot
        /// be awaited, and the result appears only in the log.
        /// </summary>
        public async void ClearLoginCookie()
        {
            Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::ClearLoginCookie] Start");

            bool isCookieDeleted = false;
            bool isChina = false;
            var accountUrl = CommonComponent.SocialManager.instance.GetAccountDomain(ref isChina);

            if (string.IsNullOrEmpty(accountUrl))
            {
                //Force clean prod account cookie.
                Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::ClearLoginCookie] Unexpected case, force clear prod accoutn info.");
                isCookieDeleted = await CookieManager.DeleteCookies("https://account.example");
            }
            else
            {
                Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::ClearLoginCookie] url: {accountUrl.GetHideString()}, isChina:{isChina}");
                isCookieDeleted = await CookieManager.DeleteCookies(accountUrl);
            }

            Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::ClearLoginCookie] Result:{isCookieDeleted}");
        } 

        /// <summary>
        /// Stores the URL before any check, so OnCanvasWebViewInitialized can load it later; it
        /// loads at once only when the WebView already exists.
        /// </summary>
        public void SetUrl(string url)
        {
            Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::SetUrl] url: {url.GetHideString()}");
            this.url = url;

            if (canvasWebView == null || canvasWebView.WebView == null)
            {
                Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::SetUrl] Unexpected case, ignore this action.");
                return;
            }

            var theWeb = canvasWebView.WebView;
            if (theWeb != null)
            {
                theWeb.LoadUrl(url);
            }
        }

        /// <summary>
        /// Toggles the prefab's Visible flag; before InitCanvasWebView or after UnInitCanvasWebView
        /// it only logs.
        /// </summary>
        public void SetVisible(bool value)
        {
            Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::SetVisible] value: {value}");

            if (canvasWebView == null)
            {
                Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::SetVisible] Unexpected case.");
                return;
            }

            canvasWebView.Visible = value;
            
        }

        /// <summary>
        /// Applies one render queue to each image's material and skips null entries.
        /// </summary>
        protected void UpdateCanvasRenderQueue(RawImage[] rawImages, int targetRenderQueue)
        {
            foreach(var image in rawImages)
            {
                if(image != null)
                    image.material.renderQueue = targetRenderQueue;
            }
        }

        /// <summary>
        /// Writes the rect's size, anchors, position and offsets to the log in one line.
        /// </summary>
        private void DumpRect(RectTransform rect)
        {
            Debug.Log($"[ViveportUserLoginCanvasWebViewMenuControllerImpl::DumpRect] {rect.sizeDelta}, {rect.anchorMin}, {rect.anchorMax}, {rect.anchoredPosition3D}, {rect.offsetMax}, {rect.offsetMin}");
        }

        /// <summary>
        /// When there is no view or WebView, the script is dropped and resultCallback is never
        /// invoked.
        /// </summary>
        public void ExecuteJavaScript(string jsScript, Action<string> resultCallback = null) 
        {
            if (canvasWebView != null && canvasWebView.WebView != null)
            {
                canvasWebView.WebView.ExecuteJavaScript(jsScript, resultCallback);
            }
        }

        /// <summary>
        /// Added and removed by SetScrollBarVisible and matched by value, so the text must stay
        /// identical between the two calls. It appends a style element that hides scroll bars with
        /// the WebKit pseudo-element, the standard scrollbar-width property and the legacy -ms-
        /// property.
        /// </summary>
        private string hideScrollBarScriptString = @"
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
    }
}
