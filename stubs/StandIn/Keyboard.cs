// Part of the host control: the keyboard a user would press. A pressed key is down during the next
// frame (Input.GetKeyDown), as Unity reports a key press once; typed text goes into the focused input
// field.
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    public static class Keyboard
    {
        private static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static int s_DownFrame = -1;

        public static void Press(KeyCode key) => s_Pressed.Add(key);

        /// <summary>Types text into the focused input field; false when none is focused.</summary>
        public static bool Type(string text) => TMPro.TMP_InputField.TypeIntoFocused(text);

        internal static bool IsDown(KeyCode key)
        {
            if (s_DownFrame != Time.frameCount)
            {
                // The keys pressed since the last frame that read the keyboard are this frame's.
                s_DownFrame = Time.frameCount;
                s_Down.Clear();
                s_Down.UnionWith(s_Pressed);
                s_Pressed.Clear();
            }
            return s_Down.Contains(key);
        }
    }
}
