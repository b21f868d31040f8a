namespace VRMeeting.NoneVR
{
    /// <summary>
    /// Which login page the canvas shows; NotLoginPage while it shows another page.
    /// </summary>
    public enum eLoginPageType
    {
        NotLoginPage
    }
}
