/*
 * Immutable event carrying one immediately flag, fixed at construction.
 */
namespace VRMeeting.Events
{
    public class StopAllMySharingEvent
    {
        public readonly bool immediately;

        public StopAllMySharingEvent( bool inImmediately )
        {
            immediately = inImmediately;
        }
    }
}
