using UnityEngine;

namespace SelteRen
{
    /// <summary>
    /// Opens a page's popups in new browser panels beside the browser that asked for them. Each panel
    /// is a VuplexWebView, which adopts the popup's browser when it starts and, like its opener, has a
    /// spawner of its own for the popups its page opens and closes.
    /// </summary>
    public class NewWebViewUISpawner : MonoBehaviour, INewWebViewUISpawner
    {
        private IWebView lastPopupWebView;

        public void PopupNewWebViewUI(string url)
        {
            Debug.Log("[NewWebViewUISpawner][PopupNewWebViewUI] url: " + url);
            GameObject popupObj = new GameObject("PopupWebView");
            popupObj.transform.SetParent(transform.parent, false);
            lastPopupWebView = popupObj.AddComponent<VuplexWebView>();
            lastPopupWebView.SetNewBrowserUISpawner(popupObj.AddComponent<NewWebViewUISpawner>());
            lastPopupWebView.SetUrl(url);
            lastPopupWebView.Show(true);
        }

        public void DestroyPopupWebviewObj()
        {
            if (lastPopupWebView != null)
            {
                Debug.Log("[NewWebViewUISpawner][DestroyPopupWebviewObj]");
                Destroy(lastPopupWebView.gameObject);
                lastPopupWebView = null;
            }
        }

        public IWebView GetLastPopupWebView()
        {
            return lastPopupWebView;
        }
    }
}
