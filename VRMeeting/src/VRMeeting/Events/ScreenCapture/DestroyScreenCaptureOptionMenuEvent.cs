/*
 * A data-free event; subscribers respond to its type alone.
 */
namespace VRMeeting.Events.ScreenCapture
{
    public class DestroyScreenCaptureOptionMenuEvent
    {

    }
}
