/*
 * Reports headset state for an OpenXR setup through Unity's XR input devices: whether the user is
 * wearing the headset, and which model is in use, read from the head device's name and then
 * cached. It also tracks the current head camera object by instance ID and reapplies the camera
 * enable setting only when that object changes. The front camera members do nothing, so the
 * texture getter returns null.
 */
using System;

using UnityEngine;

namespace CommonComponent
{
    public class OpenXRHmdManager : IHMDManager
    {
        /// <summary>
        /// Instance ID of the last head camera object seen; 0 means none, so the next non-null
        /// object always counts as a change.
        /// </summary>
        int hmdInstaceId = 0;

        public override bool IsWearingHeadset()
        {
            // Returns false both when no valid head device exists and when the device does not
            // report user presence, so an unsupported device reads as not worn.
            var head = UnityEngine.XR.InputDevices.GetDeviceAtXRNode(UnityEngine.XR.XRNode.Head);
            bool userPresence = false;
            if (head.isValid)
            {
                if(head.TryGetFeatureValue(UnityEngine.XR.CommonUsages.userPresence, out userPresence))
                {
                    return userPresence;
                }
            }
            return false;
        }

        public override void EnableFrontCamera()
        {
            // there is no current solution to record a camera.
        }

        public override void DisableFrontCamera()
        {
            // there is no current solution to record a camera.
        }

        public override void FadeoutFrontCameraRenderer(CallbackDefs.VoidDelegate inCb = null)
        {
            // there is no current solution to record a camera.
        }

        public override Texture GetFrontCamRenderTexture()
        {
            // there is no current solution to record a camera.
            return null;
        }

        protected override void UpdateHmdData(GameObject cameraHeadObj)
        {
            // Clearing the stored ID means an object that comes back after a null call, even the
            // same one, gets its enable state applied again.
            if (cameraHeadObj == null)
            {
                hmdInstaceId = 0;
                return;
            }

            // Comparing IDs keeps SetHeadCameraEnabled from running on every update; it fires once
            // per new head object.
            if (cameraHeadObj.GetInstanceID() != hmdInstaceId)
            {
                hmdInstaceId = cameraHeadObj.GetInstanceID();
                SetHeadCameraEnabled(IsAllowEnableCamera());
            }
        }

        protected override void UpdateHmdIndex()
        {
            
        }

        public override VRHeadSetDevice HeadsetDeviceType()
        {
            // NotDefined is the not-yet-detected marker: a failed detection leaves it in place, so
            // the next call tries again, while any found type is kept for later calls.
            if (headsetDevice == VRHeadSetDevice.NotDefined)
            {
                GetHeadSetDeviceType(out headsetDevice);
            }
            return headsetDevice;
        }

        bool GetHeadSetDeviceType(out VRHeadSetDevice result)
        {

            var head = UnityEngine.XR.InputDevices.GetDeviceAtXRNode(UnityEngine.XR.XRNode.Head);
            // The matching below is case-sensitive, so the model name has to contain these
            // substrings exactly as written. No head device has no name: it matches nothing.
            string modelNumber = head.name ?? string.Empty;
            Debug.Log("[OpenXRHmdManager] Device model number: " + modelNumber);
            string deviceSearchResult = string.Empty;
                
            if (modelNumber.Contains("vive 2.0") || modelNumber.Contains("vive_pro"))
                {
                    if (deviceSearchResult.Contains("lighthouse"))
                    {
                        result = VRHeadSetDevice.VivePro;
                        return true;
                    }
                }
                if (modelNumber.Contains("vive pro 2") && deviceSearchResult.Contains("lighthouse"))
                {
                    result = VRHeadSetDevice.VivePro2;
                    return true;
                }
                else if (modelNumber.Contains("vive") && deviceSearchResult.Contains("lighthouse"))
                {
                    result = VRHeadSetDevice.Vive;
                    return true;
                }
                else if (modelNumber.Contains("oculus"))
                {
                    result = VRHeadSetDevice.Oculus;
                    return true;
                }
                else if (modelNumber.Contains("vive_cosmos"))
                {
                    result = VRHeadSetDevice.Horus;
                    return true;
                }
                else if (modelNumber.Contains("index"))
                {
                    result = VRHeadSetDevice.Index;
                    return true;
                }
                else if (modelNumber.Contains("vive vbstreaming"))
                {
                    Debug.Log("[SteamVR2HmdManager] set RR Headset type as Sunrise");
                    result = VRHeadSetDevice.Sunrise;
                    return true;
                }
                else if (!String.IsNullOrEmpty(modelNumber))
                {
                    Debug.LogError("[SteamVR2HmdManager] got unknown headset model: " + modelNumber);
                    result = VRHeadSetDevice.Vive;
                    return true;
                }
            result = VRHeadSetDevice.NotDefined;
            return false;
        }
    }
}
