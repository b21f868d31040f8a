/*
 * Immutable event carrying one integer display group, set only in the constructor.
 */
namespace VRMeeting.Events.Multiplayer
{
    public class VRMeetingMultiplayerChangeRoomDisplayGroupEvent
    {
        public readonly int displayGroup;

        public VRMeetingMultiplayerChangeRoomDisplayGroupEvent( int inDisplayGroup )
        {
            displayGroup = inDisplayGroup;
        }
    }
}
