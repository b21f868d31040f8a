/*
 * Sends remote desktop typing as JSON POST requests, one at a time and in the order they were
 * made. Each public call builds a body and hands it to Send, which adds it to a shared queue. Only
 * the call that finds isSending false runs the send loop, awaiting each request before taking the
 * next. Calls made meanwhile only enqueue, and the running loop picks up their requests.
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using RestSharp;
using UnityEngine;

namespace VRMeeting.RemoteDesktop
{
    /// <summary>
    /// Sends the user's typing to the remote desktop agent: whole strings and single key actions, one
    /// request after another so the remote desktop gets them in the order they were made.
    /// </summary>
    public class RemoteDesktopManager : MonoBehaviour
    {
        /// <summary>
        /// JsonUtility serializes only [Serializable] types with public fields, so the body becomes
        /// {"text": ...}.
        /// </summary>
        [Serializable]
        private class TypeStringRequest
        {
            public string text;
        }

        [Serializable]
        private class KeyboardActionRequest
        {
            public string key;
            public string action;
        }

        /// <summary>
        /// Set in Awake, so it stays null until then, and the last instance to wake up wins.
        /// </summary>
        public static RemoteDesktopManager instance = null;

        private readonly Queue<RestRequest> pendingRequests = new Queue<RestRequest>();
        private bool isSending = false;

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            // Keeps a destroyed duplicate from clearing the instance that is still live.
            if (instance == this)
            {
                instance = null;
            }
        }

        public void TypeStringAction(string text)
        {
            // Logs the length only, so the typed text itself stays out of the log.
            Debug.Log("[RemoteDesktopManager][TypeStringAction] length : " + text.Length);
            Send("remote-desktop/type", JsonUtility.ToJson(new TypeStringRequest { text = text }));
        }

        /// <summary>
        /// key: e.g. "enter", "backspace", "left"; action: e.g. "click".
        /// </summary>
        public void KeyboardAction(string key, string action)
        {
            Debug.Log("[RemoteDesktopManager][KeyboardAction] key : " + key + ", action : " + action);
            Send("remote-desktop/keyboard", JsonUtility.ToJson(new KeyboardActionRequest { key = key, action = action }));
        }

        private async void Send(string resource, string body)
        {
            RestRequest request = new RestRequest(resource, Method.Post);
            request.AddStringBody(body, ContentType.Json);
            pendingRequests.Enqueue(request);
            // A loop is already running; it checks Count after each await, so it will send this
            // request too.
            if (isSending)
            {
                return;
            }
            isSending = true;
            RestClient client = new RestClient(ServerSettings.BaseUrl);
            while (pendingRequests.Count > 0)
            {
                RestRequest nextRequest = pendingRequests.Dequeue();
                // Awaiting here makes the next request wait until this one ends. A failed request
                // is logged and not retried, and the loop goes on.
                RestResponse response = await client.ExecuteAsync(nextRequest);
                if (response.IsSuccessful)
                {
                    Debug.Log("[RemoteDesktopManager][Send] " + nextRequest.Resource + " : " + response.Content);
                }
                else
                {
                    Debug.LogError("[RemoteDesktopManager][Send] " + nextRequest.Resource + " failed : " + response.StatusCode + " " + response.ErrorMessage);
                }
            }
            // Cleared only once the queue is empty, so the next Send starts a new loop.
            isSending = false;
        }
    }
}
