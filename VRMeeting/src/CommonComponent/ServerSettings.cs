using System;
using System.IO;
using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// The server address of the web services (ProjectSettings/Server.json), which the host points
    /// at its servers.
    /// </summary>
    public static class ServerSettings
    {
        [Serializable]
        private class ServerConfig
        {
            public string baseUrl;
        }

        public static string BaseUrl
        {
            get
            {
                var file = Path.Combine(Application.dataPath, "..", "ProjectSettings", "Server.json");
                return JsonUtility.FromJson<ServerConfig>(File.ReadAllText(file)).baseUrl.TrimEnd('/');
            }
        }
    }
}
