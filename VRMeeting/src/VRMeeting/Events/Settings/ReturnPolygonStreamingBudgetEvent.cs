/*
 * Immutable event carrying one integer polygon streaming budget, set at construction.
 */
namespace VRMeeting.Events.Settings
{
    public class ReturnPolygonStreamingBudgetEvent
    {
        public readonly int polygonStreamingBudget;

        public ReturnPolygonStreamingBudgetEvent( int inPolygonStreamingBudget )
        {
            polygonStreamingBudget = inPolygonStreamingBudget;
        }
    }
}
