/*
 * Carries nothing; the event's type is the whole message.
 */
namespace VRMeeting.Events.PlacedObjects
{
    public class RetrieveSharedModelPlacedInfosEvent
    {

    }
}
