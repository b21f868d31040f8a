// Stand-in for the Unity.Mathematics package: float2, float2x2 (columns c0, c1; its four-number
// constructor takes them row by row, as the package's does) and math, as the products
// call them.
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

        /// <summary>Row by row, as the package takes them: c0 = (m00, m10) and c1 = (m01, m11).</summary>
        public float2x2(float m00, float m01, float m10, float m11)
        {
            c0 = new float2(m00, m10);
            c1 = new float2(m01, m11);
        }
    }

    public static class math
    {
        public const float PI = 3.14159265358979323846f;

        public static float acos(float x) => (float)Math.Acos(x);

        public static float length(float2 x) => (float)Math.Sqrt(x.x * x.x + x.y * x.y);
    }
}
