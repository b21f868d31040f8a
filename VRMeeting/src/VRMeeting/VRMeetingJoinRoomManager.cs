using System;
using CommonComponent;
using RestSharp;
using UnityEngine;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Session;
using VRMeeting.Users;

namespace VRMeeting
{
    /// <summary>
    /// Joins the signed-in user to file rooms through the room service.
    /// </summary>
    public class VRMeetingJoinRoomManager : ManagerComponent<VRMeetingJoinRoomManager>
    {
        /// <summary>
        /// The custom scene of personal offices.
        /// </summary>
        [SerializeField]
        private string personalOfficeCustomScene;

        public string PersonalOfficeCustomScene
        {
            get { return personalOfficeCustomScene; }
        }

        /// <summary>
        /// On success the room becomes the session's current file room, the local user its player and
        /// PlayerJoinedRoomEvent is raised; onResult is called either way, with the error text on failure.
        /// </summary>
        public async void JoinFileRoom(string roomId, string password, Action<JoinRoomResultType, string> onResult)
        {
            Debug.Log("[VRMeetingJoinRoomManager][JoinFileRoom] " + roomId);
            SocialManager socialManager = SocialManager.instance;
            RestRequest request = new RestRequest("room/join", Method.Post).AddJsonBody(new { roomId, password, userId = socialManager.SignInAccountId, userName = socialManager.SignInAccountName });
            RestResponse response = await new RestClient(ServerSettings.BaseUrl).ExecuteAsync(request);
            if (!response.IsSuccessful)
            {
                string error = response.Content ?? response.ErrorMessage;
                Debug.LogError("[VRMeetingJoinRoomManager][JoinFileRoom] " + roomId + " failed: " + error);
                onResult?.Invoke(JoinRoomResultType.Fail, error);
                return;
            }
            VRMeetingDataManager.instance.SessionData.CurrentFileRoomData = JsonUtility.FromJson<FileRoomData>(response.Content);
            VRMeetingDataManager.instance.UsersData.Me = new UserData(new UserProfile(socialManager.SignInAccountId, socialManager.SignInAccountName));
            EventBus.TriggerEvent(new PlayerJoinedRoomEvent());
            onResult?.Invoke(JoinRoomResultType.Success, string.Empty);
        }
    }
}
