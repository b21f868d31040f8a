/*
 * Immutable event carrying a model id and a lock flag, both assigned only in the constructor.
 */
namespace VRMeeting.Events.Multiplayer
{
    public class VRMeetingMultiplayer3DModelSetLockEvent
    {
        public readonly long modelId;
        public readonly bool isLocked;

        public VRMeetingMultiplayer3DModelSetLockEvent( long inModelId, bool inIsLocked )
        {
            modelId = inModelId;
            isLocked = inIsLocked;
        }
    }
}
