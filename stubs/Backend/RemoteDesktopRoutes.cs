// Part of the server stand-in: the remote desktop agent. A remote machine is not rebuilt: the agent
// keeps what it received, in order ("type <text>" for a typed string, "<action> <key>" for a key
// action), and answers with how many it has.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace Backend
{
    public static class RemoteDesktopRoutes
    {
        public static readonly List<string> Received = new List<string>();

        public static void Register(JsonNode settings)
        {
            Server.Map("POST", "/remote-desktop/type", (body, request) => Record("type " + Field(body, "text")));
            Server.Map("POST", "/remote-desktop/keyboard", (body, request) => Record(Field(body, "action") + " " + Field(body, "key")));
        }

        private static string Field(JsonNode body, string name)
        {
            return body?[name]?.GetValue<string>() ?? throw new ArgumentException("no " + name);
        }

        private static JsonNode Record(string received)
        {
            lock (Received)
            {
                Received.Add(received);
                return new JsonObject { ["received"] = Received.Count };
            }
        }
    }
}
