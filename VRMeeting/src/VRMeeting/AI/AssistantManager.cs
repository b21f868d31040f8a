using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using CommonComponent;
using RestSharp;
using UnityEngine;
using VRMeeting.Assistant;
using VRMeeting.Events.Assistant;
using VRMeeting.UI.Event;

namespace VRMeeting.AI
{
    /// <summary>
    /// The conversation with the assistant: the user's text goes to the current AI solution of the AI
    /// service together with that solution's history, kept here per solution, and the answer is handed
    /// to the UI controller. While a conversation is started the microphone is recorded; a spoken turn
    /// ends with a silence after speech, and its recording goes to the AI service in the same way,
    /// which answers with the words it heard as well.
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
            /// <summary>
            /// A spoken question instead: a WAV file (16-bit mono PCM), base64.
            /// </summary>
            public string recording;
            public List<AiChatMessage> history;
        }

        [Serializable]
        private class AiChatResponse
        {
            public string question;
            public string reply;
        }

        private const int MICROPHONE_FREQUENCY = 16000;
        private const int MICROPHONE_CLIP_SECONDS = 10;
        /// <summary>
        /// A sample louder than this is speech.
        /// </summary>
        private const float SPEECH_LEVEL = 0.02f;
        /// <summary>
        /// A silence this long after speech ends the spoken turn.
        /// </summary>
        private const float TURN_END_SILENCE_SECONDS = 1f;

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
        /// <summary>
        /// The microphone's looping clip while it is open, and where its next unread sample is.
        /// </summary>
        private AudioClip microphoneClip = null;
        private int microphoneReadPosition = 0;
        /// <summary>
        /// The spoken turn so far, from the first frame with speech; empty until the user speaks.
        /// </summary>
        private readonly List<float> spokenTurnSamples = new List<float>();
        private int silentSampleCount = 0;

        public AssistantUIController AssistantUIController
        {
            get { return assistantUIController; }
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnEnable()
        {
            EventBus.StartListeningEvent<StartAssistantConversationEvent>(OnStartAssistantConversationEvent);
            EventBus.StartListeningEvent<StopAssistantConversationEvent>(OnStopAssistantConversationEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<StartAssistantConversationEvent>(OnStartAssistantConversationEvent);
            EventBus.StopListeningEvent<StopAssistantConversationEvent>(OnStopAssistantConversationEvent);
            CloseMicrophone();
        }

        /// <summary>
        /// Reads what the microphone recorded since the last frame; a silence long enough after speech
        /// sends the spoken turn.
        /// </summary>
        private void Update()
        {
            if (null == microphoneClip)
            {
                return;
            }
            int tempPosition = Microphone.GetPosition(null);
            int tempCount = (tempPosition - microphoneReadPosition + microphoneClip.samples) % microphoneClip.samples;
            if (0 == tempCount)
            {
                return;
            }
            float[] tempSamples = new float[tempCount];
            microphoneClip.GetData(tempSamples, microphoneReadPosition);
            microphoneReadPosition = tempPosition;

            if (Array.Exists(tempSamples, tempSample => Mathf.Abs(tempSample) > SPEECH_LEVEL))
            {
                silentSampleCount = 0;
            }
            else if (0 == spokenTurnSamples.Count)
            {
                return;
            }
            else
            {
                silentSampleCount += tempCount;
            }
            spokenTurnSamples.AddRange(tempSamples);
            if (silentSampleCount >= TURN_END_SILENCE_SECONDS * MICROPHONE_FREQUENCY)
            {
                SendSpokenTurnToCurrentAiSolution();
            }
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
            DownloadAnswer(new AiChatRequest { solution = currentAiSolutionName, question = inText, history = GetAiSolutionHistory(currentAiSolutionName) });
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

        private void OnStartAssistantConversationEvent(StartAssistantConversationEvent inEvent)
        {
            if (null == microphoneClip)
            {
                Debug.Log("[AssistantManager][OnStartAssistantConversationEvent] open the microphone");
                microphoneClip = Microphone.Start(null, true, MICROPHONE_CLIP_SECONDS, MICROPHONE_FREQUENCY);
                microphoneReadPosition = 0;
            }
        }

        private void OnStopAssistantConversationEvent(StopAssistantConversationEvent inEvent)
        {
            CloseMicrophone();
        }

        /// <summary>
        /// Closes the microphone and drops the speech not sent yet.
        /// </summary>
        private void CloseMicrophone()
        {
            if (null != microphoneClip)
            {
                Debug.Log("[AssistantManager][CloseMicrophone] dropped samples : " + spokenTurnSamples.Count.ToString());
                Microphone.End(null);
                microphoneClip = null;
            }
            spokenTurnSamples.Clear();
            silentSampleCount = 0;
        }

        /// <summary>
        /// The turn is over, so the microphone closes; the chat panel opens it again once the answer
        /// has played.
        /// </summary>
        private void SendSpokenTurnToCurrentAiSolution()
        {
            string tempRecording = Convert.ToBase64String(EncodeWav(spokenTurnSamples, MICROPHONE_FREQUENCY));
            Debug.Log("[AssistantManager][SendSpokenTurnToCurrentAiSolution] solution : " + currentAiSolutionName + ", samples : " + spokenTurnSamples.Count.ToString());
            spokenTurnSamples.Clear();
            CloseMicrophone();
            DownloadAnswer(new AiChatRequest { solution = currentAiSolutionName, recording = tempRecording, history = GetAiSolutionHistory(currentAiSolutionName) });
        }

        private static byte[] EncodeWav(List<float> inSamples, int inFrequency)
        {
            using (MemoryStream tempStream = new MemoryStream())
            using (BinaryWriter tempWriter = new BinaryWriter(tempStream))
            {
                tempWriter.Write(Encoding.ASCII.GetBytes("RIFF"));
                tempWriter.Write(36 + inSamples.Count * 2);
                tempWriter.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                tempWriter.Write(16);
                tempWriter.Write((short)1); // PCM
                tempWriter.Write((short)1); // mono
                tempWriter.Write(inFrequency);
                tempWriter.Write(inFrequency * 2); // bytes per second
                tempWriter.Write((short)2); // bytes per sample
                tempWriter.Write((short)16); // bits per sample
                tempWriter.Write(Encoding.ASCII.GetBytes("data"));
                tempWriter.Write(inSamples.Count * 2);
                foreach (float tempSample in inSamples)
                {
                    tempWriter.Write((short)(Mathf.Clamp(tempSample, -1f, 1f) * short.MaxValue));
                }
                tempWriter.Flush();
                return tempStream.ToArray();
            }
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

        private async void DownloadAnswer(AiChatRequest inRequest)
        {
            if (null == downloadingDataCts)
            {
                downloadingDataCts = new CancellationTokenSource();
            }
            CancellationToken tempToken = downloadingDataCts.Token;

            RestRequest tempRequest = new RestRequest("assistant/chat", Method.Post);
            tempRequest.AddStringBody(JsonUtility.ToJson(inRequest), ContentType.Json);
            RestResponse tempResponse = await new RestClient(ServerSettings.BaseUrl).ExecuteAsync(tempRequest, tempToken);

            if (tempToken.IsCancellationRequested)
            {
                Debug.Log("[AssistantManager][DownloadAnswer] answer dropped : " + (inRequest.question ?? "spoken question"));
                return;
            }
            if (!tempResponse.IsSuccessful)
            {
                Debug.LogError("[AssistantManager][DownloadAnswer] AI service failed : " + tempResponse.StatusCode.ToString() + " " + tempResponse.ErrorMessage + tempResponse.Content);
                EventBus.TriggerEvent<SetAiNpcUiStatusEvent>(new SetAiNpcUiStatusEvent(AiSolutionStatus.Standby));
                return;
            }
            AiChatResponse tempAnswer = JsonUtility.FromJson<AiChatResponse>(tempResponse.Content);
            string tempQuestion = inRequest.question;
            if (null == tempQuestion)
            {
                // A spoken question: the words the service heard are shown now, as typed text is on sending.
                tempQuestion = tempAnswer.question;
                Debug.Log("[AssistantManager][DownloadAnswer] heard : " + tempQuestion);
                EventBus.TriggerEvent<CreateUserChatTextEvent>(new CreateUserChatTextEvent(tempQuestion));
                EventBus.TriggerEvent<SetAiNpcUiStatusEvent>(new SetAiNpcUiStatusEvent(AiSolutionStatus.Processing));
            }
            inRequest.history.Add(new AiChatMessage { role = "user", text = tempQuestion });
            inRequest.history.Add(new AiChatMessage { role = "assistant", text = tempAnswer.reply });
            assistantUIController.AddResponseData(tempAnswer.reply);
        }
    }
}
