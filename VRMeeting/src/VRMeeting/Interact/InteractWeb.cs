using SelteRen;
using UnityEngine;

namespace VRMeeting.Interact
{
    /// <summary>
    /// Opens a web object (shown, its browser panel loading the URL) or closes it (hidden). The close
    /// reaction shares this component and passes no URL, so an empty URL keeps the one set before.
    /// </summary>
    public class InteractWeb : InteractReactionBase
    {
        private GameObject webObject = null;
        private string url = "";

        public void SetupSource(GameObject inWebObject, string inUrl)
        {
            webObject = inWebObject;
            if (!string.IsNullOrEmpty(inUrl))
            {
                url = inUrl;
            }
        }

        public override void Execute(bool execute)
        {
            Debug.Log("[InteractWeb][Execute] " + id + ": " + execute + " " + url);
            webObject.SetActive(execute);
            IWebView webView = webObject.GetComponentInChildren<IWebView>();
            if (execute && webView != null && !string.IsNullOrEmpty(url))
            {
                webView.SetUrl(url);
            }
        }
    }
}
