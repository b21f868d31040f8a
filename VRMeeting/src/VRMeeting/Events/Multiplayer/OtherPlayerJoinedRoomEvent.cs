/*
 * Immutable event carrying one user id string, fixed at construction.
 */
namespace VRMeeting.Events.Multiplayer
{
    public class OtherPlayerJoinedRoomEvent
    {
        public readonly string userId;

        public OtherPlayerJoinedRoomEvent( string inUserId )
        {
            userId = inUserId;
        }
    }
}
