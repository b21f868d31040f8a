/*
 * Empty event; only its type carries meaning to the listener.
 */
namespace VRMeeting.Events.LaserPen
{
    public class CreateLaserPenOptionMenuEvent
    {

    }
}
