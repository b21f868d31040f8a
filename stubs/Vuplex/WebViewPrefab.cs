// Stand-in for Vuplex's prefabs (WebViewPrefab in the 3D scene, CanvasWebViewPrefab on a UI canvas)
// and its texture updater (MipmappedTextureUpdater): on its first frame a prefab creates its web view
// (or adopts the one it was given) and raises Initialized; destroying it disposes the web view (its
// object stays, as any component's does). Nothing is rendered: the view and video objects hold a
// MeshFilter and Renderer, and pointer input is handed to the web view.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Vuplex.WebView
{
    public abstract class BaseWebViewPrefab : MonoBehaviour
    {
        internal StandaloneWebView m_WebView;
        internal StandaloneWebView m_Adopted;

        public event EventHandler Initialized;

        /// <summary>Null until Initialized.</summary>
        public IWebView WebView => m_WebView;

        private void Start()
        {
            m_WebView = m_Adopted ?? new StandaloneWebView();
            m_Adopted = null;
            Initialized?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            (m_WebView ?? m_Adopted)?.Dispose();
            m_WebView = null;
        }
    }

    public class WebViewPrefab : BaseWebViewPrefab
    {
        private WebViewOptions m_Options;
        private bool m_Visible = true;
        private bool m_OnlyVideo;

        public bool ScrollingEnabled { get; set; } = true;
        public float ScrollingSensitivity { get; set; } = 1f;
        public Renderer allRenderer { get; private set; }
        public Renderer videoRenderer { get; private set; }

        public static WebViewPrefab Instantiate(float width, float height, WebViewOptions options)
        {
            var prefab = Create(options);
            prefab.Resize(width, height);
            return prefab;
        }

        /// <summary>A prefab showing an existing web view (a popup's).</summary>
        public static WebViewPrefab Instantiate(IWebView webView)
        {
            var prefab = Create(new WebViewOptions());
            prefab.m_Adopted = (StandaloneWebView)webView;
            return prefab;
        }

        private static WebViewPrefab Create(WebViewOptions options)
        {
            var go = new GameObject("WebViewPrefab");
            go.AddComponent<MipmappedTextureUpdater>();
            var prefab = go.AddComponent<WebViewPrefab>();
            prefab.m_Options = options;
            prefab.allRenderer = CreateView(go, "View");
            prefab.videoRenderer = options.disableVideo ? null : CreateView(go, "Video");
            prefab.UpdateViews();
            return prefab;
        }

        private static Renderer CreateView(GameObject prefab, string name)
        {
            var view = new GameObject(name, typeof(MeshFilter), typeof(Renderer));
            view.transform.SetParent(prefab.transform, false);
            var renderer = view.GetComponent<Renderer>();
            renderer.sharedMaterial = new Material((Shader)null);
            return renderer;
        }

        /// <summary>The size in Unity units.</summary>
        public void Resize(float width, float height)
        {
            allRenderer.transform.localScale = new Vector3(width, height, 1f);
            if (videoRenderer != null)
            {
                videoRenderer.transform.localScale = new Vector3(width, height, 1f);
            }
        }

        public void show(bool visible)
        {
            m_Visible = visible;
            UpdateViews();
        }

        /// <summary>Shows the page's video alone, on the video object.</summary>
        public void SetOnlyVideo(bool onlyVideo)
        {
            m_OnlyVideo = onlyVideo;
            UpdateViews();
        }

        private void UpdateViews()
        {
            allRenderer.gameObject.SetActive(m_Visible && !(m_OnlyVideo && videoRenderer != null));
            videoRenderer?.gameObject.SetActive(m_Visible && m_OnlyVideo);
        }

        public void MouseClicked(Vector2 point) => m_WebView?.Click(point, m_Options.clickWithoutStealingFocus);

        public void PressDown(Vector2 point) => m_WebView?.PointerDown(point);

        public void PressUp(Vector2 point) => m_WebView?.PointerUp(point);

        public void CursorMove(Vector2 point) => m_WebView?.MovePointer(point);

        /// <summary>A drag at point by (deltaX, deltaY) scrolls the page when scrolling is enabled.</summary>
        public void Move(Vector2 point, float deltaX, float deltaY)
        {
            if (ScrollingEnabled)
            {
                m_WebView?.Scroll(new Vector2(deltaX, deltaY) * ScrollingSensitivity, point);
            }
        }

        /// <summary>Sets the page's zoom factor.</summary>
        public void ZoomBy(float factor)
        {
            if (m_WebView != null)
            {
                m_WebView.ZoomLevel = factor;
            }
        }

        public void HideScrollBar()
        {
            const string script = "document.head.appendChild(Object.assign(document.createElement('style'), { textContent: '::-webkit-scrollbar { display: none; } * { scrollbar-width: none; }' }));";
            if (m_WebView != null && !m_WebView.PageLoadScripts.Contains(script))
            {
                m_WebView.PageLoadScripts.Add(script);
                m_WebView.ExecuteJavaScript(script);
            }
        }
    }

    public class CanvasWebViewPrefab : BaseWebViewPrefab
    {
        private RawImage m_Image;

        public Material Material => m_Image.material;

        public bool Visible
        {
            get => m_Image.enabled;
            set => m_Image.enabled = value;
        }

        /// <summary>A prefab stretched over its parent's rect.</summary>
        public static CanvasWebViewPrefab Instantiate()
        {
            var go = new GameObject("CanvasWebViewPrefab");
            var image = new GameObject("CanvasWebViewPrefabView");
            foreach (var obj in new[] { go, image })
            {
                var rect = obj.AddComponent<RectTransform>();
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.sizeDelta = Vector2.zero;
            }
            image.transform.SetParent(go.transform, false);
            var prefab = go.AddComponent<CanvasWebViewPrefab>();
            prefab.m_Image = image.AddComponent<RawImage>();
            prefab.m_Image.material = new Material((Shader)null);
            return prefab;
        }
    }

    /// <summary>Copies the web view's texture into a mipmapped render texture (when IsUseRenderTexture),
    /// of a fixed size when one is set.</summary>
    public class MipmappedTextureUpdater : MonoBehaviour
    {
        private Texture m_RenderTexture;

        public bool IsUseRenderTexture { get; set; }
        public bool IsFixedRenderTextureSize { get; private set; }
        public int FixedWidth { get; private set; }
        public int FixedHeight { get; private set; }

        public void SetFixedRenderTextureSize(bool isFixed, int width, int height)
        {
            IsFixedRenderTextureSize = isFixed;
            FixedWidth = width;
            FixedHeight = height;
        }

        public Texture GetRenderTexture()
        {
            if (!IsUseRenderTexture)
            {
                return null;
            }
            return m_RenderTexture ??= new Texture { name = "WebViewRenderTexture" };
        }
    }
}
