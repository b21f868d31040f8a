/*
 * Immutable event pairing a model id with an auto-rotation flag; both are readonly and set once
 * here.
 */
namespace VRMeeting.Events.Multiplayer
{
    public class VRMeetingMultiplayer3DModelSetAutoRotateEvent
    {
        public readonly long modelId;
        public readonly bool isAutoRotating;

        public VRMeetingMultiplayer3DModelSetAutoRotateEvent( long inModelId, bool inIsAutoRotating )
        {
            modelId = inModelId;
            isAutoRotating = inIsAutoRotating;
        }
    }
}
