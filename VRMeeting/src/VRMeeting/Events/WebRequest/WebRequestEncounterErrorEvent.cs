/*
 * Immutable event carrying one error string, fixed at construction.
 */
namespace VRMeeting.Events.WebRequest
{
    public class WebRequestEncounterErrorEvent
    {
        public readonly string error;

        public WebRequestEncounterErrorEvent( string inError )
        {
            error = inError;
        }
    }
}
