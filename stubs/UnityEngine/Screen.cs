// Stand-in for UnityEngine.Screen: the size of the player's window, which the host sets
// (StandIn.Window).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => StandIn.Window.Width;

        public static int height => StandIn.Window.Height;
    }
}
