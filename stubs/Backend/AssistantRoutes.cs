// Part of the server stand-in: the AI assistant service. An AI is not rebuilt: the answer is built
// from the question and the conversation so far, which the client sends with it (the history of
// each AI solution is the client's). Nor is speech recognition: it also stands in for it, and a
// spoken question (a WAV recording of 16-bit mono PCM) is read back into words in the form that the
// microphone stand-in (stubs/StandIn/MicrophoneDevice.cs) gives them, and only that form; the words
// heard come back with the answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using StandIn;

namespace Backend
{
    public static class AssistantRoutes
    {
        public static void Register(JsonNode settings)
        {
            Server.Map("POST", "/assistant/chat", (body, request) =>
            {
                var recording = body?["recording"]?.GetValue<string>();
                var question = (string.IsNullOrEmpty(recording) ? body?["question"]?.GetValue<string>() : Recognise(Convert.FromBase64String(recording)))?.Trim();
                if (string.IsNullOrEmpty(question))
                {
                    throw new ArgumentException("no question");
                }
                var history = body["history"]?.AsArray() ?? new JsonArray();
                int turn = 1 + history.Count(m => m?["role"]?.GetValue<string>() == "user");
                return new JsonObject
                {
                    ["question"] = question,
                    ["reply"] = $"You asked me \"{question}\" (question {turn} to {body["solution"]?.GetValue<string>()})."
                };
            });
        }

        /// <summary>The words of a recording: each run of loud samples of one sign is one byte of them.</summary>
        private static string Recognise(byte[] wav)
        {
            if (wav.Length < 44 || Encoding.ASCII.GetString(wav, 0, 4) != "RIFF" || Encoding.ASCII.GetString(wav, 8, 8) != "WAVEfmt "
                || BitConverter.ToInt16(wav, 20) != 1 || BitConverter.ToInt16(wav, 22) != 1 || BitConverter.ToInt16(wav, 34) != 16
                || Encoding.ASCII.GetString(wav, 36, 4) != "data")
            {
                throw new ArgumentException("the recording is not a WAV file of 16-bit mono PCM");
            }
            var bytes = new List<byte>();
            int sign = 0, count = 0;
            double sum = 0;
            for (int i = 44; i + 1 < wav.Length; i += 2)
            {
                double sample = BitConverter.ToInt16(wav, i) / 32767.0;
                int s = Math.Abs(sample) < 0.1 ? 0 : Math.Sign(sample);
                if (s != sign && count > 0)
                {
                    bytes.Add(MicrophoneDevice.ByteOfLevel(sum / count));
                    sum = count = 0;
                }
                sign = s;
                if (s != 0)
                {
                    sum += Math.Abs(sample);
                    count++;
                }
            }
            if (count > 0)
            {
                bytes.Add(MicrophoneDevice.ByteOfLevel(sum / count));
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }
    }
}
