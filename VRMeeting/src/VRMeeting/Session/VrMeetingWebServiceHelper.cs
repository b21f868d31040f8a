using System;
using CommonComponent;
using RestSharp;
using UnityEngine;
using VRMeeting.Events.WebRequest;

namespace VRMeeting.Session
{
    /// <summary>
    /// Calls the meeting web API (at ServerSettings.BaseUrl).
    /// </summary>
    public class VrMeetingWebServiceHelper
    {
        /// <summary>
        /// Marks the given models of the room as published by the room creator. onComplete gets the
        /// answer, onError the error. With isNotifyWebRequestStatus the outcome is also raised as
        /// WebRequestCheckWebRequestSuccessEvent or WebRequestEncounterErrorEvent.
        /// </summary>
        public async void ForceUpdateIsPublishByRoomCreatorRequest(ForceUpdateModelIsPublishedByRoomCreatorInputData inputData, Action<string> onComplete, Action<string> onError, bool isNotifyWebRequestStatus)
        {
            RestRequest request = new RestRequest("webapi/room/models/publishedByRoomCreator", Method.Post).AddStringBody(JsonUtility.ToJson(inputData), DataFormat.Json);
            RestResponse response = await new RestClient(ServerSettings.BaseUrl).ExecuteAsync(request);
            if (response.IsSuccessful)
            {
                onComplete?.Invoke(response.Content);
                if (isNotifyWebRequestStatus)
                {
                    EventBus.TriggerEvent(new WebRequestCheckWebRequestSuccessEvent());
                }
                return;
            }
            string error = response.Content ?? response.ErrorMessage;
            onError?.Invoke(error);
            if (isNotifyWebRequestStatus)
            {
                EventBus.TriggerEvent(new WebRequestEncounterErrorEvent(error));
            }
        }
    }
}
