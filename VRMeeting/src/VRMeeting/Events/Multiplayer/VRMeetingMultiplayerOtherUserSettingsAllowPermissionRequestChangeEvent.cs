/*
 * Immutable event pairing a user id with a flag for whether permission requests are allowed; both
 * fields are readonly and set at construction.
 */
namespace VRMeeting.Events.Multiplayer
{
    public class VRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent
    {
        public readonly string userId;
        public readonly bool isAllowPermissionRequest;

        public VRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent( string inUserId, bool inIsAllowPermissionRequest )
        {
            userId = inUserId;
            isAllowPermissionRequest = inIsAllowPermissionRequest;
        }
    }
}
