using UnityEngine;

namespace SelteRen
{
    /// <summary>
    /// Opens a page's popups in new browser panels beside the browser that asked for them. Each panel
    /// is a VuplexWebView, which adopts the popup's browser when it starts and, like its opener, has a
    /// spawner of its own for the popups its page opens and closes. A popup's spawner knows its opener,
    /// so when the popup's page closes its window the panel goes too and is no longer the latest popup.
    /// </summary>
    public class NewWebViewUISpawner : MonoBehaviour, INewWebViewUISpawner
    {
        private IWebView lastPopupWebView;
        private NewWebViewUISpawner opener;

        public void PopupNewWebViewUI(string url)
        {
            Debug.Log("[NewWebViewUISpawner][PopupNewWebViewUI] url: " + url);
            GameObject popupObj = new GameObject("PopupWebView");
            popupObj.transform.SetParent(transform.parent, false);
            lastPopupWebView = popupObj.AddComponent<VuplexWebView>();
            var popupSpawner = popupObj.AddComponent<NewWebViewUISpawner>();
            popupSpawner.opener = this;
            lastPopupWebView.SetNewBrowserUISpawner(popupSpawner);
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
            if (opener != null)
            {
                if (opener.lastPopupWebView != null && opener.lastPopupWebView.gameObject == gameObject)
                {
                    opener.lastPopupWebView = null;
                }
                Destroy(gameObject);
            }
        }

        public IWebView GetLastPopupWebView()
        {
            return lastPopupWebView;
        }
    }
}
