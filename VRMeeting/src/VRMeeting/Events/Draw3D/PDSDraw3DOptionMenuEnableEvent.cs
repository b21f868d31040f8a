/*
 * Holds one readonly enable flag, set by the constructor and unchangeable afterwards.
 */
namespace VRMeeting.Events.Draw3D
{
    public class PDSDraw3DOptionMenuEnableEvent
    {
        public readonly bool isEnable;

        public PDSDraw3DOptionMenuEnableEvent( bool inIsEnable )
        {
            isEnable = inIsEnable;
        }
    }
}
