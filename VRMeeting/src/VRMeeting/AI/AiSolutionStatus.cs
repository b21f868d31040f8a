namespace VRMeeting.AI
{
    /// <summary>
    /// Where the assistant is in a conversation turn, as shown by the chat panel's status icons and the
    /// name card.
    /// </summary>
    public enum AiSolutionStatus
    {
        Standby,
        Listening,
        Processing,
        Responding,
        AudioPlayingFinished,
        Indeterminate
    }
}
