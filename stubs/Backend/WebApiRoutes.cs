// Part of the server stand-in: the meeting web API. Marking models as published by the room
// creator sets the flag on those models of the room the token names (see RoomRoutes).
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace Backend
{
    public static class WebApiRoutes
    {
        public static void Register(JsonNode settings)
        {
            Server.Map("POST", "/webapi/room/models/publishedByRoomCreator", (body, request) => RoomRoutes.Locked(() =>
            {
                var room = RoomRoutes.FindByToken(body["belongRoomToken"]?.GetValue<string>());
                var ids = body["ids"].AsArray().Select(id => id.GetValue<long>()).ToList();
                var models = ids.Select(id => room.models.FirstOrDefault(m => m["id"].GetValue<long>() == id) ?? throw new ArgumentException("no model " + id + " in the room")).ToList();
                models.ForEach(m => m["isPublishedByRoomCreator"] = body["isPublishedByRoomCreator"].GetValue<bool>());
                return new JsonObject { ["ids"] = new JsonArray(ids.Select(id => (JsonNode)id).ToArray()) };
            }));
        }
    }
}
