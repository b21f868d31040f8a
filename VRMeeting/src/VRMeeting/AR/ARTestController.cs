/*
 * Hides or shows an office scene object as lobby buttons are clicked, and offers a test entry
 * point that hides the office and joins a fixed file room. Lobby clicks arrive as events on the
 * shared EventBus. The handler is registered only while this component is enabled, so clicks made
 * while it is disabled leave the office as it is.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.NewLobby.Events.UI;
using VRMeeting.NewLobby;

namespace VRMeeting.AR
{
    public class ARTestController : MonoBehaviour
    {
        [SerializeField] private GameObject officeObj;
    
        private void OnEnable()
        {
            EventBus.StartListeningEvent<NewLobbyBtnClickedEvent>( OnLobbyBtnClickedEvent );
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<NewLobbyBtnClickedEvent>( OnLobbyBtnClickedEvent );
        }
        
        private void OnLobbyBtnClickedEvent( NewLobbyBtnClickedEvent theEvent )
        {
            // Login, start and create hide the office, while both cancel buttons and booking show
            // it again. Any other button type leaves it unchanged.
            switch( theEvent.btnType )
            {
                case NewLobbyLandingBtnType.RoomLoginBtn:
                    officeObj.SetActive( false );
                    break;
                case NewLobbyLandingBtnType.CancelRoomLoadingBtn:
                    // 取消
                    officeObj.SetActive( true );
                    break;
                case NewLobbyLandingBtnType.StartMeetingBtn:
                    // 開始會議
                    officeObj.SetActive( false );
                    break;
                case NewLobbyLandingBtnType.CreateMeetingBtn:
                    officeObj.SetActive( false );
                    break;
                case NewLobbyLandingBtnType.CancelBookingMeetingBtn:
                    // 取消
                    officeObj.SetActive( true );
                    break;
                case NewLobbyLandingBtnType.BookMeetingBtn:
                    officeObj.SetActive( true );
                    break;
                default:
                    break;
            }
        }


        public void OnClickARTest()
        {
            officeObj.SetActive( false );
            
            // The office is hidden before the join result is known, and the callback below only
            // logs, so a failed join leaves the office hidden.
            ManagerComponent<VRMeetingJoinRoomManager>.Instance.JoinFileRoom( "<AR_TEST_ROOM_ID>", "<AR_TEST_ROOM_PASSWORD>", JoinArTestRoomFailCallback );
        }

        /// <summary>
        /// Called for every join result, success included despite the name. Success logs and
        /// returns, and any other result is logged as an error.
        /// </summary>
        private void JoinArTestRoomFailCallback( JoinRoomResultType result, string sMsg )
        {
            if (result == JoinRoomResultType.Success)
            {
                Debug.Log("[ARTestController] Join ArTestRoom success");
                return;
            }

            Debug.LogError("[ARTestController] Join ArTestRoom Fail");
        }
    }
}
