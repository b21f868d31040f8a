/*
 * An empty message; its type is all a listener receives.
 */
namespace VRMeeting.Events.Emoji
{
    public class CreateEmojiOptionMenuEvent
    {

    }
}
