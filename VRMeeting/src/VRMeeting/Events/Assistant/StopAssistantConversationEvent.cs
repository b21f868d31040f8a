using CommonComponent;

namespace VRMeeting.Events.Assistant
{
    /// <summary>
    /// The user stops talking with the assistant (the microphone closes).
    /// </summary>
    public class StopAssistantConversationEvent
    {
        public readonly bool isFromControllerButton;
        public readonly Hand hand;

        public StopAssistantConversationEvent(bool inIsFromControllerButton, Hand inHand)
        {
            isFromControllerButton = inIsFromControllerButton;
            hand = inHand;
        }
    }
}
