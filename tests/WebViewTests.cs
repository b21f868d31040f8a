/*
 * Tests a browser component and a login web view controller by building them on new game objects,
 * stepping the engine with Engine.RunUntil or Engine.Step until callbacks fire, and then checking
 * what the underlying StandaloneWebView recorded, such as URLs, keys, pointer input and scripts.
 * Pages come either from temp HTML files written by Page or from PageServer, a local HTTP
 * listener. Browser and UpBrowser return a view whose load or initialization has already been
 * waited for. LoginView instantiates the 2D menu so that the controller has a login root to attach
 * to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using CommonComponent;
using SelteRen;
using StandIn;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events.ViewerMode;
using VRMeeting.NoneVR;
using VRMeeting.Utility;
using Vuplex.WebView;
using Xunit;
using Object = UnityEngine.Object;

public class WebViewTests
{
    /// <summary>
    /// xUnit creates a new instance for each fact, so Host.Boot runs before every test.
    /// </summary>
    public WebViewTests()
    {
        Host.Boot();
    }

    /// <summary>Answers every request with a page that sets a session cookie; keeps the user agents.</summary>
    private sealed class PageServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly string Url;
        public readonly List<string> UserAgents = new List<string>();

        public PageServer()
        {
            // Binding to port 0 makes the OS pick a free port; the probe is stopped so the
            // HttpListener can claim that port through the prefix built from it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            // The request loop runs on a thread-pool thread while the test reads UserAgents, which
            // is why the list is only touched under its own lock.
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    lock (UserAgents)
                    {
                        UserAgents.Add(context.Request.UserAgent);
                    }
                    // The cookie gives the logout test something to delete once the login view has
                    // loaded this URL.
                    context.Response.Headers.Add("Set-Cookie", "session=signed-in; Path=/");
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("<title>Account</title>"));
                    context.Response.Close();
                }
            });
        }

        public void Dispose() => listener.Close();
    }

    /// <summary>
    /// Writes a uniquely named temp file whose title is the argument and returns its file URI; for
    /// example, Page("First") later shows up as the title "First" in onUrlChanged.
    /// </summary>
    private static string Page(string title)
    {
        var file = Path.Combine(Path.GetTempPath(), $"webview-{Guid.NewGuid():N}.html");
        File.WriteAllText(file, $"<html><head><title>{title}</title></head></html>");
        return new Uri(file).AbsoluteUri;
    }

    /// <summary>
    /// Returns null while the prefab exists but has no web view yet, and callers wait on that; if
    /// the prefab itself is missing, the access throws instead.
    /// </summary>
    private static StandaloneWebView WebViewOf(Component panel) => (StandaloneWebView)panel.GetComponentInChildren<WebViewPrefab>().WebView;

    /// <summary>
    /// With a URL, the view blocks until the underlying web view reports exactly that URL and fails
    /// the test if RunUntil gives up; without one, it returns at once.
    /// </summary>
    private static VuplexWebView Browser(string url = null)
    {
        var view = new GameObject("Browser").AddComponent<VuplexWebView>();
        if (url != null)
        {
            view.SetUrl(url);
            Assert.True(Engine.RunUntil(() => WebViewOf(view)?.Url == url));
        }
        return view;
    }

    /// <summary>
    /// Waits for onInitialized rather than for a URL, so the returned view can accept input and
    /// messages.
    /// </summary>
    private static VuplexWebView UpBrowser()
    {
        var view = Browser();
        bool up = false;
        view.onInitialized = () => up = true;
        Assert.True(Engine.RunUntil(() => up));
        return view;
    }

    /// <summary>
    /// valueJson is inserted raw, so string values must arrive already quoted:
    /// Message("cursorTypeChanged", "\"text\"") yields {"type":"cursorTypeChanged","value":"text"}.
    /// </summary>
    private static string Message(string type, string valueJson) => $"{{\"type\":\"{type}\",\"value\":{valueJson}}}";

    private static ViveportUserLoginCanvasWebViewMenuControllerImpl LoginView(out RectTransform root)
    {
        // VRSystem is created and the menu prefab instantiated first, because the login root is
        // read from VRMeeting2DMenuManager.instance afterwards.
        new GameObject("VRSystem").AddComponent<VRSystem>();
        Object.Instantiate(Resources.Load<GameObject>("UI/VRMeeting2DMenu"));
        root = VRMeeting2DMenuManager.instance.GetViewerCommonLoginAccountRootRectTrans();
        return new ViveportUserLoginCanvasWebViewMenuControllerImpl();
    }

    [Fact]
    public void AUrlSetBeforeTheBrowserIsUpLoadsThenALaterLoadReportsToItsCallback()
    {
        string first = Page("First"), second = Page("Second");
        var view = Browser();
        var seen = new List<string>();
        view.onInitialized = () => seen.Add("initialized");
        view.onUrlChanged = (url, title) => seen.Add(url + "|" + title);
        view.onLoadProgressChanged = (type, progress) => seen.Add("progress " + type);
        // This URL is set before the browser is up, and the asserted sequence has no "dropped", so
        // this callback is never invoked.
        view.SetUrl(first, loaded => seen.Add("dropped"));
        Assert.True(Engine.RunUntil(() => seen.Contains("progress 1")));
        // The order is initialized, load start, URL with an empty title, the title alone, then
        // load finished.
        Assert.Equal(new[] { "initialized", "progress 0", first + "|", "|First", "progress 1" }, seen);
        // Single also checks that the first load executed exactly one script.
        Assert.StartsWith("setInterval(sendMessageToCSharp", WebViewOf(view).ExecutedScripts.Single());

        var loaded = new List<bool>();
        // Once the browser is up, a load reports to its callback twice: false first, then true.
        view.SetUrl(second, ok => loaded.Add(ok));
        Assert.True(Engine.RunUntil(() => loaded.Count == 2));
        Assert.Equal(new[] { false, true }, loaded);
        Assert.Equal(second, WebViewOf(view).Url);
    }

    [Fact]
    public void OffDesktopTheFirstFinishedLoadInitializesAndABrowserNotUpAfterSixSecondsIsRebuilt()
    {
        // Switching the platform off desktop selects the path where the first finished load counts
        // as initialization.
        Engine.Platform = RuntimePlatform.Android;
        var file = Path.Combine(Path.GetTempPath(), $"webview-{Guid.NewGuid():N}.html");
        var view = Browser();
        int initialized = 0, failed = 0;
        view.onInitialized = () => initialized++;
        view.onLoadFailed = () => failed++;
        // The file does not exist yet, so this first load fails and raises onLoadFailed once.
        view.SetUrl(new Uri(file).AbsoluteUri);
        Assert.True(Engine.RunUntil(() => failed == 1));
        var firstPrefab = view.GetComponentInChildren<WebViewPrefab>();
        // The file is written only after the failure, so the rebuilt browser's load succeeds with
        // the title "Late".
        File.WriteAllText(file, "<title>Late</title>");

        Assert.True(Engine.RunUntil(() => initialized == 1, 400));
        // Initialization lands between six and seven seconds of engine time, which is when the
        // stalled browser was rebuilt.
        Assert.InRange(Time.time, 6f, 7f);
        // Unity's overloaded == makes a destroyed component compare equal to null, so this checks
        // that the first prefab was destroyed and replaced by a single new child.
        Assert.True(firstPrefab == null);
        Assert.Equal(1, view.transform.childCount);
        Assert.Equal("Late", WebViewOf(view).Title);
    }

    [Fact]
    public void PageMessagesReachTheCallbacksOnlyWhileShown()
    {
        var view = UpBrowser();
        var seen = new List<string>();
        view.onNodeEditableChanged = (node, editable, password) => seen.Add($"editable {editable} {password}");
        view.onCursorChanged = cursor => seen.Add("cursor " + cursor);
        view.onMessage = (first, second) => seen.Add($"message {first} {second}");
        // The view is not shown yet, so after a step this message has produced no callback.
        WebViewOf(view).PostMessage(Message("isEditableChanged", "true"));
        Engine.Step();
        Assert.Empty(seen);

        view.Show(true);
        foreach (var message in new[] { Message("isEditableChanged", "true"), Message("isPasswordElement", "true"),
            Message("cursorTypeChanged", "\"text\""), Message("cursorTypeChanged", "\"pointer\""),
            Message("cursorTypeChanged", "\"auto\""), Message("OnMessage", "\"share,42\"") })
        {
            WebViewOf(view).PostMessage(message);
        }
        Engine.Step();
        // The password flag is reported together with the editable state; the cursors map as
        // text→IBeam, pointer→Hand and auto→Pointer; and "share,42" is split at the comma into two
        // arguments.
        Assert.Equal(new[] { "editable True False", "editable True True", "cursor IBeam", "cursor Hand", "cursor Pointer", "message share 42" }, seen);
    }

    [Fact]
    public void KeysPointerZoomAndSizeReachTheBrowserAsMapped()
    {
        var view = UpBrowser();
        var web = WebViewOf(view);
        view.TypeText("ab");
        view.PressKey(KeyCode.Return);
        view.PressKey(KeyCode.KeypadEnter);
        view.PressKey(KeyCode.LeftArrow);
        // Text is sent one character at a time, and the two enter presses together yield a single
        // Enter.
        Assert.Equal(new[] { "a", "b", "Enter", "ArrowLeft" }, web.SentKeys);

        view.Click(new Vector2(1.2f, 0.3f));
        view.PressDown(new Vector2(0.5f, 0f));
        view.PressUp(new Vector2(0f, 0.5f));
        view.CursorMove(new Vector2(0.25f, 0.25f));
        // The y axis is flipped to 1 − y, so (0.5, 0) becomes (0.50, 1.00); the out-of-range x of
        // 1.2 is reported as 0.00.
        Assert.Equal(new[] { "click (0.00, 0.70)", "down (0.50, 1.00)", "up (0.00, 0.50)", "move (0.25, 0.75)" },
            web.PointerInput.Select(p => p.action + " " + p.point));

        view.Zoom(1.5f);
        view.Zoom(2f);
        // Neither zoom applies at once; after eleven frames, only the last requested level, 2, is
        // in effect, and GetZoom reports it.
        Assert.Equal(1f, web.ZoomLevel);
        Engine.Step(11);
        Assert.Equal(2f, web.ZoomLevel);
        Assert.Equal(2f, view.GetZoom());

        view.Resize(1280, 720);
        // The size in pixels is scaled by 1/1000 onto the renderer: 1280×720 gives 1.28×0.72.
        Assert.Equal(new Vector3(1.28f, 0.72f, 1f), view.GetComponentInChildren<WebViewPrefab>().allRenderer.transform.localScale);
    }

    [Fact]
    public void TheUserAgentIsChosenOncePerProcessFromTheStageSetting()
    {
        using var server = new PageServer();
        PlayerPrefs.SetInt(PDSSettingsUtils.FORCE_STAGE_SERVER_LOCATION_KEY, 1);
        VuplexWebView.SetUserAgent("Custom/1.0");
        Browser(server.Url);
        PlayerPrefs.SetInt(PDSSettingsUtils.FORCE_STAGE_SERVER_LOCATION_KEY, 0);
        Browser(server.Url);
        VuplexWebView.SetUserAgent("Custom/1.0");
        Browser(server.Url);

        // With the stage flag at 1, the first browser gets this prefixed agent even though
        // Custom/1.0 was set just before.
        Assert.StartsWith("VIVERSEFORBUSINESS HTCVRSDET Mozilla/5.0", server.UserAgents[0]);
        // Resetting the flag to 0 leaves the second browser on the same agent; only the later
        // SetUserAgent call takes effect, for the third browser.
        Assert.Equal(new[] { server.UserAgents[0], server.UserAgents[0], "Custom/1.0" }, server.UserAgents);
    }

    [Fact]
    public void APopupOpensInANewPanelThatAdoptsThePopupsBrowserAndClosesWithItsPage()
    {
        var view = Browser();
        var spawner = view.gameObject.AddComponent<NewWebViewUISpawner>();
        view.SetNewBrowserUISpawner(spawner);
        Assert.True(Engine.RunUntil(() => WebViewOf(view) != null));

        // The spawner registered above receives the popup and creates a new panel for it.
        var popupWeb = WebViewOf(view).OpenPopup(Page("Popup"));
        var popup = spawner.GetLastPopupWebView();
        Assert.True(Engine.RunUntil(() => popupWeb.Title == "Popup" && WebViewOf(popup) != null));
        // Same instance: the new panel adopts the popup's web view instead of creating its own,
        // and it uses the opener's shared material.
        Assert.Same(popupWeb, WebViewOf(popup));
        Assert.Same(popup.GetShareMaterial(), view.GetShareMaterial());

        // A close request from the page destroys the panel, disposes the web view and clears the
        // spawner within two frames; the opener's renderer keeps the shared material.
        popupWeb.RequestClose();
        Engine.Step(2);
        Assert.True(popup == null && popupWeb.IsDisposed && spawner.GetLastPopupWebView() == null);
        Assert.Same(view.GetComponentInChildren<WebViewPrefab>().allRenderer.sharedMaterial, view.GetShareMaterial());
    }

    [Fact]
    public void TheLoginViewOpensStretchedUnderTheLoginRootLoadsTheEarlierUrlClosesAndOpensAgain()
    {
        var login = LoginView(out var root);
        var modes = new List<ViewerCommonLoginWebViewCanvasMode>();
        Action<ViewerModeUpdateWebViewCanvasModeEvent> onMode = e => modes.Add(e.canvasMode);
        // The listener is only active around InitCanvasWebView, so exactly one mode event is
        // captured: LoginAccount.
        EventBus.StartListeningEvent(onMode);
        var urls = new List<string>();
        login.UrlChangedCallback = (url, type) => urls.Add(type + " " + url);
        string page = Page("Sign in");
        // The URL is set before the canvas exists, and once the canvas is initialized it is loaded
        // and reported with the type "Viewer".
        login.SetUrl(page);
        login.InitCanvasWebView();
        EventBus.StopListeningEvent(onMode);

        var canvas = root.GetComponentInChildren<CanvasWebViewPrefab>();
        Assert.Equal(new[] { ViewerCommonLoginWebViewCanvasMode.LoginAccount }, modes);
        // The canvas is stretched to fill the login root.
        Assert.Equal((root.rect.width, root.rect.height), (((RectTransform)canvas.transform).rect.width, ((RectTransform)canvas.transform).rect.height));
        Assert.True(Engine.RunUntil(() => urls.Count == 1));
        Assert.Equal("Viewer " + page, urls[0]);

        var web = (StandaloneWebView)canvas.WebView;
        Keyboard.Press(KeyCode.Return);
        Keyboard.Press(KeyCode.F);
        Engine.Step();
        // Return is forwarded as Enter, while F reaches the page as nothing.
        Assert.Equal(new[] { "Enter" }, web.SentKeys);

        login.SetScrollBarVisible(false);
        login.SetScrollBarVisible(false);
        // Hiding twice still registers only one page-load script, and showing the scroll bar
        // removes it.
        Assert.Single(web.PageLoadScripts);
        login.SetScrollBarVisible(true);
        Assert.Empty(web.PageLoadScripts);
        login.ExecuteJavaScript("document.title");
        Assert.Equal("document.title", web.ExecutedScripts.Last());
        login.SetVisible(false);
        Assert.False(canvas.Visible);

        // Tearing down empties and deactivates the root and disposes the web view; the controller
        // can then be initialized again.
        login.UnInitCanvasWebView();
        Engine.Step(2);
        Assert.Equal(0, root.childCount);
        Assert.True(web.IsDisposed);
        Assert.False(root.gameObject.activeSelf);

        login.InitCanvasWebView();
        // A URL set after initialization also loads and is reported the same way.
        login.SetUrl(page = Page("Again"));
        Assert.True(Engine.RunUntil(() => urls.Count == 2));
        Assert.Equal("Viewer " + page, urls[1]);
    }

    [Fact]
    public void WaitingForTheNextPageReportsALoadAFailureWithItsErrorAndAMissingBrowser()
    {
        var login = LoginView(out var root);
        var results = new List<string>();
        // Called before any canvas exists, the callback is answered at once with status 1, as
        // results[0] shows.
        login.WaitWebPageFinished((status, message) => results.Add(status + " " + message));
        login.SetUrl(Page("Sign in"));
        login.InitCanvasWebView();
        // A successful load reports status 0 with an empty message.
        login.WaitWebPageFinished((status, message) => results.Add(status + " " + message));
        Assert.True(Engine.RunUntil(() => results.Count == 2));

        login.WaitWebPageFinished((status, message) => results.Add(status + " " + message));
        // A missing file reports status 2 with the PageLoadFailedException text.
        login.SetUrl(new Uri(Path.Combine(Path.GetTempPath(), $"missing-{Guid.NewGuid():N}.html")).AbsoluteUri);
        Assert.True(Engine.RunUntil(() => results.Count == 3));

        // Once the canvas prefab is destroyed, the next wait is answered immediately with the same
        // status 1 as before initialization.
        Object.Destroy(root.GetComponentInChildren<CanvasWebViewPrefab>().gameObject);
        Engine.Step();
        login.WaitWebPageFinished((status, message) => results.Add(status + " " + message));
        Assert.Equal("1 Webview not found", results[0]);
        Assert.Equal("0 ", results[1]);
        Assert.StartsWith("2 Vuplex.WebView.PageLoadFailedException: The web page failed to load", results[2]);
        Assert.Equal("1 Webview not found", results[3]);
    }

    [Fact]
    public void LoggingOutDeletesTheAccountDomainsCookiesAndBeforeSignInTheFallbackDomains()
    {
        using var server = new PageServer();
        // The cookie comes from PageServer's Set-Cookie header when the login view loads its URL.
        Host.StartServer();
        var login = LoginView(out _);
        var urls = new List<string>();
        login.UrlChangedCallback = (url, type) => urls.Add(url);
        login.SetUrl(server.Url);
        login.InitCanvasWebView();
        Assert.True(Engine.RunUntil(() => urls.Count == 1));

        new GameObject("SocialManager").AddComponent<SocialManager>();
        // Before SocialManager knows an account domain, this call logs Result:False.
        login.ClearLoginCookie();
        bool isChina = false;
        // Waits until SocialManager reports a non-empty account domain, after which the cookie can
        // be found.
        Assert.True(Engine.RunUntil(() => SocialManager.instance.GetAccountDomain(ref isChina) != ""));
        login.ClearLoginCookie();
        login.ClearLoginCookie();
        // Log lines are filtered by their marker and cut from "Result:"; the call after the domain
        // is known deletes the cookie, and the one after that, with nothing left, logs False.
        Assert.Equal(new[] { "Result:False", "Result:True", "Result:False" },
            Engine.Log.Where(l => l.message.Contains("ClearLoginCookie] Result:")).Select(l => l.message.Substring(l.message.IndexOf("Result:"))));
    }
}
