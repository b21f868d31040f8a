// Part of the host control: the user's desktop, one device for every capture library. The device is
// the win32 stand-in (stubs/win32, user32.dll.so and gdi32.dll.so): monitors, a cursor, a pixel
// pattern per monitor and the mouse events it received. Its monitors come from the setting
// <product>/ProjectSettings/Desktop.json ({ "monitors": [ [x, y, width, height], ... ] }, the first is
// the primary one at 0, 0), loaded at Boot; the host may plug monitors in and out with SetMonitors.
// The uWindowCapture and mcDesktopCapture stand-ins ask the device through this class.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using UnityEngine;

namespace StandIn
{
    public static class Desktop
    {
        [DllImport("user32.dll")]
        private static extern void standin_set_monitors(int count, int[] rects, int reset);

        [DllImport("user32.dll")]
        private static extern int standin_get_monitor(int index, int[] rect);

        [DllImport("user32.dll")]
        private static extern int standin_get_event(int index, int[] ev);

        [DllImport("user32.dll")]
        private static extern void standin_read_row(int x, int y, int width, uint[] bgra);

        [DllImport("user32.dll")]
        private static extern int GetCursorPos(out Vector2Int point);

        internal static void Reset()
        {
            var file = Engine.ContentRoots.Select(root => Path.Combine(root, "ProjectSettings", "Desktop.json")).FirstOrDefault(File.Exists);
            if (file != null)
            {
                var rects = JsonNode.Parse(File.ReadAllText(file))["monitors"].AsArray().SelectMany(m => m.AsArray().Select(v => v.GetValue<int>())).ToArray();
                standin_set_monitors(rects.Length / 4, rects, 1);
            }
        }

        /// <summary>Plugs in and out: the monitors become these (x, y, width, height), the first the primary one.</summary>
        public static void SetMonitors(params (int x, int y, int width, int height)[] monitors)
        {
            standin_set_monitors(monitors.Length, monitors.SelectMany(m => new[] { m.x, m.y, m.width, m.height }).ToArray(), 0);
        }

        public static List<(int x, int y, int width, int height)> Monitors
        {
            get
            {
                var result = new List<(int, int, int, int)>();
                var r = new int[4];
                while (standin_get_monitor(result.Count, r) != 0)
                {
                    result.Add((r[0], r[1], r[2] - r[0], r[3] - r[1]));
                }
                return result;
            }
        }

        public static Vector2Int Cursor
        {
            get
            {
                GetCursorPos(out var point);
                return point;
            }
        }

        /// <summary>The mouse events received, e.g. "LeftDown at (10, 20)", "Wheel -120 at (10, 20)".</summary>
        public static List<string> Events
        {
            get
            {
                var result = new List<string>();
                var e = new int[4];
                var names = new Dictionary<int, string> { [0x2] = "LeftDown", [0x4] = "LeftUp", [0x8] = "RightDown", [0x10] = "RightUp", [0x800] = "Wheel" };
                while (standin_get_event(result.Count, e) != 0)
                {
                    var name = string.Join("+", names.Where(n => (e[0] & n.Key) != 0).Select(n => n.Key == 0x800 ? "Wheel " + e[1] : n.Value));
                    result.Add($"{name} at ({e[2]}, {e[3]})");
                }
                return result;
            }
        }

        /// <summary>The desktop's pixels in a rectangle, row 0 at the top.</summary>
        private static void ReadPixels(int x, int y, int width, int height, Color32[] into)
        {
            var row = new uint[width];
            for (int j = 0; j < height; j++)
            {
                standin_read_row(x, y + j, width, row);
                for (int i = 0; i < width; i++)
                {
                    uint v = row[i];
                    into[j * width + i] = new Color32((byte)(v >> 16), (byte)(v >> 8), (byte)v, (byte)(v >> 24));
                }
            }
        }

        /// <summary>Captures a rectangle of the desktop into the texture (a new one when it is missing or of another size).</summary>
        public static Texture2D Capture(Texture2D texture, int x, int y, int width, int height)
        {
            if (texture == null || texture.width != width || texture.height != height)
            {
                texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            }
            var pixels = new Color32[width * height];
            ReadPixels(x, y, width, height, pixels);
            texture.SetPixels32(pixels);
            texture.Apply();
            return texture;
        }

        public static Color32 PixelAt(int x, int y)
        {
            var pixel = new Color32[1];
            ReadPixels(x, y, 1, 1, pixel);
            return pixel[0];
        }
    }
}
