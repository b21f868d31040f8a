using CommonComponent.WebService.Entities;

namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// A model in the room's 3D model state.
    /// </summary>
    public class VRMeetingMultiplayerPlayNew3DModelEvent
    {
        public readonly ContentRoomModelData modelData;

        public VRMeetingMultiplayerPlayNew3DModelEvent( ContentRoomModelData inModelData )
        {
            modelData = inModelData;
        }
    }
}
