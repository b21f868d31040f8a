/*
 * Empty event class; the type by itself is the message.
 */
namespace VRMeeting.Events.Settings
{
    public class RetrievePolygonStreamingBudgetEvent
    {

    }
}
