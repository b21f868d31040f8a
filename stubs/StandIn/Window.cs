// Part of the host control: the window the player runs in; its size is what Screen reports.
namespace StandIn
{
    public static class Window
    {
        public static int Width { get; private set; } = 1920;

        public static int Height { get; private set; } = 1080;

        public static void Resize(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }
}
