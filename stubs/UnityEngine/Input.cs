// Stand-in for UnityEngine.Input and KeyCode: a key the host presses (StandIn.Keyboard.Press) is
// down during the next frame.
namespace UnityEngine
{
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => StandIn.Keyboard.IsDown(key);
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        F = 102,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }
}
