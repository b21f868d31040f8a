/*
 * Immutable event carrying one long id, fixed by the constructor.
 */
namespace VRMeeting.Events.PlacedObjects
{
    public class RemovePlacedSharedModelEvent
    {
        public readonly long id;

        public RemovePlacedSharedModelEvent( long inId )
        {
            id = inId;
        }
    }
}
