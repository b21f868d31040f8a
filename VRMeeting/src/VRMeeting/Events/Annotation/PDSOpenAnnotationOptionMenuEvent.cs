/*
 * Carries no data; listeners react to the type alone, with nothing else attached.
 */
namespace VRMeeting.Events.Annotation
{
    public class PDSOpenAnnotationOptionMenuEvent
    {

    }
}
