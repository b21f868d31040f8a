// Stand-in for mcDesktopCapture's DisplayProperty: a display's id and size.
namespace mcDesktopCapture
{
    public struct DisplayProperty
    {
        public int id;
        public int width;
        public int height;

        public DisplayProperty(int id, int width, int height) { this.id = id; this.width = width; this.height = height; }
    }
}
