// Stand-in for the Vuplex 3D WebView browser (Vuplex.WebView): a browser engine is not rebuilt. A web
// view loads the page at a file:// or http(s):// URL (or about:blank) through File and HttpClient,
// reports Started and Finished (or Failed) progress, URL and title changes, keeps the cookies that
// responses set per domain (one jar for all web views, as one browser process does), records the
// keys, pointer input and scripts it is given (scripts are not run: there is no script engine) and
// lets the host post the page's window.vuplex.postMessage messages (PostMessage), open a popup
// (OpenPopup) and have the page close its window (RequestClose). Events are raised on the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Vuplex.WebView
{
    public class StandaloneWebView : IWebView, IWithPopups
    {
        internal static readonly CookieContainer Cookies = new CookieContainer();
        private static readonly HttpClient s_Http = new HttpClient(new HttpClientHandler { CookieContainer = Cookies });
        private static readonly List<StandaloneWebView> s_Live = new List<StandaloneWebView>();

        private readonly List<string> m_History = new List<string>();
        private int m_HistoryIndex = -1;
        private int m_Navigation;
        private TaskCompletionSource<bool> m_NextLoad;
        private PopupMode m_PopupMode = PopupMode.LoadInOriginalWebView;

        public StandaloneWebView()
        {
            s_Live.Add(this);
        }

        public string Url { get; private set; } = "";
        public string Title { get; private set; } = "";
        public bool IsDisposed { get; private set; }
        public List<string> PageLoadScripts { get; } = new List<string>();

        // What the page was given, for the host to read.
        public List<string> SentKeys { get; } = new List<string>();
        public List<string> ExecutedScripts { get; } = new List<string>();
        public List<(string action, Vector2 point)> PointerInput { get; } = new List<(string, Vector2)>();
        public bool IsFocused { get; private set; }
        public float ZoomLevel { get; set; } = 1f;

        public event EventHandler<EventArgs<string>> MessageEmitted;
        public event EventHandler<ProgressChangedEventArgs> LoadProgressChanged;
        public event EventHandler<UrlChangedEventArgs> UrlChanged;
        public event EventHandler<EventArgs<string>> TitleChanged;
        public event EventHandler<LoadFailedEventArgs> LoadFailed;
        public event EventHandler<TerminatedEventArgs> Terminated;
        public event EventHandler CloseRequested;
        public event EventHandler<PopupRequestedEventArgs> PopupRequested;

        /// <summary>Ends the browser process: every web view's page is gone.</summary>
        public static Task TerminateBrowserProcess()
        {
            foreach (var webView in s_Live.ToArray())
            {
                webView.Dispose();
                webView.Terminated?.Invoke(webView, new TerminatedEventArgs(TerminationType.Killed));
            }
            return Task.CompletedTask;
        }

        public void LoadUrl(string url)
        {
            m_History.RemoveRange(m_HistoryIndex + 1, m_History.Count - m_HistoryIndex - 1);
            m_History.Add(url);
            m_HistoryIndex = m_History.Count - 1;
            Navigate(url);
        }

        public void GoBack()
        {
            if (m_HistoryIndex > 0)
            {
                Navigate(m_History[--m_HistoryIndex]);
            }
        }

        public void GoForward()
        {
            if (m_HistoryIndex < m_History.Count - 1)
            {
                Navigate(m_History[++m_HistoryIndex]);
            }
        }

        public void Reload()
        {
            if (m_HistoryIndex >= 0)
            {
                Navigate(m_History[m_HistoryIndex]);
            }
        }

        /// <summary>Loads the page; a newer navigation (or disposing) drops an older one's results.</summary>
        private async void Navigate(string url)
        {
            int navigation = ++m_Navigation;
            await Task.Yield();
            if (navigation != m_Navigation)
            {
                return;
            }
            LoadProgressChanged?.Invoke(this, new ProgressChangedEventArgs(ProgressChangeType.Started, 0f));
            string finalUrl, html;
            try
            {
                (finalUrl, html) = await Fetch(url);
            }
            catch (Exception e)
            {
                if (navigation == m_Navigation)
                {
                    LoadFailed?.Invoke(this, new LoadFailedEventArgs());
                    LoadProgressChanged?.Invoke(this, new ProgressChangedEventArgs(ProgressChangeType.Failed, 1f));
                    CompleteNextLoad(new PageLoadFailedException($"The web page failed to load: {url} ({e.Message})"));
                }
                return;
            }
            if (navigation != m_Navigation)
            {
                return;
            }
            if (finalUrl != Url)
            {
                Url = finalUrl;
                UrlChanged?.Invoke(this, new UrlChangedEventArgs(finalUrl));
            }
            var title = Regex.Match(html, "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
            if (title != Title)
            {
                Title = title;
                TitleChanged?.Invoke(this, new EventArgs<string>(title));
            }
            ExecutedScripts.AddRange(PageLoadScripts);
            LoadProgressChanged?.Invoke(this, new ProgressChangedEventArgs(ProgressChangeType.Finished, 1f));
            CompleteNextLoad(null);
        }

        private static async Task<(string url, string html)> Fetch(string url)
        {
            if (url == "about:blank")
            {
                return (url, "");
            }
            var uri = new Uri(url);
            if (uri.IsFile)
            {
                return (uri.AbsoluteUri, File.ReadAllText(uri.LocalPath));
            }
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                throw new UriFormatException("unsupported scheme: " + uri.Scheme);
            }
            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            request.Headers.TryAddWithoutValidation("User-Agent", Web.UserAgent);
            using var response = await s_Http.SendAsync(request);
            return (response.RequestMessage.RequestUri.AbsoluteUri, await response.Content.ReadAsStringAsync());
        }

        private void CompleteNextLoad(Exception failure)
        {
            var next = m_NextLoad;
            m_NextLoad = null;
            if (failure == null)
            {
                next?.SetResult(true);
            }
            else
            {
                next?.SetException(failure);
            }
        }

        public Task WaitForNextPageLoadToFinish()
        {
            m_NextLoad ??= new TaskCompletionSource<bool>();
            return m_NextLoad.Task;
        }

        public void ExecuteJavaScript(string javaScript, Action<string> callback = null)
        {
            ExecutedScripts.Add(javaScript);
        }

        public void SendKey(string key)
        {
            SentKeys.Add(key);
        }

        public void SetFocused(bool focused)
        {
            IsFocused = focused;
        }

        public void Click(Vector2 point, bool preventStealingFocus)
        {
            PointerInput.Add(("click", point));
            IsFocused |= !preventStealingFocus;
        }

        public void PointerDown(Vector2 point) => PointerInput.Add(("down", point));

        public void PointerUp(Vector2 point) => PointerInput.Add(("up", point));

        public void MovePointer(Vector2 point) => PointerInput.Add(("move", point));

        public void Scroll(Vector2 delta, Vector2 point) => PointerInput.Add(("scroll " + delta, point));

        /// <summary>Nothing is rendered, so a screenshot holds no pixels.</summary>
        public Task<byte[]> CaptureScreenshot() => Task.FromResult(Array.Empty<byte>());

        public void SetPopupMode(PopupMode popupMode)
        {
            m_PopupMode = popupMode;
        }

        /// <summary>Host: the page posts a message (window.vuplex.postMessage), as JSON.</summary>
        public void PostMessage(string json)
        {
            SynchronizationContext.Current.Post(_ => MessageEmitted?.Invoke(this, new EventArgs<string>(json)), null);
        }

        /// <summary>Host: the page asks to close its window (window.close()).</summary>
        public void RequestClose()
        {
            SynchronizationContext.Current.Post(_ => CloseRequested?.Invoke(this, EventArgs.Empty), null);
        }

        /// <summary>Host: the page opens url in a new window; the popup's web view, or this one in
        /// LoadInOriginalWebView mode.</summary>
        public StandaloneWebView OpenPopup(string url)
        {
            if (m_PopupMode == PopupMode.LoadInOriginalWebView)
            {
                LoadUrl(url);
                return this;
            }
            var popup = new StandaloneWebView();
            popup.LoadUrl(url);
            PopupRequested?.Invoke(this, new PopupRequestedEventArgs(url, popup));
            return popup;
        }

        public void Dispose()
        {
            IsDisposed = true;
            m_Navigation++;
            s_Live.Remove(this);
        }
    }
}
