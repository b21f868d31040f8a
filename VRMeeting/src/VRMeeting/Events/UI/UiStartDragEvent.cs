/*
 * Immutable event carrying one Hand value, exposed as the field Hand.
 */
using CommonComponent;

namespace VRMeeting.Events.UI
{
    public class UiStartDragEvent
    {
        public readonly Hand Hand;

        public UiStartDragEvent( Hand inHand )
        {
            Hand = inHand;
        }
    }
}
