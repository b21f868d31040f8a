/*
 * No fields at all; the type by itself is the message.
 */
namespace VRMeeting.Events.ModelInteraction
{
    public class AskCloseAll3DModelsEvent
    {

    }
}
