using CommonComponent;

namespace VRMeeting.Events.Assistant
{
    /// <summary>
    /// The user starts talking with the assistant (the microphone opens), from a controller button or
    /// from the chat panel, with the given hand.
    /// </summary>
    public class StartAssistantConversationEvent
    {
        public readonly bool isFromControllerButton;
        public readonly Hand hand;

        public StartAssistantConversationEvent(bool inIsFromControllerButton, Hand inHand)
        {
            isFromControllerButton = inIsFromControllerButton;
            hand = inHand;
        }
    }
}
