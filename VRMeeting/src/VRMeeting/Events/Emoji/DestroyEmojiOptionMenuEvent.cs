/*
 * No fields: raising this type is the complete message sent.
 */
namespace VRMeeting.Events.Emoji
{
    public class DestroyEmojiOptionMenuEvent
    {

    }
}
