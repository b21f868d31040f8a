// Stand-in for UnityEngine.Rendering.GraphicsDeviceType: the graphics APIs a host may choose.
namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType
    {
        Direct3D11 = 2,
        Metal = 16,
        Direct3D12 = 18
    }
}
