/*
 * These tests drive the VR system through the input manager, the controller managers and the HMD
 * manager, using simulated device actions and stepping the engine frame by frame. Button and touch
 * states are checked per frame and per hand. Touch-pad direction and axis, trigger values and eye
 * gaze are checked against the values they were given, and headset presence and naming against the
 * simulated head device.
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using StandIn;
using UnityEngine;
using UnityEngine.XR;
using Xunit;
using ButtonId = CommonComponent.IControllerManager.ButtonId;
using Direction = CommonComponent.IControllerManager.TouchPadDirection;

public class VrSystemTests
{
    private readonly IInputManager input;

    public VrSystemTests()
    {
        Host.Boot();
        // The input manager is read from the same GameObject as the VR system.
        input = new GameObject("VRSystem").AddComponent<VRSystem>().GetComponent<IInputManager>();
    }

    /// <summary>Holds the action for three frames, releases it, and reads the three states each frame.</summary>
    private static string HoldThreeFrames(string action, Func<bool> down, Func<bool> held, Func<bool> up)
    {
        var seen = new List<string>();
        // The action is pressed before the first frame and released before the fourth, so the five
        // frames cover down, held, held, up and idle.
        VRDevices.Press(action);
        for (int frame = 0; frame < 5; frame++)
        {
            if (frame == 3)
            {
                VRDevices.Release(action);
            }
            Engine.Step();
            // A frame's entry joins D, P and U for the states that are true, so an empty entry
            // means none of them is.
            seen.Add((down() ? "D" : "") + (held() ? "P" : "") + (up() ? "U" : ""));
        }
        return string.Join(",", seen);
    }

    [Theory]
    [InlineData("LeftHand/TriggerPressed", ButtonId.TRIGGER, Hand.LEFT, false)]
    [InlineData("RightHand/TriggerPressed", ButtonId.TRIGGER, Hand.RIGHT, false)]
    [InlineData("LeftHand/Menu", ButtonId.APPLICATION_MENU, Hand.LEFT, false)]
    [InlineData("RightHand/Menu", ButtonId.APPLICATION_MENU, Hand.RIGHT, false)]
    [InlineData("LeftHand/SecondaryButton", ButtonId.APPLICATION_MENU, Hand.LEFT, false)]
    [InlineData("RightHand/SecondaryButton", ButtonId.APPLICATION_MENU, Hand.RIGHT, false)]
    [InlineData("LeftHand/GripPressed", ButtonId.GRIP, Hand.LEFT, false)]
    [InlineData("RightHand/GripPressed", ButtonId.GRIP, Hand.RIGHT, false)]
    [InlineData("LeftHand/Primary2DAxisClick", ButtonId.TOUCH_PAD, Hand.LEFT, false)]
    [InlineData("RightHand/Primary2DAxisClick", ButtonId.TOUCH_PAD, Hand.RIGHT, false)]
    [InlineData("LeftHand/Primary2DAxisTouch", ButtonId.TOUCH_PAD, Hand.LEFT, true)]
    [InlineData("RightHand/Primary2DAxisTouch", ButtonId.TOUCH_PAD, Hand.RIGHT, true)]
    public void HeldControllerButtonGoesDownStaysPressedAndComesUp(string action, ButtonId button, Hand hand, bool touch)
    {
        Hand other = hand == Hand.LEFT ? Hand.RIGHT : Hand.LEFT;
        // Touch rows read the touch getters; all other rows read the press getters.
        string Hold(Hand h) => touch
            ? HoldThreeFrames(action, () => input.GetTouchDown(button, h), () => input.GetTouch(button, h), () => input.GetTouchUp(button, h))
            : HoldThreeFrames(action, () => input.GetPressDown(button, h), () => input.GetPress(button, h), () => input.GetPressUp(button, h));
        string states = Hold(hand);
        // The same hand's action is pressed again, but the other hand is read, to show the input
        // does not leak across hands.
        string otherHand = Hold(other);

        // On the down frame the button does not yet count as held.
        Assert.Equal("D,P,P,U,", states);
        Assert.Equal(",,,,", otherHand);
    }

    [Theory]
    [InlineData(0.6f, 0.3f, Direction.RIGHT)]
    [InlineData(0.3f, -0.6f, Direction.DOWN)]
    [InlineData(-0.5f, 0.5f, Direction.UP)]
    [InlineData(-0.6f, -0.3f, Direction.LEFT)]
    [InlineData(0.5f, 0f, Direction.NONE)]
    public void TouchPadDirectionComesFromTheAxisOnThePressDownFrame(float x, float y, Direction expected)
    {
        VRDevices.SetValue("RightHand/Primary2DAxis", x, y);
        VRDevices.Press("RightHand/Primary2DAxisClick");
        Engine.Step();
        // The direction is reported only on the press-down frame, while the axis still reads zero.
        // The rows show that (0.5, 0) gives NONE and that (-0.5, 0.5) counts as UP.
        Assert.Equal(expected, input.GetTouchPadDirection(Hand.RIGHT));
        Assert.Equal(Vector2.zero, input.GetTouchPadAxis(Hand.RIGHT));

        Engine.Step();
        // From the next frame on, the direction is NONE and the axis carries the value.
        Assert.Equal(Direction.NONE, input.GetTouchPadDirection(Hand.RIGHT));
        Assert.Equal(new Vector2(x, y), input.GetTouchPadAxis(Hand.RIGHT));
        Assert.Equal(Vector2.zero, input.GetTouchPadAxis(Hand.LEFT));
    }

    [Fact]
    public void TriggerValueFollowsTheValueAction()
    {
        VRDevices.SetValue("LeftHand/Trigger", 0.4f);
        Engine.Step();
        Assert.Equal(0.4f, input.GetTriggerValue(Hand.LEFT));
        Assert.Equal(0f, input.GetTriggerValue(Hand.RIGHT));

        VRDevices.SetValue("LeftHand/Trigger", 0.9f);
        VRDevices.SetValue("RightHand/Trigger", 0.2f);
        // Once the first frame has passed, trigger values follow the action without another step.
        Assert.Equal(0.9f, input.GetTriggerValue(Hand.LEFT));
        Assert.Equal(0.2f, input.GetTriggerValue(Hand.RIGHT));

        VRDevices.Release("LeftHand/Trigger");
        Assert.Equal(0f, input.GetTriggerValue(Hand.LEFT));
    }

    [Fact]
    public void EyeGazePassesThroughTheRigRootTransform()
    {
        Transform rig = VRSystem.instance.CameraRigRoot.transform;
        rig.position = new Vector3(1f, 0f, 2f);
        rig.rotation = Quaternion.Euler(0f, 90f, 0f);
        Quaternion eye = Quaternion.Euler(0f, 90f, 0f);
        VRDevices.SetValue("EyeGaze/Position", 0f, 1.5f, 0.5f);
        VRDevices.SetValue("EyeGaze/Rotation", eye.x, eye.y, eye.z, eye.w);
        Engine.Step();

        // Rotating the local eye position (0, 1.5, 0.5) by 90° about y gives (0.5, 1.5, 0), and
        // adding the rig position (1, 0, 2) gives (1.5, 1.5, 2).
        Assert.True((input.GetEyeGazeEyeCenterPosition() - new Vector3(1.5f, 1.5f, 2f)).magnitude < 1e-4f);
        // The eye's 90° turn plus the rig's 90° turn make 180°, so forward (0, 0, 1) becomes (0,
        // 0, -1).
        Assert.True((input.GetEyeGazeDirection() - new Vector3(0f, 0f, -1f)).magnitude < 1e-4f);
    }

    [Fact]
    public void DisabledInputAndReadyControllersWithInputOffReportNothing()
    {
        var left = (OpenXRControllerManager)VRSystem.instance.LeftControllerManager;
        var right = (OpenXRControllerManager)VRSystem.instance.RightControllerManager;
        VRDevices.Connect(XRNode.LeftHand, "left controller");
        left.InputEnabled = false;
        // The right controller is not connected, so its switch does not apply.
        right.InputEnabled = false;
        VRDevices.Press("LeftHand/TriggerPressed");
        VRDevices.Press("RightHand/TriggerPressed");
        VRDevices.SetValue("LeftHand/Trigger", 0.7f);
        VRDevices.SetValue("RightHand/Trigger", 0.7f);
        Engine.Step();

        Assert.False(input.GetPressDown(ButtonId.TRIGGER, Hand.LEFT));
        Assert.Equal(0f, input.GetTriggerValue(Hand.LEFT));
        Assert.True(input.GetPressDown(ButtonId.TRIGGER, Hand.RIGHT));
        Assert.Equal(0.7f, input.GetTriggerValue(Hand.RIGHT));

        Engine.Step();
        Assert.True(input.GetPress(ButtonId.TRIGGER, Hand.RIGHT));
        // IsDisableInput turns off all input at once, with no step needed.
        input.IsDisableInput = true;
        Assert.False(input.GetPress(ButtonId.TRIGGER, Hand.RIGHT));
        Assert.Equal(0f, input.GetTriggerValue(Hand.RIGHT));
    }

    [Fact]
    public void HeadsetIsWornOnlyWhileAValidHeadDeviceReportsUserPresence()
    {
        IHMDManager hmd = VRSystem.instance.HmdManager;
        Assert.False(hmd.IsWearingHeadset());
        VRDevices.Wear("oculus quest");
        Assert.True(hmd.IsWearingHeadset());
        VRDevices.TakeOff();
        Assert.False(hmd.IsWearingHeadset());
    }

    [Theory]
    [InlineData("oculus quest", VRHeadSetDevice.Oculus)]
    [InlineData("vive_cosmos", VRHeadSetDevice.Horus)]
    [InlineData("index", VRHeadSetDevice.Index)]
    [InlineData("vive vbstreaming", VRHeadSetDevice.Sunrise)]
    [InlineData("Valve Index", VRHeadSetDevice.Vive)]
    public void HeadsetModelIsNamedFromTheHeadDeviceOnceOneIsFound(string deviceName, VRHeadSetDevice expected)
    {
        IHMDManager hmd = VRSystem.instance.HmdManager;
        // Before any head device is found, the type is NotDefined.
        Assert.Equal(VRHeadSetDevice.NotDefined, hmd.HeadsetDeviceType());
        VRDevices.Wear(deviceName);
        Assert.Equal(expected, hmd.HeadsetDeviceType());
    }

    [Fact]
    public void NewHeadCameraObjectGetsItsEnabledStateOnce()
    {
        IHMDManager hmd = VRSystem.instance.HmdManager;
        Camera camera = hmd.CameraEyeObj.GetComponent<Camera>();
        Engine.Step();
        Assert.True(camera.enabled);

        VRSystem.instance.IsNonVRMode = true;
        Engine.Step();
        // Switching to non-VR mode does not change the camera of the existing head object.
        Assert.True(camera.enabled);

        GameObject head = hmd.CameraHeadObj;
        hmd.CameraHeadObj = null;
        Engine.Step();
        // Clearing the head object and setting it back makes it count as new, so on the next frame
        // the non-VR state is applied and the eye camera is disabled.
        hmd.CameraHeadObj = head;
        Engine.Step();
        Assert.False(camera.enabled);
    }
}
