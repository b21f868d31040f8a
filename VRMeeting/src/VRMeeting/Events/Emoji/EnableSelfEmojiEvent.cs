/*
 * Pairs a Hand with an enable flag; both are readonly, so an instance never changes after
 * construction.
 */
using CommonComponent;

namespace VRMeeting.Events.Emoji
{
    public class EnableSelfEmojiEvent
    {
        public readonly Hand handId;
        public readonly bool isEnable;

        public EnableSelfEmojiEvent( Hand inHandId, bool inIsEnable )
        {
            handId = inHandId;
            isEnable = inIsEnable;
        }
    }
}
