/*
 * Carries only a Hand, readonly and fixed when the event is built.
 */
using CommonComponent;

namespace VRMeeting.Events.LaserPen
{
    public class DestroySelfLaserPenEvent
    {
        public readonly Hand handId;

        public DestroySelfLaserPenEvent( Hand inHandId )
        {
            handId = inHandId;
        }
    }
}
