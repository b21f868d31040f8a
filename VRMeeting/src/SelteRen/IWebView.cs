using System;
using UnityEngine;

namespace SelteRen
{
    /// <summary>
    /// Base of the browser panels: the callbacks a panel invokes as its page changes, the address it
    /// loads, and what every browser implementation offers its users.
    /// </summary>
    public abstract class IWebView : MonoBehaviour
    {
        public Action onInitialized;
        public Action onInstanceAwakeDone;
        public Action onLoadFailed;
        /// <summary>(progress type, progress 0..1)</summary>
        public Action<int, float> onLoadProgressChanged;
        /// <summary>(first, second) part of a page message.</summary>
        public Action<string, string> onMessage;
        /// <summary>(node, is editable, is password) of the focused element.</summary>
        public Action<string, bool, bool> onNodeEditableChanged;
        public Action<string> onTerminated;
        /// <summary>(url, title): a url change has an empty title, a title change an empty url.</summary>
        public Action<string, string> onUrlChanged;
        public Action<CursorType> onCursorChanged;

        public bool isAwakeDone = false;

        protected string url;
        protected bool isMobileUserAgent = false;

        public virtual void SetUserAgent(bool isMobile)
        {
            isMobileUserAgent = isMobile;
        }

        public abstract void SetUrl(string nowUrl, Action<bool> OnLoaded = null);
        public abstract void TypeText(string text);
        public abstract void PressKey(KeyCode key);
        public abstract void GoBack();
        public abstract void GoForward();
        public abstract void Reload();
        public abstract void Resize(int width, int height);
        public abstract bool IsShow();
        public abstract void Show(bool bShow);
        public abstract void Focus();
        public abstract void Blur();
        public abstract void Move(Vector2 mousePos, float deltaX, float deltaY);
        public abstract void Zoom(float factor);
        public abstract float GetZoom();
        public abstract void Click(Vector2 mousePos);
        public abstract void PressDown(Vector2 mousePos);
        public abstract void PressUp(Vector2 mousePos);
        public abstract void CursorMove(Vector2 mousePos);
        public abstract void SetOnlyVideo(bool isOnlyVideo);
        public abstract Material GetShareMaterial();
        public abstract bool GetIsFixedRenderTextureSize();
        public abstract int GetFixedRenderTextureSizeWidth();
        public abstract int GetFixedRenderTextureSizeHeight();
        public abstract void SetFixedRenderTextureSize(bool isFixedRenderTextureSize, int fixedrenderTextureWidth, int fixedrenderTextureHeight);
        public abstract bool GetIsUseRenderTexture();
        public abstract void SetUseRenderTexture(bool isUseRenderTexture);
        public abstract Texture GetTexture();
        public abstract void SetRenderMesh(Mesh newMesh);
        public abstract void EvalJS(string script, Action<string> resultCallback = null);
        public abstract INewWebViewUISpawner GetNewBrowserUISpawner();
        public abstract void SetNewBrowserUISpawner(INewWebViewUISpawner uiSpawner);
        public abstract void Pause();
        public abstract void Resume();
        public abstract void HideScrollBar();
    }
}
