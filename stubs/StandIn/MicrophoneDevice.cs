// Part of the host control: the microphone a user speaks into (UnityEngine.Microphone records it).
// Speech is not synthesised: Say makes a sound that carries the words in a form only this device and
// the AI service stand-in (stubs/Backend/AssistantRoutes.cs, which stands in for speech recognition)
// share: each UTF-8 byte of the words is CharSeconds of a constant level, 0.2 + 0.75 * byte / 255,
// its sign alternating from byte to byte; before and after it the device is silent. Boot resets it.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace StandIn
{
    public static class MicrophoneDevice
    {
        public const double CharSeconds = 0.06;

        private static readonly List<(double start, byte[] bytes)> s_Speech = new List<(double, byte[])>();

        internal static void Reset() => s_Speech.Clear();

        /// <summary>Speaks the words from now on (after what is still being said).</summary>
        public static void Say(string words)
        {
            double start = Time.time;
            if (s_Speech.Count > 0)
            {
                var last = s_Speech[s_Speech.Count - 1];
                start = Math.Max(start, last.start + last.bytes.Length * CharSeconds);
            }
            s_Speech.Add((start, Encoding.UTF8.GetBytes(words)));
        }

        /// <summary>The sound at the given time.</summary>
        internal static float SampleAt(double time)
        {
            foreach (var (start, bytes) in s_Speech)
            {
                int i = (int)Math.Floor((time - start) / CharSeconds);
                if (i >= 0 && i < bytes.Length)
                {
                    return (i % 2 == 0 ? 1f : -1f) * (0.2f + 0.75f * bytes[i] / 255f);
                }
            }
            return 0f;
        }

        /// <summary>The byte that a level (the magnitude of a byte's samples) carries.</summary>
        internal static byte ByteOfLevel(double level) => (byte)Math.Clamp(Math.Round((level - 0.2) / 0.75 * 255), 0, 255);
    }
}
