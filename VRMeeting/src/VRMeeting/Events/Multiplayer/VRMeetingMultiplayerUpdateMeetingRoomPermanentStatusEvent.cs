/*
 * Immutable event carrying one flag for whether the meeting room is permanent, set at
 * construction.
 */
namespace VRMeeting.Events.Multiplayer
{
    public class VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent
    {
        public readonly bool isPermanent;

        public VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent( bool inIsPermanent )
        {
            isPermanent = inIsPermanent;
        }
    }
}
