// Stand-in for UnityEngine.Application: the platform is chosen by the host (StandIn.Engine.Platform).
namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform => StandIn.Engine.Platform;

        public static bool isPlaying => StandIn.Engine.IsBooted;

        /// <summary>Where the app keeps its files between runs; the host chooses it (StandIn.Engine.PersistentDataPath).</summary>
        public static string persistentDataPath => StandIn.Engine.PersistentDataPath;

        /// <summary>The first content root's Assets folder (its ProjectSettings/ lies beside it).</summary>
        public static string dataPath => System.IO.Path.Combine(StandIn.Engine.ContentRoots[0], "Assets");

        /// <summary>Hands the URL to the system (the host records it in StandIn.Engine.OpenedUrls).</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("[Application][OpenURL] " + url);
            StandIn.Engine.OpenedUrls.Add(url);
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }
}
