// Test helper: does the host's part (boots the engine stand-in with both products' content).
using System;
using System.IO;
using System.Linq;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Host
{
    public static readonly string RepoRoot = FindRoot();

    private static string FindRoot()
    {
        var dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "VRMeeting")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        return dir;
    }

    public static void Boot()
    {
        Engine.Boot(Path.Combine(RepoRoot, "VRMeeting"), Path.Combine(RepoRoot, "Valsafen"));
    }

    /// <summary>Starts the server stand-in at the meeting app's Server.json (once per process).</summary>
    public static void StartServer() => Backend.Server.Start(Path.Combine(RepoRoot, "VRMeeting/ProjectSettings/Server.json"));

    public static int LogCount(string text) => Engine.Log.Count(l => l.message.Contains(text));
}
