/*
 * Holds no data; receivers react to this type alone.
 */
namespace VRMeeting.Events.SyncMenu
{
    public class PDSSyncMenuIsClosedEvent
    {

    }
}
