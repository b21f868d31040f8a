/*
 * Empty event class; its type alone tells receivers what happened.
 */
namespace VRMeeting.Events.Multiplayer
{
    public class PlayerJoinedRoomEvent
    {

    }
}
