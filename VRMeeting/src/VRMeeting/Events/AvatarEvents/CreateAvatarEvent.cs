using UnityEngine;

namespace VRMeeting.Events.AvatarEvents
{
    /// <summary>
    /// Raised when an avatar is created; isLocal for the user's own avatar.
    /// </summary>
    public class CreateAvatarEvent
    {
        public readonly GameObject avatar;
        public readonly bool isLocal;

        public CreateAvatarEvent(GameObject inAvatar, bool inIsLocal)
        {
            this.avatar = inAvatar;
            this.isLocal = inIsLocal;
        }
    }
}
