// Stand-in for the Unity.Mathematics package: float2, float2x2 (columns c0, c1) and math, as the
// products call them.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float2
    {
        public float x;
        public float y;

        public float2(float x, float y) { this.x = x; this.y = y; }

        public static float2 operator /(float2 a, float b) => new float2(a.x / b, a.y / b);
    }

    [Serializable]
    public struct float2x2
    {
        public float2 c0;
        public float2 c1;

        /// <summary>Columns c0 = (c0x, c0y) and c1 = (c1x, c1y), as the products' callers state.</summary>
        public float2x2(float c0x, float c0y, float c1x, float c1y)
        {
            c0 = new float2(c0x, c0y);
            c1 = new float2(c1x, c1y);
        }
    }

    public static class math
    {
        public const float PI = 3.14159265358979323846f;

        public static float acos(float x) => (float)Math.Acos(x);

        public static float length(float2 x) => (float)Math.Sqrt(x.x * x.x + x.y * x.y);
    }
}
