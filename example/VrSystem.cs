// The VR system's part of the start: places the VRSystem a scene would hold and hands the user's
// VR devices to the commands `press <action>`, `release <action>`, `value <action> <numbers>` and
// `wear <model>` (actions by "Map/Action" name, e.g. LeftHand/TriggerPressed).
using System;
using System.Globalization;
using System.Linq;
using CommonComponent;
using StandIn;
using UnityEngine;

public static partial class Program
{
    private static void SetupVrSystem()
    {
        new GameObject("VRSystem").AddComponent<VRSystem>();
        Commands["press"] = arg => VRDevices.Press(arg);
        Commands["release"] = arg => VRDevices.Release(arg);
        Commands["value"] = arg =>
        {
            var parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            VRDevices.SetValue(parts[0], parts.Skip(1).Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray());
        };
        Commands["wear"] = arg =>
        {
            VRDevices.Wear(arg);
            var hmd = VRSystem.instance.HmdManager;
            Console.WriteLine($"[Example] headset worn: {hmd.IsWearingHeadset()}, model: {hmd.HeadsetDeviceType()}");
        };
    }
}
