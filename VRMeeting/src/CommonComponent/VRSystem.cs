using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// Starts the VR side of the app: on Awake it builds the camera rig and adds the OpenXR headset,
    /// input and controller managers. Other code reaches them through VRSystem.instance.
    /// </summary>
    public class VRSystem : MonoBehaviour
    {
        public static VRSystem instance = null;

        /// <summary>
        /// Set for the desktop mode, where 2D canvases and their camera replace the headset view.
        /// </summary>
        public bool IsNonVRMode = false;

        public GameObject CameraRigRoot { get; private set; }
        public IHMDManager HmdManager { get; private set; }
        public IControllerManager LeftControllerManager { get; private set; }
        public IControllerManager RightControllerManager { get; private set; }

        private void Awake()
        {
            instance = this;

            CameraRigRoot = new GameObject("CameraRig");
            CameraRigRoot.transform.SetParent(transform, false);
            GameObject cameraHeadObj = new GameObject("Camera (head)");
            cameraHeadObj.transform.SetParent(CameraRigRoot.transform, false);
            GameObject cameraEyeObj = new GameObject("Camera (eye)");
            cameraEyeObj.tag = "MainCamera";
            cameraEyeObj.transform.SetParent(cameraHeadObj.transform, false);
            cameraEyeObj.AddComponent<Camera>();

            HmdManager = gameObject.AddComponent<OpenXRHmdManager>();
            HmdManager.CameraHeadObj = cameraHeadObj;
            HmdManager.CameraEyeObj = cameraEyeObj;

            gameObject.AddComponent<OpenXRInputManager>();
            LeftControllerManager = CreateControllerManager("Controller (left)", Hand.LEFT);
            RightControllerManager = CreateControllerManager("Controller (right)", Hand.RIGHT);
            Debug.Log("[VRSystem][Awake] camera rig and OpenXR managers created, IsNonVRMode: " + IsNonVRMode);
        }

        private IControllerManager CreateControllerManager(string objName, Hand hand)
        {
            GameObject controllerObj = new GameObject(objName);
            controllerObj.transform.SetParent(CameraRigRoot.transform, false);
            OpenXRControllerManager controllerManager = controllerObj.AddComponent<OpenXRControllerManager>();
            controllerManager.hand = hand;
            return controllerManager;
        }
    }
}
