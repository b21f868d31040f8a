namespace VRMeeting
{
    /// <summary>
    /// The login web view menu. Its canvas implementation reports each URL change with the kind of
    /// web view that saw it.
    /// </summary>
    public class ViveportUserLoginWebViewMenuController
    {
        public enum WebViewType
        {
            Viewer
        }
    }
}
