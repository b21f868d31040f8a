/*
 * Immutable event carrying one Hand value, fixed in the constructor and read through handId.
 */
using CommonComponent;

namespace VRMeeting.Events.ModelPlacing
{
    public class ModelPlacingMenuDisabledEvent
    {
        public readonly Hand handId;

        public ModelPlacingMenuDisabledEvent( Hand inHandId )
        {
            handId = inHandId;
        }
    }
}
