/*
 * Immutable event carrying a single model id, fixed at construction.
 */
namespace VRMeeting.Events.Multiplayer
{
    public class VRMeetingMultiplayerClose3DModelEvent
    {
        public readonly long modelId;

        public VRMeetingMultiplayerClose3DModelEvent( long inModelId )
        {
            modelId = inModelId;
        }
    }
}
