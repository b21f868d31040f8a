namespace VRMeeting.Events.ModelInteraction
{
    /// <summary>
    /// A player asks for the control of a shared model.
    /// </summary>
    public class Request3DModelControlEvent
    {
        public readonly long modelId;
        public readonly string requesterId;

        public Request3DModelControlEvent( long inModelId, string inRequesterId )
        {
            modelId = inModelId;
            requesterId = inRequesterId;
        }
    }
}
