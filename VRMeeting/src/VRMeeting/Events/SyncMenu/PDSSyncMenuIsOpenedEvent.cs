/*
 * An empty event whose type alone forms the message.
 */
namespace VRMeeting.Events.SyncMenu
{
    public class PDSSyncMenuIsOpenedEvent
    {

    }
}
