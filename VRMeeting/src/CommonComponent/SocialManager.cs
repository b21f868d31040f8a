/*
 * Fetches the signed-in account once at start and answers identity queries from it. Awake
 * publishes the component as instance, and OnDestroy clears instance only while it still points
 * here. Start asks account/me at the BaseUrl from ServerSettings and parses the reply. Until that
 * request succeeds, every query returns its not-signed-in value, and a failed request leaves it
 * that way.
 */
using System;
using RestSharp;
using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// The signed-in account, asked from the account service when the manager starts.
    /// </summary>
    public class SocialManager : MonoBehaviour
    {
        [Serializable]
        private class AccountInfo
        {
            public string id;
            public string name;
            public bool isChina;
            public string domain;
        }

        public static SocialManager instance;

        private AccountInfo signInAccount;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Being async void, Start returns at the await, so instance is set while signInAccount can
        /// still be null for some frames.
        /// </summary>
        private async void Start()
        {
            var client = new RestClient(ServerSettings.BaseUrl);
            var response = await client.ExecuteGetAsync(new RestRequest("account/me"));
            if (!response.IsSuccessful)
            {
                Debug.LogError("[SocialManager][Start] sign-in failed: " + response.ErrorMessage);
                return;
            }
            signInAccount = JsonUtility.FromJson<AccountInfo>(response.Content);
            Debug.Log("[SocialManager][Start] signed in as " + signInAccount.name);
        }

        private void OnDestroy()
        {
            // A newer SocialManager may have taken instance in its Awake; clearing only our own
            // keeps that one reachable.
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// The account web site's domain; empty until signed in.
        /// </summary>
        public string GetAccountDomain(ref bool isChina)
        {
            // isChina is left untouched on this path, so the caller keeps the value it passed in.
            if (signInAccount == null)
            {
                return string.Empty;
            }
            isChina = signInAccount.isChina;
            return signInAccount.domain;
        }

        /// <summary>
        /// The signed-in account's id and name; null until signed in.
        /// </summary>
        public string SignInAccountId
        {
            get { return signInAccount?.id; }
        }

        public string SignInAccountName
        {
            get { return signInAccount?.name; }
        }

        public bool IsSignInAccount(string accountId)
        {
            return signInAccount != null && signInAccount.id == accountId;
        }
    }
}
