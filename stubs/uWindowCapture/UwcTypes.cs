// Stand-in for uWindowCapture's small types: capture priority and mode, and a desktop point.
namespace uWindowCapture
{
    public enum CapturePriority
    {
        High = 0,
        Middle = 1,
        Low = 2
    }

    public enum CaptureMode
    {
        BitBlt = 1,
        WindowsGraphicsCapture = 2
    }

    public struct Point
    {
        public int x;
        public int y;

        public Point(int x, int y) { this.x = x; this.y = y; }
    }
}
