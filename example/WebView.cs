// The web views' part of the start: places what the meeting room and the viewer's 2D menu would
// hold (the signed-in account, an in-room browser panel with its popup spawner, the 2D menu whose
// login view the login menu controller drives) and hands the user's actions to the commands
// `browse <url>`, `popup <url>` (open a link in a new window), `login <url>` and `logout`.
using System;
using System.IO;
using CommonComponent;
using SelteRen;
using UnityEngine;
using VRMeeting;
using Vuplex.WebView;

public static partial class Program
{
    private static void SetupWebView()
    {
        Backend.Server.Start(Path.Combine(FindRoot(), "001_VRMeeting", "ProjectSettings", "Server.json"));
        new GameObject("SocialManager").AddComponent<SocialManager>();
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/VRMeeting2DMenu"));

        var browser = new GameObject("Browser").AddComponent<VuplexWebView>();
        browser.SetNewBrowserUISpawner(browser.gameObject.AddComponent<NewWebViewUISpawner>());
        browser.Show(true);
        Commands["browse"] = url => browser.SetUrl(url, loaded => Console.WriteLine($"[Example] browser page loaded: {loaded}"));
        Commands["popup"] = url => ((StandaloneWebView)browser.GetComponentInChildren<WebViewPrefab>().WebView).OpenPopup(url);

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
