/*
 * Immutable event carrying one Hand value, set once and read through handId.
 */
using CommonComponent;

namespace VRMeeting.Events.ScreenCapture
{
    public class CreateScreenCaptureToolEvent
    {
        public readonly Hand handId;

        public CreateScreenCaptureToolEvent( Hand inHandId )
        {
            handId = inHandId;
        }
    }
}
