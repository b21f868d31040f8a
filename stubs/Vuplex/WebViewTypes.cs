// Stand-in for the Vuplex 3D WebView library (namespace Vuplex.WebView): the web view interfaces,
// options, plugin types and event arguments the app uses. The browser itself is StandaloneWebView.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Vuplex.WebView
{
    public interface IWebView
    {
        string Url { get; }
        List<string> PageLoadScripts { get; }
        event EventHandler<EventArgs<string>> MessageEmitted;
        event EventHandler<ProgressChangedEventArgs> LoadProgressChanged;
        event EventHandler<UrlChangedEventArgs> UrlChanged;
        event EventHandler<EventArgs<string>> TitleChanged;
        event EventHandler<LoadFailedEventArgs> LoadFailed;
        event EventHandler<TerminatedEventArgs> Terminated;
        event EventHandler CloseRequested;
        void LoadUrl(string url);
        void ExecuteJavaScript(string javaScript, Action<string> callback = null);
        void SendKey(string key);
        void GoBack();
        void GoForward();
        void Reload();
        void SetFocused(bool focused);
        Task<byte[]> CaptureScreenshot();
        Task WaitForNextPageLoadToFinish();
    }

    public interface IWithPopups
    {
        event EventHandler<PopupRequestedEventArgs> PopupRequested;
        void SetPopupMode(PopupMode popupMode);
    }

    public enum PopupMode
    {
        LoadInOriginalWebView,
        LoadInNewWebView
    }

    public enum WebPluginType
    {
        Android,
        AndroidGecko,
        Mac,
        Windows
    }

    public class WebViewOptions
    {
        public bool clickWithoutStealingFocus;
        public bool disableVideo;
        /// <summary>Null (the running platform's own plugin) unless the app sets it.</summary>
        public WebPluginType[] preferredPlugins;
    }

    public enum ProgressChangeType
    {
        Started,
        Finished,
        Failed,
        Updated
    }

    public enum TerminationType
    {
        Crashed,
        Killed
    }

    // The event arguments (nothing derives from them; EventHandler<T> takes any type).
    public record EventArgs<T>(T Value);
    public record ProgressChangedEventArgs(ProgressChangeType Type, float Progress);
    public record UrlChangedEventArgs(string Url);
    public record LoadFailedEventArgs;
    public record TerminatedEventArgs(TerminationType Type);
    public record PopupRequestedEventArgs(string Url, IWebView WebView);

    public class PageLoadFailedException : Exception
    {
        public PageLoadFailedException(string message) : base(message) { }
    }
}
