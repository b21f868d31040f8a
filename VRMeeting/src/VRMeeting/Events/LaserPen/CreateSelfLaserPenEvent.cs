/*
 * Carries just which Hand, as a readonly field set by the constructor.
 */
using CommonComponent;

namespace VRMeeting.Events.LaserPen
{
    public class CreateSelfLaserPenEvent
    {
        public readonly Hand handId;

        public CreateSelfLaserPenEvent( Hand inHandId )
        {
            handId = inHandId;
        }
    }
}
