namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Another player changed the room's 3D models.
    /// </summary>
    public class VRMeetingMultiplayerPlay3DModelEvent
    {

    }
}
