// Part of the server stand-in: the account service. Sign-in is not rebuilt: it answers "signed in as
// the configured user" (Server.json "account"); the account pages live at this server's address.
using System.Text.Json.Nodes;

namespace Backend
{
    public static class AccountRoutes
    {
        public static void Register(JsonNode settings)
        {
            var account = settings["account"];
            Server.Map("GET", "/account/me", (body, request) => new JsonObject
            {
                ["id"] = account["id"].GetValue<string>(),
                ["name"] = account["name"].GetValue<string>(),
                ["isChina"] = account["isChina"].GetValue<bool>(),
                ["domain"] = Server.BaseUrl
            });
        }
    }
}
