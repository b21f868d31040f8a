namespace VRMeeting.Events.UI
{
    /// <summary>
    /// A UI element was clicked or a key pressed. An empty class, so the event type itself is the whole
    /// message.
    /// </summary>
    public class ClickEvent
    {

    }
}
