// Stand-in for UnityEngine.SystemInfo: the graphics device is the one the host chose
// (StandIn.Engine.GraphicsDevice).
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static Rendering.GraphicsDeviceType graphicsDeviceType => StandIn.Engine.GraphicsDevice;
    }
}
