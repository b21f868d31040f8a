/*
 * Holds a single readonly lock flag, fixed once the constructor assigns it.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlBeRequestedToLockShareEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLockShareEvent( bool inIsLock )
        {
            isLock = inIsLock;
        }
    }
}
