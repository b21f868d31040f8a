/*
 * An event type with no fields: it carries no data beyond its type.
 */
namespace VRMeeting.RecordMemory
{
    public class GetModelMemoryUsageListEvent
    {

    }
}
