namespace VRMeeting.NoneVR
{
    /// <summary>
    /// The pages the viewer's common login web view canvas is laid out for.
    /// </summary>
    public enum ViewerCommonLoginWebViewCanvasMode
    {
        LoginAccount,
        AvatarCreate
    }
}
