/*
 * Immutable event pairing a model id with an integer display group, both readonly and set at
 * construction.
 */
namespace VRMeeting.Events.Multiplayer
{
    public class VRMeetingMultiplayerChange3DModelDisplayGroupEvent
    {
        public readonly long modelId;
        public readonly int displayGroup;

        public VRMeetingMultiplayerChange3DModelDisplayGroupEvent( long inModelId, int inDisplayGroup )
        {
            modelId = inModelId;
            displayGroup = inDisplayGroup;
        }
    }
}
