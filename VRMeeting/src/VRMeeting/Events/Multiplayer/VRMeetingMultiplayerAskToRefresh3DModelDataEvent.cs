/*
 * Empty event class; the type itself is the full message.
 */
namespace VRMeeting.Events.Multiplayer
{
    public class VRMeetingMultiplayerAskToRefresh3DModelDataEvent
    {

    }
}
