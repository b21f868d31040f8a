// Stand-in for UnityEngine.Time: advanced by StandIn.Engine.Step by a fixed step per frame.
namespace UnityEngine
{
    public static class Time
    {
        public static int frameCount { get; internal set; }
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime => deltaTime;
        public static float realtimeSinceStartup => time;
    }
}
