/*
 * Serializable data shapes for invitation traffic: requests, accept responses and channel
 * messages. Each subclass constructor presets the inherited invitationType, so an instant request
 * and its accept both carry 2, while a join-friend-home accept carries 1. The field stays public
 * and can be overwritten after construction.
 */
using System;

namespace VRMeeting.AddressBook
{
       [Serializable]
    public class InstantInvitationRequestData : InvitationBasicData
    {
        public string roomId;
        public string roomToken;
        public string roomCode;
        public int roomMaxCapacity;
        public int roomCurrentCapacity;
        public int multipleInvitation;
        
        public InstantInvitationRequestData()
        {
            // invitationType comes from InvitationBasicData; presetting it here tags every request
            // of this class as 2 without callers assigning it.
            invitationType = 2;
        }
    }
    
    [Serializable]
    public class AcceptResponse
    {
        /// <summary>
        /// Held beside responseData.invitationType; nothing here keeps the two values equal.
        /// </summary>
        public int invitationType;
        public AcceptBasicData responseData;
    }

    [Serializable]
    public class AcceptBasicData
    {
        public string initiatorRtmClientId;
        public string initiatorDisplayName;
        public string initiatorHTCAccountId;
        public string responderHTCAccountId;
        public string initiatorCommunityPreferredName;
        public string responderCommunityPreferredName;
        public int invitationType;
    }
    
    [Serializable]
    public class JoinFriendHomeAcceptData : AcceptBasicData
    {
        public string roomId;
        public string roomToken;
        public string roomCode;

        public JoinFriendHomeAcceptData()
        {
            invitationType = 1;
        }
    }

    [Serializable]
    public class InstantInvitationAcceptData : AcceptBasicData
    {
        public InstantInvitationAcceptData()
        {
            invitationType = 2;
        }
    }
    
    [Serializable]
    public class InvitationChannelMessage
    {
        public int messageId;
        public InvitationChannelMessageBasicData messageData;
    }
    
    [Serializable]
    public class InvitationChannelMessageBasicData
    {
        public string roomOwnerClientId;
        public string roomOwnerHTCAccountId;
        public string roomOwnerPreferredName;
        public int invitationType;
    }

    [Serializable]
    public class InvitationTargetRoomStatusData : InvitationChannelMessageBasicData
    {
        public int currentUserNumber;
        public int maxUserCapacity;
    }
}
