/*
 * Two join outcomes; Success comes first, so it is the default value.
 */
namespace VRMeeting
{
    public enum JoinRoomResultType
    {
        Success,
        Fail
    }
}
