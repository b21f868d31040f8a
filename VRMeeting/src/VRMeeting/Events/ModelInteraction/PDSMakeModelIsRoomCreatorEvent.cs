/*
 * Immutable message pairing a model id with whether the room creator published it; both fields are
 * fixed at construction.
 */
namespace VRMeeting.Events.ModelInteraction
{
    public class PDSMakeModelIsRoomCreatorEvent
    {
        public readonly long modelId;
        public readonly bool isPublishedByRoomCreator;

        public PDSMakeModelIsRoomCreatorEvent( long inModelId, bool inIsPublishedByRoomCreator )
        {
            modelId = inModelId;
            isPublishedByRoomCreator = inIsPublishedByRoomCreator;
        }
    }
}
