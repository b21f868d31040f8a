/*
 * Holds no data; receivers respond just to this event type.
 */
namespace VRMeeting.Events.Multiplayer
{
    public class PlayerLeftRoomEvent
    {

    }
}
