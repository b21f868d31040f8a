/*
 * Immutable event pairing a model id with a float scale, both fixed when constructed and never
 * changed.
 */
namespace VRMeeting.Events.Multiplayer
{
    public class VRMeetingMultiplayer3DModelSetInitScaleEvent
    {
        public readonly long modelId;
        public readonly float scale;

        public VRMeetingMultiplayer3DModelSetInitScaleEvent( long inModelId, float inScale )
        {
            modelId = inModelId;
            scale = inScale;
        }
    }
}
