/*
 * Immutable event carrying one integer model number, set only by the constructor.
 */
namespace VRMeeting.Events.TelemetryEvents
{
    public class TelemetryReturnSharedModelNumberEvent
    {
        public readonly int modelNumber;

        public TelemetryReturnSharedModelNumberEvent( int inModelNumber )
        {
            modelNumber = inModelNumber;
        }
    }
}
