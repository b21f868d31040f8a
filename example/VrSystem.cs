// The VR system's part of the start: places the VRSystem a scene would hold and hands the user's
// VR devices to the commands `press <action>`, `release <action>`, `value <action> <numbers>`,
// `wear <model>` and `takeoff` (actions by "Map/Action" name, e.g. LeftHand/TriggerPressed). After
// each action it prints what the OpenXR input manager reads for that action's button and hand.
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
        Commands["press"] = arg => PrintInput(arg, () => VRDevices.Press(arg));
        Commands["release"] = arg => PrintInput(arg, () => VRDevices.Release(arg));
        Commands["value"] = arg =>
        {
            var parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            PrintInput(parts[0], () => VRDevices.SetValue(parts[0], parts.Skip(1).Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray()));
        };
        Commands["wear"] = arg =>
        {
            VRDevices.Wear(arg);
            PrintHeadset();
        };
        Commands["takeoff"] = arg =>
        {
            VRDevices.TakeOff();
            PrintHeadset();
        };
    }

    private static void PrintHeadset()
    {
        var hmd = VRSystem.instance.HmdManager;
        Console.WriteLine($"[Example] headset worn: {hmd.IsWearingHeadset()}, model: {hmd.HeadsetDeviceType()}");
    }

    /// <summary>Works the action, runs the frame that reads it and prints what the input manager reads then.</summary>
    private static void PrintInput(string action, Action work)
    {
        work();
        Engine.Step();
        var input = VRSystem.instance.GetComponent<OpenXRInputManager>();
        if (action.StartsWith("EyeGaze/"))
        {
            Console.WriteLine($"[Example] eye gaze: position {input.GetEyeGazeEyeCenterPosition()}, direction {input.GetEyeGazeDirection()}");
            return;
        }
        var hand = action.StartsWith("LeftHand/") ? Hand.LEFT : Hand.RIGHT;
        var name = action.Substring(action.IndexOf('/') + 1);
        var button = name.StartsWith("Trigger") ? IControllerManager.ButtonId.TRIGGER
            : name.StartsWith("Grip") ? IControllerManager.ButtonId.GRIP
            : name.StartsWith("Primary2DAxis") ? IControllerManager.ButtonId.TOUCH_PAD
            : IControllerManager.ButtonId.APPLICATION_MENU;
        Console.WriteLine($"[Example] {hand} {button}: down {input.GetPressDown(button, hand)}, held {input.GetPress(button, hand)}, up {input.GetPressUp(button, hand)}, "
            + $"touch down/held/up {input.GetTouchDown(button, hand)}/{input.GetTouch(button, hand)}/{input.GetTouchUp(button, hand)}, "
            + $"touchpad axis {input.GetTouchPadAxis(hand)} direction {input.GetTouchPadDirection(hand)}, trigger {input.GetTriggerValue(hand)}");
    }
}
