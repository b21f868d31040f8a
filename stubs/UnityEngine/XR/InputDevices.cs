// Stand-in for UnityEngine.XR's device API: the device at an XR node (the head, a hand), its name,
// validity and features (userPresence). The devices are the host's (StandIn.VRDevices).
namespace UnityEngine.XR
{
    public enum XRNode
    {
        Head = 3,
        LeftHand = 4,
        RightHand = 5
    }

    public struct InputFeatureUsage<T>
    {
        public InputFeatureUsage(string usageName)
        {
            name = usageName;
        }

        public string name { get; }
    }

    public static class CommonUsages
    {
        public static InputFeatureUsage<bool> userPresence = new InputFeatureUsage<bool>("UserPresence");
    }

    public struct InputDevice
    {
        private readonly StandIn.VRDevices.Device m_Device;

        internal InputDevice(StandIn.VRDevices.Device device)
        {
            m_Device = device;
        }

        public bool isValid => m_Device != null && m_Device.connected;

        /// <summary>Null for a device that is not there.</summary>
        public string name => isValid ? m_Device.name : null;

        public bool TryGetFeatureValue(InputFeatureUsage<bool> usage, out bool value)
        {
            value = false;
            return isValid && m_Device.features.TryGetValue(usage.name, out value);
        }
    }

    public static class InputDevices
    {
        public static InputDevice GetDeviceAtXRNode(XRNode node) => new InputDevice(StandIn.VRDevices.DeviceAt(node));
    }
}
