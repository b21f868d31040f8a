// The web views' part of the start: places what the meeting room and the viewer's 2D menu would
// hold (the signed-in account, an in-room browser panel with its popup spawner, the 2D menu whose
// login view the login menu controller drives) and hands the user's actions to the commands
// `browse <url>`, `popup <url>` (open a link in a new window), `message <json>` (the page posts a
// message), `closepopup` (the latest popup's page closes its window), `login <url>` and `logout`.
using System;
using SelteRen;
using UnityEngine;
using VRMeeting;
using Vuplex.WebView;

public static partial class Program
{
    private static void SetupWebView()
    {
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/VRMeeting2DMenu"));

        var browser = new GameObject("Browser").AddComponent<VuplexWebView>();
        var spawner = browser.gameObject.AddComponent<NewWebViewUISpawner>();
        browser.SetNewBrowserUISpawner(spawner);
        browser.Show(true);
        browser.onNodeEditableChanged = (node, editable, password) => Console.WriteLine($"[Example] browser editable: {editable}, password: {password}");
        browser.onCursorChanged = cursor => Console.WriteLine($"[Example] browser cursor: {cursor}");
        browser.onMessage = (type, value) => Console.WriteLine($"[Example] browser message: {type} {value}");
        Commands["browse"] = url => browser.SetUrl(url, loaded => Console.WriteLine($"[Example] browser page loaded: {loaded}"));
        StandaloneWebView Page() => (StandaloneWebView)browser.GetComponentInChildren<WebViewPrefab>().WebView;
        Commands["popup"] = url => Page().OpenPopup(url);
        Commands["message"] = json => Page().PostMessage(json);
        Commands["closepopup"] = arg =>
        {
            var popup = spawner.GetLastPopupWebView();
            if (popup == null)
            {
                Console.WriteLine("[Example] no popup is open");
                return;
            }
            ((StandaloneWebView)popup.GetComponentInChildren<WebViewPrefab>().WebView).RequestClose();
        };

        var login = new ViveportUserLoginCanvasWebViewMenuControllerImpl();
        login.UrlChangedCallback = (url, type) => Console.WriteLine($"[Example] login view ({type}) at {url}");
        Commands["login"] = url =>
        {
            login.InitCanvasWebView();
            login.SetUrl(url);
        };
        Commands["logout"] = arg =>
        {
            login.ClearLoginCookie();
            login.UnInitCanvasWebView();
        };
    }
}
