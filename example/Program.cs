// The start: does the host's part. Boots the engine stand-in with both products' content, places
// the objects a scene would hold, then runs frames; each stdin line is one user action handed to a
// device. The Debug log is printed.
using System;
using System.Collections.Generic;
using System.IO;
using StandIn;

public static partial class Program
{
    private static readonly Dictionary<string, Action<string>> Commands = new Dictionary<string, Action<string>>
    {
        ["frames"] = arg => Engine.RunUntil(() => false, int.Parse(arg)),
    };

    public static void Main(string[] args)
    {
        var root = FindRoot();
        Engine.EchoLog = true;
        Engine.Boot(Path.Combine(root, "VRMeeting"), Path.Combine(root, "Valsafen"));
        Backend.Server.Start(Path.Combine(root, "VRMeeting", "ProjectSettings", "Server.json"));
        SetupVrSystem();
        SetupAssistant();
        SetupWebView();
        SetupDesktop();
        Engine.Step();
        SetupStreaming(args);
        SetupModels();
        SetupCustomScene();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0)
            {
                continue;
            }
            var space = line.IndexOf(' ');
            var name = space < 0 ? line : line.Substring(0, space);
            var arg = space < 0 ? "" : line.Substring(space + 1);
            if (Commands.TryGetValue(name, out var command))
            {
                command(arg);
            }
            else
            {
                Console.WriteLine("unknown action: " + name + " (known: " + string.Join(", ", Commands.Keys) + ")");
            }
            Engine.Step();
        }
        Console.WriteLine($"[Example] {UnityEngine.Time.frameCount} frames run");
    }

    private static string FindRoot()
    {
        var dir = AppContext.BaseDirectory;
        while (dir != null && !Directory.Exists(Path.Combine(dir, "VRMeeting")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        return dir ?? Directory.GetCurrentDirectory();
    }
}
