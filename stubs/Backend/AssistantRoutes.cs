// Part of the server stand-in: the AI assistant service. An AI is not rebuilt: the answer is built
// from the question and the conversation so far, which the client sends with it (the history of
// each AI solution is the client's).
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace Backend
{
    public static class AssistantRoutes
    {
        public static void Register(JsonNode settings)
        {
            Server.Map("POST", "/assistant/chat", (body, request) =>
            {
                var question = body?["question"]?.GetValue<string>()?.Trim();
                if (string.IsNullOrEmpty(question))
                {
                    throw new ArgumentException("no question");
                }
                var history = body["history"]?.AsArray() ?? new JsonArray();
                int turn = 1 + history.Count(m => m?["role"]?.GetValue<string>() == "user");
                return new JsonObject
                {
                    ["reply"] = $"You asked me \"{question}\" (question {turn} to {body["solution"]?.GetValue<string>()})."
                };
            });
        }
    }
}
