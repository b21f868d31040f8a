/*
 * Immutable event carrying one integer model count, set at construction.
 */
namespace VRMeeting.Events.PDS.UI
{
    public class PDSReturnSelf3DModelNumEvent
    {
        public readonly int modelNum;

        public PDSReturnSelf3DModelNumEvent( int inModelNum )
        {
            modelNum = inModelNum;
        }
    }
}
