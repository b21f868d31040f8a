/*
 * A field-free event whose type is the entire message.
 */
namespace VRMeeting.Events.Multiplayer
{
    public class PlayerReJoinedRoomEvent
    {

    }
}
