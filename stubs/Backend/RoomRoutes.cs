// Part of the server stand-in: the meeting rooms of Server.json "rooms" (id, password, creator,
// custom scene, personal office). A player joins with the room's id and password and gets its
// token; the room keeps its players, its shared 3D model list (ids given out here) and the
// messages players send each other, kept per receiver until asked for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;

namespace Backend
{
    public static class RoomRoutes
    {
        internal class Room
        {
            public JsonObject data;
            public string password;
            public readonly List<string> players = new List<string>();
            public readonly Dictionary<string, JsonArray> inboxes = new Dictionary<string, JsonArray>();
            public readonly List<JsonObject> models = new List<JsonObject>();
        }

        internal static readonly object Lock = new object();
        private static readonly Dictionary<string, Room> s_Rooms = new Dictionary<string, Room>();
        private static long s_LastModelId;

        public static void Register(JsonNode settings)
        {
            foreach (var room in settings["rooms"].AsArray())
            {
                var data = room.DeepClone().AsObject();
                var password = data["password"].GetValue<string>();
                data.Remove("password");
                data["roomId"] = data["id"].GetValue<string>();
                data.Remove("id");
                data["token"] = Guid.NewGuid().ToString("N");
                s_Rooms[data["roomId"].GetValue<string>()] = new Room { data = data, password = password };
            }
            Server.Map("POST", "/room/join", Join);
            Server.Map("GET", "/room/state", (body, request) => Locked(() => State(Find(request))));
            Server.Map("POST", "/room/messages", (body, request) => Locked(() => Send(Find(request), body)));
            Server.Map("GET", "/room/messages", (body, request) => Locked(() => Receive(Find(request), request.QueryString["userId"])));
            Server.Map("POST", "/room/models", (body, request) => Locked(() => AddModel(Find(request), body.AsObject())));
            Server.Map("POST", "/room/models/remove", (body, request) => Locked(() => RemoveModel(Find(request), body["id"].GetValue<long>())));
        }

        /// <summary>Empties every room (players, models, messages); the host's reset between runs.</summary>
        public static void Reset()
        {
            lock (Lock)
            {
                foreach (var room in s_Rooms.Values)
                {
                    room.players.Clear();
                    room.inboxes.Clear();
                    room.models.Clear();
                }
            }
        }

        internal static JsonNode Locked(Func<JsonNode> answer)
        {
            lock (Lock)
            {
                return answer();
            }
        }

        internal static Room FindByToken(string token)
        {
            return s_Rooms.Values.FirstOrDefault(r => r.data["token"].GetValue<string>() == token) ?? throw new ArgumentException("no room with token " + token);
        }

        private static Room Find(HttpListenerRequest request) => FindByToken(request.QueryString["token"]);

        private static JsonNode Join(JsonNode body, HttpListenerRequest request)
        {
            var roomId = body["roomId"]?.GetValue<string>();
            var userId = body["userId"]?.GetValue<string>();
            lock (Lock)
            {
                if (roomId == null || !s_Rooms.TryGetValue(roomId, out var room))
                {
                    throw new ArgumentException("no room " + roomId);
                }
                if (room.password != body["password"]?.GetValue<string>())
                {
                    throw new ArgumentException("wrong password for room " + roomId);
                }
                if (string.IsNullOrEmpty(userId))
                {
                    throw new ArgumentException("no user");
                }
                if (!room.players.Contains(userId))
                {
                    Deliver(room, room.players, new JsonObject { ["type"] = "OtherPlayerJoinedRoom", ["senderId"] = userId });
                    room.players.Add(userId);
                }
                return room.data.DeepClone();
            }
        }

        private static JsonNode State(Room room)
        {
            return new JsonObject
            {
                ["players"] = new JsonArray(room.players.Select(p => (JsonNode)p).ToArray()),
                ["models"] = new JsonArray(room.models.Select(m => m.DeepClone()).ToArray())
            };
        }

        /// <summary>A message to "ALL" players of the room or to the "OTHERS" than its sender.</summary>
        private static JsonNode Send(Room room, JsonNode body)
        {
            var senderId = body["senderId"].GetValue<string>();
            var targets = body["targets"].GetValue<string>();
            if (targets != "ALL" && targets != "OTHERS")
            {
                throw new ArgumentException("unknown targets " + targets);
            }
            var receivers = room.players.Where(p => targets == "ALL" || p != senderId).ToList();
            Deliver(room, receivers, new JsonObject { ["type"] = body["type"].GetValue<string>(), ["senderId"] = senderId });
            return new JsonObject { ["delivered"] = receivers.Count };
        }

        private static void Deliver(Room room, IEnumerable<string> receivers, JsonObject message)
        {
            foreach (var receiver in receivers)
            {
                if (!room.inboxes.TryGetValue(receiver, out var inbox))
                {
                    room.inboxes[receiver] = inbox = new JsonArray();
                }
                inbox.Add(message.DeepClone());
            }
        }

        private static JsonNode Receive(Room room, string userId)
        {
            room.inboxes.Remove(userId ?? "", out var inbox);
            return new JsonObject { ["messages"] = inbox ?? new JsonArray() };
        }

        private static JsonNode AddModel(Room room, JsonObject model)
        {
            if (string.IsNullOrEmpty(model["url"]?.GetValue<string>()) || string.IsNullOrEmpty(model["modelControlOwner"]?.GetValue<string>()))
            {
                throw new ArgumentException("a model needs its url and owner");
            }
            var stored = model.DeepClone().AsObject();
            stored["id"] = ++s_LastModelId;
            room.models.Add(stored);
            return stored.DeepClone();
        }

        private static JsonNode RemoveModel(Room room, long id)
        {
            return new JsonObject { ["removed"] = room.models.RemoveAll(m => m["id"].GetValue<long>() == id) > 0 };
        }
    }
}
