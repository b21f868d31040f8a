/*
 * Field-free event class; its type is the full message.
 */
namespace VRMeeting.Events.TelemetryEvents
{
    public class TelemetryRetrieveSharedModelNumberEvent
    {

    }
}
