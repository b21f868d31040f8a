/*
 * Carries no data; the event's type alone is the message.
 */
namespace VRMeeting.Events.Annotation
{
    public class PDSCloseAnnotationOptionMenuEvent
    {

    }
}
