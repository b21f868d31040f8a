using System;
using System.Collections.Generic;
using System.Threading;
using CommonComponent;
using RestSharp;
using UnityEngine;
using VRMeeting.Assistant;
using VRMeeting.UI.Event;

namespace VRMeeting.AI
{
    /// <summary>
    /// The conversation with the assistant: the user's text goes to the current AI solution of the AI
    /// service together with that solution's history, kept here per solution, and the answer is handed
    /// to the UI controller.
    /// </summary>
    public class AssistantManager : MonoBehaviour
    {
        /// <summary>
        /// The look of the assistant NPC a custom scene asks for.
        /// </summary>
        public enum NpcCharacterType
        {
            ViversePod
        }

        [Serializable]
        private class AiChatMessage
        {
            public string role;
            public string text;
        }

        [Serializable]
        private class AiChatRequest
        {
            public string solution;
            public string question;
            public List<AiChatMessage> history;
        }

        [Serializable]
        private class AiChatResponse
        {
            public string reply;
        }

        public static AssistantManager instance;

        [SerializeField]
        private AssistantUIController assistantUIController = default(AssistantUIController);
        [SerializeField]
        private string currentAiSolutionName = default(string);

        private readonly Dictionary<string, List<AiChatMessage>> aiSolutionHistories = new Dictionary<string, List<AiChatMessage>>();
        /// <summary>
        /// Cancelled to drop the answers still being downloaded.
        /// </summary>
        private CancellationTokenSource downloadingDataCts = null;

        public AssistantUIController AssistantUIController
        {
            get { return assistantUIController; }
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            StopCurrentAiSolutionDownloadingData();
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Shows the user's text, reports Processing and asks the current AI solution.
        /// </summary>
        public void SendTextToCurrentAiSolution(string inText)
        {
            Debug.Log("[AssistantManager][SendTextToCurrentAiSolution] solution : " + currentAiSolutionName + ", text : " + inText);
            EventBus.TriggerEvent<CreateUserChatTextEvent>(new CreateUserChatTextEvent(inText));
            EventBus.TriggerEvent<SetAiNpcUiStatusEvent>(new SetAiNpcUiStatusEvent(AiSolutionStatus.Processing));
            DownloadAnswer(GetAiSolutionHistory(currentAiSolutionName), currentAiSolutionName, inText);
        }

        public void ClearCurrentAiSolutionHistory()
        {
            Debug.Log("[AssistantManager][ClearCurrentAiSolutionHistory] solution : " + currentAiSolutionName);
            GetAiSolutionHistory(currentAiSolutionName).Clear();
        }

        public void StopCurrentAiSolutionDownloadingData()
        {
            if (null != downloadingDataCts)
            {
                Debug.Log("[AssistantManager][StopCurrentAiSolutionDownloadingData] drop the answers being downloaded");
                downloadingDataCts.Cancel();
                downloadingDataCts = null;
            }
        }

        /// <summary>
        /// A custom scene's assistant spot: the guide NPC stands at its position, turned to its rotation.
        /// </summary>
        public void SetCustomSceneDataByVisualScripting(AssistantNpcSettings inSettings)
        {
            Debug.Log("[AssistantManager][SetCustomSceneDataByVisualScripting] npc : " + inSettings.NpcId + ", type : " + inSettings.NpcCharacterType.ToString());
            Transform tempNpcTransform = assistantUIController.GetGuideNpcAvatarTransform();
            tempNpcTransform.position = inSettings.GuidePosition;
            tempNpcTransform.eulerAngles = inSettings.GuideRotation;
        }

        private List<AiChatMessage> GetAiSolutionHistory(string inSolutionName)
        {
            if (!aiSolutionHistories.TryGetValue(inSolutionName, out List<AiChatMessage> tempHistory))
            {
                tempHistory = new List<AiChatMessage>();
                aiSolutionHistories[inSolutionName] = tempHistory;
            }
            return tempHistory;
        }

        private async void DownloadAnswer(List<AiChatMessage> inHistory, string inSolutionName, string inQuestion)
        {
            if (null == downloadingDataCts)
            {
                downloadingDataCts = new CancellationTokenSource();
            }
            CancellationToken tempToken = downloadingDataCts.Token;

            RestRequest tempRequest = new RestRequest("assistant/chat", Method.Post);
            AiChatRequest tempBody = new AiChatRequest { solution = inSolutionName, question = inQuestion, history = inHistory };
            tempRequest.AddStringBody(JsonUtility.ToJson(tempBody), ContentType.Json);
            RestResponse tempResponse = await new RestClient(ServerSettings.BaseUrl).ExecuteAsync(tempRequest, tempToken);

            if (tempToken.IsCancellationRequested)
            {
                Debug.Log("[AssistantManager][DownloadAnswer] answer dropped : " + inQuestion);
                return;
            }
            if (!tempResponse.IsSuccessful)
            {
                Debug.LogError("[AssistantManager][DownloadAnswer] AI service failed : " + tempResponse.StatusCode.ToString() + " " + tempResponse.ErrorMessage + tempResponse.Content);
                EventBus.TriggerEvent<SetAiNpcUiStatusEvent>(new SetAiNpcUiStatusEvent(AiSolutionStatus.Standby));
                return;
            }
            string tempReply = JsonUtility.FromJson<AiChatResponse>(tempResponse.Content).reply;
            inHistory.Add(new AiChatMessage { role = "user", text = inQuestion });
            inHistory.Add(new AiChatMessage { role = "assistant", text = tempReply });
            assistantUIController.AddResponseData(tempReply);
        }
    }
}
