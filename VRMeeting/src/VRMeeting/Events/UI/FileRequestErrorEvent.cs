namespace VRMeeting.Events.UI
{
    /// <summary>
    /// Asks the UI for the error dialog of a file that cannot be shown; the message is a string table
    /// key.
    /// </summary>
    public class FileRequestErrorEvent
    {
        public readonly string errorMessageKey;

        public FileRequestErrorEvent(string inErrorMessageKey)
        {
            this.errorMessageKey = inErrorMessageKey;
        }
    }
}
