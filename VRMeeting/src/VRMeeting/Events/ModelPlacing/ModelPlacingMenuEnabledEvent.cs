/*
 * Immutable event with one Hand value, set at construction and exposed as handId.
 */
using CommonComponent;

namespace VRMeeting.Events.ModelPlacing
{
    public class ModelPlacingMenuEnabledEvent
    {
        public readonly Hand handId;

        public ModelPlacingMenuEnabledEvent( Hand inHandId )
        {
            handId = inHandId;
        }
    }
}
