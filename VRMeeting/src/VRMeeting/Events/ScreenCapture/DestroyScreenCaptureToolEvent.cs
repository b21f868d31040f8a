/*
 * Carries a single readonly Hand value, assigned only in the constructor.
 */
using CommonComponent;

namespace VRMeeting.Events.ScreenCapture
{
    public class DestroyScreenCaptureToolEvent
    {
        public readonly Hand handId;

        public DestroyScreenCaptureToolEvent( Hand inHandId )
        {
            handId = inHandId;
        }
    }
}
