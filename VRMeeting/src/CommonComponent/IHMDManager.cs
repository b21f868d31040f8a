using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// Base of the platform headset managers. It holds the rig's head and eye camera objects and
    /// passes the head object to UpdateHmdData every frame.
    /// </summary>
    public abstract class IHMDManager : MonoBehaviour
    {
        /// <summary>
        /// The tracked head of the camera rig; its Camera sits on the eye object below it.
        /// </summary>
        public GameObject CameraHeadObj { get; set; }
        public GameObject CameraEyeObj { get; set; }

        /// <summary>
        /// The headset model once it is identified; NotDefined until then.
        /// </summary>
        protected VRHeadSetDevice headsetDevice = VRHeadSetDevice.NotDefined;

        protected virtual void Update()
        {
            UpdateHmdIndex();
            UpdateHmdData(CameraHeadObj);
        }

        /// <summary>
        /// The head camera renders only in VR mode; the non-VR mode views the room through its 2D
        /// canvas camera.
        /// </summary>
        protected bool IsAllowEnableCamera()
        {
            return !VRSystem.instance.IsNonVRMode;
        }

        protected void SetHeadCameraEnabled(bool isEnabled)
        {
            CameraHeadObj.GetComponentInChildren<Camera>(true).enabled = isEnabled;
            Debug.Log("[IHMDManager][SetHeadCameraEnabled] " + isEnabled);
        }

        public abstract bool IsWearingHeadset();
        public abstract void EnableFrontCamera();
        public abstract void DisableFrontCamera();
        public abstract void FadeoutFrontCameraRenderer(CallbackDefs.VoidDelegate inCb = null);
        public abstract Texture GetFrontCamRenderTexture();
        public abstract VRHeadSetDevice HeadsetDeviceType();
        protected abstract void UpdateHmdData(GameObject cameraHeadObj);
        protected abstract void UpdateHmdIndex();
    }
}
