/*
 * Pairs a Hand with an enable flag, both readonly and fixed when the constructor runs.
 */
using CommonComponent;

namespace VRMeeting.Events.Draw3D
{
    public class PDSDraw3DDeviceEnableEvent
    {
        public readonly Hand handId;
        public readonly bool isEnable;

        public PDSDraw3DDeviceEnableEvent( Hand inHandId, bool inIsEnable )
        {
            handId = inHandId;
            isEnable = inIsEnable;
        }
    }
}
