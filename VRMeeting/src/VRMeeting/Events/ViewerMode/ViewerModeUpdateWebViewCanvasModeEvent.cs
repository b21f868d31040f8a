using VRMeeting.NoneVR;

namespace VRMeeting.Events.ViewerMode
{
    /// <summary>
    /// Tells the viewer's 2D menu which page the login web view canvas now shows.
    /// </summary>
    public class ViewerModeUpdateWebViewCanvasModeEvent
    {
        public readonly ViewerCommonLoginWebViewCanvasMode canvasMode;
        public readonly eLoginPageType loginPageType;

        public ViewerModeUpdateWebViewCanvasModeEvent( ViewerCommonLoginWebViewCanvasMode inCanvasMode, eLoginPageType inLoginPageType )
        {
            canvasMode = inCanvasMode;
            loginPageType = inLoginPageType;
        }
    }
}
