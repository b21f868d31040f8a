using System;
using System.Linq;
using System.Threading.Tasks;
using CommonComponent;
using CommonComponent.WebService.Entities;
using RestSharp;
using UnityEngine;
using VRMeeting.Events.Multiplayer;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// The network side of the joined room, through the room service: its players, its 3D model
    /// list and the messages its players send each other (fetched once a second).
    /// </summary>
    public class VRMeetingMultiplayerManager : MonoBehaviour
    {
        [Serializable]
        private class RoomState
        {
            public string[] players;
            public ContentRoomModelData[] models;
        }

        [Serializable]
        private class RoomMessage
        {
            public string type;
            public string senderId;
        }

        [Serializable]
        private class RoomMessages
        {
            public RoomMessage[] messages;
        }

        private const string play3DModelMessage = "Play3DModel";
        private const string otherPlayerJoinedRoomMessage = "OtherPlayerJoinedRoom";
        private const float receiveMessagesInterval = 1f;

        public static VRMeetingMultiplayerManager instance;

        private bool isReceivingMessages;

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            InvokeRepeating(nameof(ReceiveMessages), receiveMessagesInterval, receiveMessagesInterval);
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public bool IsInRoom()
        {
            return VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null;
        }

        /// <summary>
        /// Asks the room for its players and 3D models: the models still open are raised as
        /// VRMeetingMultiplayerUpdateClosed3DModelEvent, each model as
        /// VRMeetingMultiplayerPlayNew3DModelEvent, between Get3DModelDataStartEvent and
        /// Get3DModelDataEndEvent; onComplete follows a successful answer.
        /// </summary>
        public async void GetCurrent3DModelState(string caller, Action onComplete)
        {
            if (!IsInRoom())
            {
                Debug.Log("[VRMeetingMultiplayerManager][GetCurrent3DModelState]" + caller + " not in a room");
                return;
            }
            EventBus.TriggerEvent(new Get3DModelDataStartEvent());
            RestResponse response = await Send(new RestRequest("room/state"));
            if (response.IsSuccessful)
            {
                RoomState state = JsonUtility.FromJson<RoomState>(response.Content);
                VRMeetingDataManager.instance.UsersData.OnlineUserIds = state.players.ToList();
                EventBus.TriggerEvent(new VRMeetingMultiplayerUpdateClosed3DModelEvent(state.models.Select(m => new UpdateContentRoomDataCoOwnerIds { id = m.id }).ToList()));
                foreach (ContentRoomModelData model in state.models)
                {
                    EventBus.TriggerEvent(new VRMeetingMultiplayerPlayNew3DModelEvent(model));
                }
            }
            EventBus.TriggerEvent(new Get3DModelDataEndEvent());
            if (response.IsSuccessful)
            {
                onComplete?.Invoke();
            }
        }

        /// <summary>
        /// Tells the targets to fetch the room's 3D model state again.
        /// </summary>
        public async void SendPlay3DModelMessage(NetworkTargets targets)
        {
            await Send(new RestRequest("room/messages", Method.Post).AddJsonBody(new { type = play3DModelMessage, senderId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id, targets = targets.ToString() }));
        }

        /// <summary>
        /// Adds the model to the room's list; onShared gets it back with its room id.
        /// </summary>
        public async void Share3DModel(ContentRoomModelData model, Action<ContentRoomModelData> onShared)
        {
            RestResponse response = await Send(new RestRequest("room/models", Method.Post).AddStringBody(JsonUtility.ToJson(model), DataFormat.Json));
            if (response.IsSuccessful)
            {
                onShared(JsonUtility.FromJson<ContentRoomModelData>(response.Content));
            }
        }

        /// <summary>
        /// Removes the model from the room's list, then calls onUnShared.
        /// </summary>
        public async void UnShare3DModel(long modelId, Action onUnShared)
        {
            RestResponse response = await Send(new RestRequest("room/models/remove", Method.Post).AddJsonBody(new { id = modelId }));
            if (response.IsSuccessful)
            {
                onUnShared?.Invoke();
            }
        }

        private async void ReceiveMessages()
        {
            if (!IsInRoom() || isReceivingMessages)
            {
                return;
            }
            isReceivingMessages = true;
            RestResponse response = await Send(new RestRequest("room/messages").AddQueryParameter("userId", VRMeetingDataManager.instance.UsersData.Me.Profile.Id));
            isReceivingMessages = false;
            if (!response.IsSuccessful)
            {
                return;
            }
            foreach (RoomMessage message in JsonUtility.FromJson<RoomMessages>(response.Content).messages)
            {
                Debug.Log("[VRMeetingMultiplayerManager][ReceiveMessages] " + message.type + " from " + message.senderId);
                if (message.type == play3DModelMessage)
                {
                    EventBus.TriggerEvent(new VRMeetingMultiplayerPlay3DModelEvent());
                }
                else if (message.type == otherPlayerJoinedRoomMessage)
                {
                    EventBus.TriggerEvent(new OtherPlayerJoinedRoomEvent(message.senderId));
                }
            }
        }

        /// <summary>
        /// Sends the request for the current room (its token as a query parameter); errors are logged.
        /// </summary>
        private async Task<RestResponse> Send(RestRequest request)
        {
            request.AddQueryParameter("token", VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token);
            RestResponse response = await new RestClient(ServerSettings.BaseUrl).ExecuteAsync(request);
            if (!response.IsSuccessful)
            {
                Debug.LogError("[VRMeetingMultiplayerManager][Send] " + request.Resource + ": " + (response.Content ?? response.ErrorMessage));
            }
            return response;
        }
    }
}
