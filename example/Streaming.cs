// The streaming part of the start: a camera, a StreamController and a StreamingModel streaming the
// sample XRG model (or the XRG URL or file given on the command line), with a StreamingModelDebugger
// whose statistics are printed once the model has loaded. "camera x y z" moves the camera.
using System;
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
    private static void SetupStreaming(string[] args)
    {
        var source = args.Length > 0 ? args[0] : Path.Combine(FindRoot(), "example", "sample.gltf");
        var url = File.Exists(source) ? new Uri(Path.GetFullPath(source)).AbsoluteUri : source;

        var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -3);
        var controller = new GameObject("StreamController").AddComponent<StreamController>();
        controller.streamControllerMonobehaviourConfiguration.viewerCamera = camera;
        var model = new GameObject("StreamingModel").AddComponent<StreamingModel>();
        model.streamController = controller;
        model.sourceUrl = url;
        bool failed = false;
        model.SetLoadFailedCallback(e => failed = true);
        var statistics = new GameObject("Statistics").AddComponent<Text>();
        var debugger = model.gameObject.AddComponent<StreamingModelDebugger>();
        debugger.model = model;
        debugger.streamController = controller;
        debugger.textElementToUpdate = statistics;

        Engine.RunUntil(() => failed || statistics.text.Length > 0, 300);
        Console.WriteLine("[Example][Streaming] " + url + "\n" + statistics.text);
        Commands["camera"] = arg =>
        {
            var p = Array.ConvertAll(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries), float.Parse);
            camera.transform.position = new Vector3(p[0], p[1], p[2]);
            Engine.Step();
            Console.WriteLine(statistics.text);
        };
    }
}
