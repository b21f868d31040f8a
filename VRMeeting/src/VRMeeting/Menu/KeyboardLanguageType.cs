namespace VRMeeting.Menu
{
    /// <summary>
    /// The keyboard's layout. VIEWER_CANVAS is the non-VR viewer's: it types on the desktop's own
    /// keyboard, so no in-room keyboard is shown.
    /// </summary>
    public enum KeyboardLanguageType
    {
        ENGLISH,
        VIEWER_CANVAS
    }
}
