using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// Base of the platform input managers: the button, touch, touchpad, trigger and eye gaze
    /// queries the rest of the app uses, and the per-frame hand-over of the controller managers.
    /// </summary>
    public abstract class IInputManager : MonoBehaviour
    {
        /// <summary>
        /// While set, the platform managers report every button, touch and trigger as released.
        /// </summary>
        public bool IsDisableInput { get; set; }

        /// <summary>
        /// Refreshes the devices, then hands on the controller managers VRSystem created; they are
        /// null until VRSystem has made them.
        /// </summary>
        protected virtual void Update()
        {
            UpdateVRDevices();

            if (VRSystem.instance != null)
            {
                SetPlatformControllerManagers(VRSystem.instance.LeftControllerManager, VRSystem.instance.RightControllerManager);
            }
        }

        protected abstract bool IsLeftControllerReady();
        protected abstract bool IsRightControllerReady();
        protected abstract void SetPlatformControllerManagers(IControllerManager leftControllerManager, IControllerManager rightControllerManager);
        protected abstract void UpdateVRDevices();

        public abstract Vector3 GetEyeGazeEyeCenterPosition();
        public abstract Vector3 GetEyeGazeDirection();
        public abstract bool GetPressDown(IControllerManager.ButtonId buttonId, Hand handId);
        public abstract bool GetPress(IControllerManager.ButtonId buttonId, Hand handId);
        public abstract bool GetPressUp(IControllerManager.ButtonId buttonId, Hand handId);
        public abstract bool GetTouchUp(IControllerManager.ButtonId buttonId, Hand handId);
        public abstract bool GetTouch(IControllerManager.ButtonId buttonId, Hand handId);
        public abstract bool GetTouchDown(IControllerManager.ButtonId buttonId, Hand handId);
        public abstract IControllerManager.TouchPadDirection GetTouchPadDirection(Hand handId);
        public abstract Vector2 GetTouchPadAxisWithoutPressCheck(Hand handId);
        public abstract Vector2 GetTouchPadAxis(Hand handId);
        public abstract float GetTriggerValue(Hand handId);
    }
}
