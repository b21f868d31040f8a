namespace VRMeeting.Menu
{
    /// <summary>
    /// What the shared in-room keyboard is opened for.
    /// </summary>
    public enum CurrentKeyboardPlace
    {
        Room,
        VirtualDesktop
    }
}
