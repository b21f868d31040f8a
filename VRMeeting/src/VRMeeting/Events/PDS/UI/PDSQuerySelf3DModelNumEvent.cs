/*
 * Empty event class; receivers act on its type alone.
 */
namespace VRMeeting.Events.PDS.UI
{
    public class PDSQuerySelf3DModelNumEvent
    {

    }
}
