using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.UI.Event;

namespace VRMeeting.AI
{
    /// <summary>
    /// Presents the assistant's answers one at a time: each shows as the NPC's chat text (Responding)
    /// while the NPC's voice plays, and AudioPlayingFinished is reported once playback has ended (on
    /// the next frame when there is no audio). Also holds the guide NPC avatar that the chat panel is placed
    /// around.
    /// </summary>
    public class AssistantUIController : MonoBehaviour
    {
        [SerializeField]
        private Transform guideNpcAvatarTransform = default(Transform);
        [SerializeField]
        private AudioSource npcAudioSource = default(AudioSource);

        /// <summary>
        /// Answers waiting while an earlier one is still playing.
        /// </summary>
        private readonly Queue<string> responseDataQueue = new Queue<string>();
        private Coroutine waitAudioPlayingFinishedCoroutine = null;

        public Transform GetGuideNpcAvatarTransform()
        {
            return guideNpcAvatarTransform;
        }

        public void AddResponseData(string inText)
        {
            responseDataQueue.Enqueue(inText);
            if (null == waitAudioPlayingFinishedCoroutine)
            {
                PlayNextResponseData();
            }
        }

        public void ClearResponseData()
        {
            Debug.Log("[AssistantUIController][ClearResponseData] dropped : " + responseDataQueue.Count.ToString());
            responseDataQueue.Clear();
        }

        /// <summary>
        /// Stops the NPC's voice; with inIsClearClip it also drops the clip.
        /// </summary>
        public void ClearAudioSource(bool inIsClearClip)
        {
            npcAudioSource.Stop();
            if (inIsClearClip)
            {
                npcAudioSource.clip = null;
            }
        }

        public void StopWaitAudioPlayingFinished()
        {
            if (null != waitAudioPlayingFinishedCoroutine)
            {
                StopCoroutine(waitAudioPlayingFinishedCoroutine);
                waitAudioPlayingFinishedCoroutine = null;
            }
        }

        private void PlayNextResponseData()
        {
            string tempText = responseDataQueue.Dequeue();
            Debug.Log("[AssistantUIController][PlayNextResponseData] " + tempText);
            EventBus.TriggerEvent<SetAiNpcUiStatusEvent>(new SetAiNpcUiStatusEvent(AiSolutionStatus.Responding));
            EventBus.TriggerEvent<CreateAiNpcChatTextEvent>(new CreateAiNpcChatTextEvent(tempText));
            npcAudioSource.Play();
            waitAudioPlayingFinishedCoroutine = StartCoroutine(WaitAudioPlayingFinished());
        }

        private IEnumerator WaitAudioPlayingFinished()
        {
            // Checked from the next frame on, so the coroutine handle is set before it can end.
            do
            {
                yield return null;
            }
            while (npcAudioSource.isPlaying);

            waitAudioPlayingFinishedCoroutine = null;
            if (responseDataQueue.Count > 0)
            {
                PlayNextResponseData();
            }
            else
            {
                EventBus.TriggerEvent<SetAiNpcUiStatusEvent>(new SetAiNpcUiStatusEvent(AiSolutionStatus.AudioPlayingFinished));
            }
        }
    }
}
