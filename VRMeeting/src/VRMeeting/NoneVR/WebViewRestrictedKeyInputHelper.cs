using System.Collections.Generic;
using UnityEngine;
using Vuplex.WebView;

namespace VRMeeting.NoneVR
{
    /// <summary>
    /// Desktop keyboard input for the login web view on its object, restricted to the editing keys a
    /// sign-in form needs: each of them pressed this frame is sent to the web view; every other key
    /// stays with the app.
    /// </summary>
    public class WebViewRestrictedKeyInputHelper : MonoBehaviour
    {
        private static readonly Dictionary<KeyCode, string> allowedKeys = new Dictionary<KeyCode, string>
        {
            { KeyCode.Backspace, "Backspace" },
            { KeyCode.Return, "Enter" },
            { KeyCode.KeypadEnter, "Enter" },
            { KeyCode.LeftArrow, "ArrowLeft" },
            { KeyCode.RightArrow, "ArrowRight" }
        };

        private CanvasWebViewPrefab canvasWebView;

        private void Awake()
        {
            canvasWebView = GetComponent<CanvasWebViewPrefab>();
        }

        private void Update()
        {
            var webView = canvasWebView.WebView;
            if (webView == null)
            {
                return;
            }
            foreach (var key in allowedKeys)
            {
                if (Input.GetKeyDown(key.Key))
                {
                    webView.SendKey(key.Value);
                }
            }
        }
    }
}
