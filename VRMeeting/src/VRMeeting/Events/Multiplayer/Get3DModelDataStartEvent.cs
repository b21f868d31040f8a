/*
 * A data-free signal: subscribers act only on which event type arrived.
 */
namespace VRMeeting.Events.Multiplayer
{
    public class Get3DModelDataStartEvent
    {

    }
}
