namespace SelteRen
{
    /// <summary>
    /// Opens the panels of a browser's popups and closes them.
    /// </summary>
    public interface INewWebViewUISpawner
    {
        void PopupNewWebViewUI(string url);
        void DestroyPopupWebviewObj();
        IWebView GetLastPopupWebView();
    }
}
