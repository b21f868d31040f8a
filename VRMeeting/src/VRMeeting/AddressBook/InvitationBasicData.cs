using System;

namespace VRMeeting.AddressBook
{
    /// <summary>
    /// Base of the invitation messages; invitationType tags the kind of invitation (2: instant).
    /// </summary>
    [Serializable]
    public class InvitationBasicData
    {
        public int invitationType;
    }
}
