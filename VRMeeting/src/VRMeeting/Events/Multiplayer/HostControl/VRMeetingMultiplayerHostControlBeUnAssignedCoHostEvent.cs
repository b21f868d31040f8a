/*
 * No fields: the type by itself is the whole notification.
 */
namespace VRMeeting.Events.Multiplayer.HostControl
{
    public class VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent
    {

    }
}
