using VRMeeting.NewLobby;

namespace VRMeeting.NewLobby.Events.UI
{
    public class NewLobbyBtnClickedEvent
    {
        public readonly NewLobbyLandingBtnType btnType;

        public NewLobbyBtnClickedEvent( NewLobbyLandingBtnType inBtnType )
        {
            btnType = inBtnType;
        }
    }
}
