/*
 * Immutable event holding one integer budget value, assigned only in the constructor.
 */
namespace VRMeeting.Events.Settings
{
    public class SetPolygonStreamingBudgetEvent
    {
        public readonly int polygonStreamingBudget;

        public SetPolygonStreamingBudgetEvent( int inPolygonStreamingBudget )
        {
            polygonStreamingBudget = inPolygonStreamingBudget;
        }
    }
}
