// Stand-in for the VR devices a user holds (the host's part): the headset and controllers that
// UnityEngine.XR.InputDevices reports, and the OpenXR input actions, pressed, released and moved by
// their "Map/Action" name. Boot resets them.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.XR;

namespace StandIn
{
    public static class VRDevices
    {
        internal sealed class Device
        {
            public string name;
            public bool connected = true;
            public readonly Dictionary<string, bool> features = new Dictionary<string, bool>();
        }

        private static readonly Dictionary<XRNode, Device> s_Devices = new Dictionary<XRNode, Device>();
        private static readonly Dictionary<string, InputAction> s_Actions = new Dictionary<string, InputAction>();

        internal static void Reset()
        {
            s_Devices.Clear();
            s_Actions.Clear();
        }

        internal static Device DeviceAt(XRNode node) => s_Devices.TryGetValue(node, out var device) ? device : null;

        internal static InputAction Action(string path)
        {
            if (!s_Actions.TryGetValue(path, out var action))
            {
                s_Actions[path] = action = new InputAction(path.Substring(path.LastIndexOf('/') + 1));
            }
            return action;
        }

        /// <summary>Puts on a headset: the head device of that model appears and reports the user present.</summary>
        public static void Wear(string model)
        {
            Connect(XRNode.Head, model);
            s_Devices[XRNode.Head].features[CommonUsages.userPresence.name] = true;
        }

        /// <summary>Takes the headset off: it stays connected and reports no user present.</summary>
        public static void TakeOff()
        {
            s_Devices[XRNode.Head].features[CommonUsages.userPresence.name] = false;
        }

        /// <summary>Connects a device (e.g. a controller) of the given name at a node.</summary>
        public static void Connect(XRNode node, string name)
        {
            if (s_Devices.TryGetValue(node, out var old))
            {
                old.connected = false;
            }
            s_Devices[node] = new Device { name = name };
        }

        public static void Press(string action) => SetValue(action, 1f);

        public static void Release(string action) => SetValue(action, 0f);

        /// <summary>Moves an action's control to a value: one number (button, trigger) or the components of a vector or quaternion.</summary>
        public static void SetValue(string action, params float[] values)
        {
            if (s_Actions.TryGetValue(action, out var a))
            {
                a.SetValue(values);
            }
            else
            {
                Debug.LogWarning("[VRDevices] no input action named " + action + " (known: " + string.Join(", ", s_Actions.Keys) + ")");
            }
        }
    }
}
