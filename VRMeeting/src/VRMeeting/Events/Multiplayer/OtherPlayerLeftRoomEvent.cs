/*
 * Carries a single user id, readonly and set only by the constructor.
 */
namespace VRMeeting.Events.Multiplayer
{
    public class OtherPlayerLeftRoomEvent
    {
        public readonly string userId;

        public OtherPlayerLeftRoomEvent( string inUserId )
        {
            userId = inUserId;
        }
    }
}
