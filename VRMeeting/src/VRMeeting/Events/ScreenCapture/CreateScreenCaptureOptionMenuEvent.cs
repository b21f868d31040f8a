/*
 * Empty event class, so its type is the entire signal.
 */
namespace VRMeeting.Events.ScreenCapture
{
    public class CreateScreenCaptureOptionMenuEvent
    {

    }
}
