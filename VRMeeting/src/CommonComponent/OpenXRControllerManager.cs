using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// Controller manager of one hand on the OpenXR path. The input manager asks it whether its
    /// controller is ready and whether input from that hand is enabled.
    /// </summary>
    public class OpenXRControllerManager : IControllerManager
    {
        /// <summary>
        /// The hand this manager serves; VRSystem sets it when it creates the manager.
        /// </summary>
        public Hand hand = Hand.LEFT;

        /// <summary>
        /// When false, the input manager reports nothing for this hand while the controller is ready.
        /// </summary>
        public bool InputEnabled { get; set; } = true;

        /// <summary>
        /// Ready while the controller of this hand is connected, i.e. a valid XR device sits at the
        /// hand's node.
        /// </summary>
        public bool IsReady()
        {
            var node = (hand == Hand.LEFT) ? UnityEngine.XR.XRNode.LeftHand : UnityEngine.XR.XRNode.RightHand;
            return UnityEngine.XR.InputDevices.GetDeviceAtXRNode(node).isValid;
        }
    }
}
