/*
 * Pairs a Hand with a create flag; both fields are readonly and set once by the constructor.
 */
using CommonComponent;

namespace VRMeeting.Events.Annotation
{
    public class PDSCreateAnnotationToolEvent
    {
        public readonly Hand handId;
        public readonly bool isCreate;

        public PDSCreateAnnotationToolEvent( Hand inHandId, bool inIsCreate )
        {
            handId = inHandId;
            isCreate = inIsCreate;
        }
    }
}
