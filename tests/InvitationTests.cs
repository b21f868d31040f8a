/*
 * Checks that the address-book invitation messages keep their fields through a JsonUtility round
 * trip, including type codes that the classes fill in themselves.
 */
using UnityEngine;
using VRMeeting.AddressBook;
using Xunit;

public class InvitationTests
{
    [Fact]
    public void InvitationMessagesSurviveJsonRoundTrip()
    {
        var request = new InstantInvitationRequestData { roomId = "r1", roomToken = "t", roomMaxCapacity = 8, multipleInvitation = 1 };
        var readRequest = JsonUtility.FromJson<InstantInvitationRequestData>(JsonUtility.ToJson(request));
        // invitationType is never set here yet reads back as 2, so the request type supplies it
        // itself.
        Assert.Equal(2, readRequest.invitationType);
        Assert.Equal("r1", readRequest.roomId);
        Assert.Equal(8, readRequest.roomMaxCapacity);
        Assert.Equal(1, readRequest.multipleInvitation);

        var accept = new AcceptResponse { invitationType = 1, responseData = new JoinFriendHomeAcceptData { roomCode = "c", initiatorDisplayName = "Ann" } };
        var json = JsonUtility.ToJson(accept);
        Assert.Contains("\"invitationType\":1", json);
        var readAccept = JsonUtility.FromJson<JoinFriendHomeAcceptData>(JsonUtility.ToJson(accept.responseData));
        // Only responseData was serialized, so its invitationType of 1 comes from the accept data
        // type itself.
        Assert.Equal(1, readAccept.invitationType);
        Assert.Equal("c", readAccept.roomCode);
        // The nested responseData also survives inside the full AcceptResponse json.
        Assert.Equal("Ann", JsonUtility.FromJson<AcceptResponse>(json).responseData.initiatorDisplayName);

        var status = new InvitationTargetRoomStatusData { roomOwnerPreferredName = "Bo", currentUserNumber = 3, maxUserCapacity = 10 };
        var readStatus = JsonUtility.FromJson<InvitationTargetRoomStatusData>(JsonUtility.ToJson(status));
        Assert.Equal("Bo", readStatus.roomOwnerPreferredName);
        Assert.Equal(3, readStatus.currentUserNumber);
        Assert.Equal(10, readStatus.maxUserCapacity);
    }
}
