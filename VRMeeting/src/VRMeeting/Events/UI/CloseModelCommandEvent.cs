/*
 * Immutable event carrying one immediately flag, set at construction.
 */
namespace VRMeeting.Events.UI
{
    public class CloseModelCommandEvent
    {
        public readonly bool immediately;

        public CloseModelCommandEvent( bool inImmediately )
        {
            immediately = inImmediately;
        }
    }
}
