/*
 * Has no members; sending the type itself is the whole signal.
 */
namespace VRMeeting.Events.LaserPen
{
    public class DestroyLaserPenOptionMenuEvent
    {

    }
}
