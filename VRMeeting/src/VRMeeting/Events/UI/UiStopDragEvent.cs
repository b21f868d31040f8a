/*
 * Carries one readonly Hand value, set in the constructor.
 */
using CommonComponent;

namespace VRMeeting.Events.UI
{
    public class UiStopDragEvent
    {
        public readonly Hand Hand;

        public UiStopDragEvent( Hand inHand )
        {
            Hand = inHand;
        }
    }
}
