/*
 * Reads controller buttons, touchpad axes, trigger values and eye pose through Unity Input System
 * actions whose references come from a resource asset. Awake copies those references into fields,
 * OnEnable hooks the started, performed and canceled callbacks of each assigned action, and
 * OnDisable unhooks the same handlers. The callbacks only write raw performed flags, axis values
 * and eye pose fields. Once per Update, each flag is compared with its copy from the previous
 * frame to produce one-frame Down and Up states and a held Press state. Every Get query first
 * applies the global disable flag and a per-hand gate, then maps the button id to the stored
 * state, merging the secondary button into the application menu.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace CommonComponent
{
    /// <summary>
    /// Input manager backed by OpenXR actions. Action callbacks store the raw flags and values, and
    /// Update turns them into per-frame Down, Press and Up states that the shared input layer
    /// queries.
    /// </summary>
    public class OpenXRInputManager : IInputManager
    {
        /// <summary>
        /// Holds the action references that every Init method copies from. It is assigned once in
        /// Awake and must be non-null before the Init calls, because each of them reads its fields
        /// directly.
        /// </summary>
        OpenXRInputActionResources inputActionResources = null;

        /// <summary>
        /// Set only through SetPlatformControllerManagers and null until then. The ready checks
        /// treat null as not ready, which lets all raw button state for that hand pass through the
        /// per-hand gate.
        /// </summary>
        OpenXRControllerManager openxrLeftControllerManager = null;
        /// <summary>
        /// Right-hand counterpart of the field above, with the same null and readiness rules.
        /// </summary>
        OpenXRControllerManager openxrRightControllerManager = null;

        #region Eye Gaze
        /// <summary>
        /// Action that supplies the eye position as a Vector3 relative to the camera rig. Its value
        /// is read in UpdateEyePositionValue.
        /// </summary>
        InputActionReference eyeGazeEyePositionActionReference = null;
        /// <summary>
        /// Action that supplies the eye rotation as a Quaternion relative to the camera rig. Its
        /// value is read in UpdateEyeRotationValue.
        /// </summary>
        InputActionReference eyeGazeEyeRotationActionReference = null;

        /// <summary>
        /// World-space eye position, written by the position callback after the rig transform is
        /// applied. It stays at the zero vector until the first callback arrives.
        /// </summary>
        Vector3 eyePosition;
        /// <summary>
        /// Starts as identity so the helper object has a valid rotation before any rotation
        /// callback. Until then the gaze direction is the world forward (0, 0, 1).
        /// </summary>
        Quaternion eyeRotation = Quaternion.identity;
        /// <summary>
        /// Cached unit forward vector of the helper object, recomputed at the start of each Update.
        /// It reads as the zero vector until the first Update has run.
        /// </summary>
        Vector3 eyeGazeDirection;

        /// <summary>
        /// Helper child object whose transform turns the stored eye pose into a forward direction.
        /// It is created once in InitEyeGazeActionReference and is not read for anything else.
        /// </summary>
        GameObject eyeCenterObj;
        #endregion

        #region Grip
        /// <summary>
        /// Copied from the resource asset in InitGripActionReference. These references are used
        /// only to add and remove the three phase callbacks.
        /// </summary>
        InputActionReference leftGripPressActionReference = null;
        InputActionReference rightGripPressActionReference = null;
        /// <summary>
        /// The six states below are outputs of UpdateGripState and inputs to the Get methods. No
        /// callback writes them, so they change only once per Update.
        /// </summary>
        bool leftGripPressDown = false;
        bool rightGripPressDown = false;
        bool leftGripPress = false;
        bool rightGripPress = false;
        bool leftGripPressUp = false;
        bool rightGripPressUp = false;

        /// <summary>
        /// Raw flags written by the grip callbacks, possibly several times between two Updates.
        /// Only the value present when Update runs counts. A press and a release that both land
        /// before the same Update leave the flag false and produce neither Down nor Up.
        /// </summary>
        bool isLeftGripPressPerformed = false;
        bool isRightGripPressPerformed = false;
        /// <summary>
        /// Copies of the raw flags from the previous Update, written only at the end of
        /// UpdateGripState. Comparing them with the current flags is what yields the edges.
        /// </summary>
        bool isPreLeftGripPressPerformed = false;
        bool isPreRightGripPressPerformed = false;
        #endregion

        #region Menu
        /// <summary>
        /// Menu press actions for each hand, copied from the asset in InitMenuActionReference.
        /// </summary>
        InputActionReference leftMenuPressActionReference = null;
        InputActionReference rightMenuPressActionReference = null;
        /// <summary>
        /// Edge and held states for the menu button. The Get methods OR each of them with the
        /// matching secondary button state before returning.
        /// </summary>
        bool leftMenuPressDown = false;
        bool rightMenuPressDown = false;
        bool leftMenuPress = false;
        bool rightMenuPress = false;
        bool leftMenuPressUp = false;
        bool rightMenuPressUp = false;

        /// <summary>
        /// Raw menu flags from the callbacks. They are true only while the action is in its
        /// performed phase.
        /// </summary>
        bool isLeftMenuPressPerformed = false;
        bool isRightMenuPressPerformed = false;
        /// <summary>
        /// Menu flags from the previous Update, updated as the last step of UpdateMenuState.
        /// </summary>
        bool isPreLeftMenuPressPerformed = false;
        bool isPreRightMenuPressPerformed = false;
        #endregion

        #region Secondary
        /// <summary>
        /// Secondary button actions for each hand, copied from the asset in
        /// InitSecondaryActionReference.
        /// </summary>
        InputActionReference leftSecondaryButtonActionReference = null;
        InputActionReference rightSecondaryButtonActionReference = null;
        /// <summary>
        /// Secondary button states. No query reads them on their own; they only contribute to the
        /// APPLICATION_MENU results.
        /// </summary>
        bool leftSecondaryButtonDown = false;
        bool rightSecondaryButtonDown = false;
        bool leftSecondaryButton = false;
        bool rightSecondaryButton = false;
        bool leftSecondaryButtonUp = false;
        bool rightSecondaryButtonUp = false;

        /// <summary>
        /// Raw secondary flags, written from ctx.performed by the secondary callbacks.
        /// </summary>
        bool isLeftSecondaryButtonPerformed = false;
        bool isRightSecondaryButtonPerformed = false;
        /// <summary>
        /// Secondary flags from the previous Update, copied after both hands are evaluated.
        /// </summary>
        bool isPreLeftSecondaryButtonPerformed = false;
        bool isPreRightSecondaryButtonPerformed = false;
        #endregion

        #region TouchPad
        /// <summary>
        /// The value actions supply the 2D axis, and the press and touch actions below supply the
        /// button-like flags. All six references come from the asset's primary 2D axis entries.
        /// </summary>
        InputActionReference leftTouchPadValueActionReference = null;
        InputActionReference rightTouchPadValueActionReference = null;
        InputActionReference leftTouchPadPressActionReference = null;
        InputActionReference rightTouchPadPressActionReference = null;
        InputActionReference leftTouchPadTouchActionReference = null;
        InputActionReference rightTouchPadTouchActionReference = null;

        /// <summary>
        /// Last axis value delivered by each hand's value action, stored unchanged. Nothing here
        /// clamps or resets it, so it keeps its last reported value between callbacks.
        /// </summary>
        Vector2 leftTouchPadValue;
        Vector2 rightTouchPadValue;
        /// <summary>
        /// Touchpad press states. The Down state also gates GetTouchPadDirection, and the held
        /// state gates GetTouchPadAxis.
        /// </summary>
        bool leftTouchPadPressDown = false;
        bool rightTouchPadPressDown = false;
        bool leftTouchPadPress = false;
        bool rightTouchPadPress = false;
        bool leftTouchPadPressUp = false;
        bool rightTouchPadPressUp = false;
        /// <summary>
        /// Touchpad touch states, read only by GetTouch, GetTouchDown and GetTouchUp.
        /// </summary>
        bool leftTouchPadTouchDown = false;
        bool rightTouchPadTouchDown = false;
        bool leftTouchPadTouch = false;
        bool rightTouchPadTouch = false;
        bool leftTouchPadTouchUp = false;
        bool rightTouchPadTouchUp = false;

        /// <summary>
        /// Raw touchpad press and touch flags from the callbacks, together with their copies from
        /// the previous Update. Press and touch are tracked separately, so a touch can be held
        /// while no press is.
        /// </summary>
        bool isLeftTouchPadPressPerformed = false;
        bool isRightTouchPadPressPerformed = false;
        bool isPreLeftTouchPadPressPerformed = false;
        bool isPreRightTouchPadPressPerformed = false;
        bool isLeftTouchPadTouchPerformed = false;
        bool isRightTouchPadTouchPerformed = false;
        bool isPreLeftTouchPadTouchPerformed = false;
        bool isPreRightTouchPadTouchPerformed = false;
        #endregion

        #region Trigger
        /// <summary>
        /// Value actions give the analog trigger position. Press actions give the flag used for
        /// Down, Press and Up.
        /// </summary>
        InputActionReference leftTriggerValueActionReference = null;
        InputActionReference rightTriggerValueActionReference = null;
        InputActionReference leftTriggerPressActionReference = null;
        InputActionReference rightTriggerPressActionReference = null;

        /// <summary>
        /// Analog trigger positions from the value callbacks, returned by GetTriggerValue. They
        /// start at zero and keep the last reported value.
        /// </summary>
        float leftTriggerValue = 0.0f;
        float rightTriggerValue = 0.0f;
        /// <summary>
        /// Trigger edge and held states, derived only from the press flags.
        /// </summary>
        bool leftTriggerPressDown = false;
        bool rightTriggerPressDown = false;
        bool leftTriggerPress = false;
        bool rightTriggerPress = false;
        bool leftTriggerPressUp = false;
        bool rightTriggerPressUp = false;

        /// <summary>
        /// Raw trigger press flags and their copies from the previous Update. They follow the same
        /// edge rule as the other buttons.
        /// </summary>
        bool isLeftTriggerPressPerformed = false;
        bool isRightTriggerPressPerformed = false;
        bool isPreLeftTriggerPressPerformed = false;
        bool isPreRightTriggerPressPerformed = false;
        #endregion

        #region MonoBehavior
        private void Awake()
        {
            // Every Init method below reads fields of this asset, so it has to load from this
            // Resources path before any of them run.
            inputActionResources = Resources.Load<OpenXRInputActionResources>("VRSystem/OpenXRInputActionResources");

            // Awake runs before OnEnable, so all action references are assigned before the Enable
            // methods subscribe to them.
            InitEyeGazeActionReference();

            // Each Init method only copies references from the asset into its own fields, so their
            // relative order has no effect. Only the eye gaze Init also creates an object.
            InitMenuActionReference();
            InitGripActionReference();
            InitTriggerActionReference();
            InitTouchPadActionReference();
            InitSecondaryActionReference();
        }
        /// <summary>
        /// Each Enable method has a matching Disable method in OnDisable that removes the same
        /// handlers. Keeping them paired avoids duplicate callbacks after the component is
        /// re-enabled.
        /// </summary>
        private void OnEnable()
        {
            // Subscribing does not enable the actions. The Input System raises callbacks only for
            // actions that are enabled.
            EnableEyeGazeEvent();

            EnableMenuButtonEvent();
            EnableTriggerButtonEvent();
            EnableGripButtonEvent();
            EnableTouchPadButtonEvent();
            EnableSecondaryButtonEvent();
        }
        private void OnDisable()
        {
            // Unsubscribing leaves the raw flags, axis values and eye pose as they were, so they
            // keep their last values until new callbacks arrive after the component is re-enabled.
            DisableEyeGazeEvent();

            DisableMenuButtonEvent();
            DisableTriggerButtonEvent();
            DisableGripButtonEvent();
            DisableTouchPadButtonEvent();
            DisableSecondaryButtonEvent();
        }
        /// <summary>
        /// State is rebuilt from the latest callback flags before base.Update runs, so anything the
        /// base class does per frame sees this frame's pressed, held and released values rather
        /// than last frame's.
        /// </summary>
        protected override void Update()
        {
            // The helper object's pose is refreshed first, so the gaze direction returned this
            // frame matches the latest eye callbacks.
            UpdateEyeGazeState();

            // Each of these Update methods reads and writes only its own button's fields, so the
            // order of the calls does not change any result.
            UpdateMenuState();
            UpdateTriggerState();
            UpdateGripState();
            UpdateTouchPadState();
            UpdateSecondaryState();

            base.Update();
        }
        #endregion

        #region IInputManager
        /// <summary>
        /// True only when a manager was set and it reports ready. The null check also keeps the
        /// per-hand gates in the Get methods from dereferencing a missing manager.
        /// </summary>
        protected override bool IsLeftControllerReady()
        {
            return openxrLeftControllerManager != null && openxrLeftControllerManager.IsReady();
        }
        /// <summary>
        /// Same rule as for the left hand, using the right manager.
        /// </summary>
        protected override bool IsRightControllerReady()
        {
            return openxrRightControllerManager != null && openxrRightControllerManager.IsReady();
        }

        /// <summary>
        /// This is the only place the controller managers are set. Until it is called, both hands
        /// count as not ready.
        /// </summary>
        protected override void SetPlatformControllerManagers(IControllerManager leftControllerManager, IControllerManager rightControllerManager)
        {
            // The cast yields null for any manager that is not an OpenXR controller manager. The
            // ready checks then stay false, so that hand's InputEnabled flag is never consulted.
            openxrLeftControllerManager = leftControllerManager as OpenXRControllerManager;
            openxrRightControllerManager = rightControllerManager as OpenXRControllerManager;
        }

        /// <summary>
        /// Returns the cached world position unchanged. Neither IsDisableInput nor the hand gates
        /// apply to eye gaze.
        /// </summary>
        public override Vector3 GetEyeGazeEyeCenterPosition()
        {
            return eyePosition;
        }

        /// <summary>
        /// Returns the direction computed in the most recent Update. A callback that arrives after
        /// that Update shows up only on the next frame.
        /// </summary>
        public override Vector3 GetEyeGazeDirection()
        {
            return eyeGazeDirection;
        }

        /// <summary>
        /// Checks run in a fixed order: the global disable flag, then the gate for the requested
        /// hand, then the lookup of the button id. Only LEFT and RIGHT reach a lookup, and any
        /// other hand value returns false.
        /// </summary>
        public override bool GetPressDown(IControllerManager.ButtonId buttonId, Hand handId)
        {
            // Disabled input overrides every button state, including Up, so a release that happens
            // while input is disabled is not reported.
            if (IsDisableInput)
            {
                return false;
            }

            // The hand gate only applies once that controller is ready. While it is not ready, or
            // no controller manager was set, the raw button state passes through.
            if (handId == Hand.LEFT && IsLeftControllerReady() && openxrLeftControllerManager.InputEnabled == false)
            {
                return false;
            }

            if (handId == Hand.RIGHT && IsRightControllerReady() && openxrRightControllerManager.InputEnabled == false)
            {
                return false;
            }

            // Each branch returns the Down state computed in this frame's Update, so repeated
            // calls within one frame return the same value.
            if (handId == Hand.LEFT)
            {
                if (buttonId == IControllerManager.ButtonId.APPLICATION_MENU)
                {
                    // The secondary button is reported as the application menu too, so either
                    // button produces a menu Down. If both are pressed on different frames, each
                    // can raise its own Down.
                    return leftMenuPressDown || leftSecondaryButtonDown;
                }
                else if (buttonId == IControllerManager.ButtonId.TRIGGER)
                {
                    // Trigger Down comes from the press action only. The analog trigger value
                    // plays no part in it.
                    return leftTriggerPressDown;
                }
                else if (buttonId == IControllerManager.ButtonId.GRIP)
                {
                    return leftGripPressDown;
                }
                else if (buttonId == IControllerManager.ButtonId.TOUCH_PAD)
                {
                    return leftTouchPadPressDown;
                }
                else
                {
                    // Any button id other than the four handled here has no Down state and returns
                    // false.
                    return false;
                }
            }
            else if (handId == Hand.RIGHT)
            {
                if (buttonId == IControllerManager.ButtonId.APPLICATION_MENU)
                {
                    // Same merge as for the left hand: the right menu button or the right
                    // secondary button going down counts as a menu Down.
                    return rightMenuPressDown || rightSecondaryButtonDown;
                }
                else if (buttonId == IControllerManager.ButtonId.TRIGGER)
                {
                    return rightTriggerPressDown;
                }
                else if (buttonId == IControllerManager.ButtonId.GRIP)
                {
                    return rightGripPressDown;
                }
                else if (buttonId == IControllerManager.ButtonId.TOUCH_PAD)
                {
                    return rightTouchPadPressDown;
                }
                else
                {
                    return false;
                }
            }

            // Reached only for a hand value other than LEFT or RIGHT.
            return false;
        }

        /// <summary>
        /// Uses the same gates as GetPressDown. Press is false on the Down frame, so a caller that
        /// wants "pressed or held" must also check GetPressDown.
        /// </summary>
        public override bool GetPress(IControllerManager.ButtonId buttonId, Hand handId)
        {
            if (IsDisableInput)
            {
                return false;
            }

            if (handId == Hand.LEFT && IsLeftControllerReady() && openxrLeftControllerManager.InputEnabled == false)
            {
                return false;
            }

            if (handId == Hand.RIGHT && IsRightControllerReady() && openxrRightControllerManager.InputEnabled == false)
            {
                return false;
            }

            if (handId == Hand.LEFT)
            {
                if (buttonId == IControllerManager.ButtonId.APPLICATION_MENU)
                {
                    // Holding either button keeps the menu held. Example: the menu goes down on
                    // frame 1 and the secondary on frame 3. Press is false on frame 1 and true on
                    // frames 2, 3 and later, because the menu's held state covers the secondary's
                    // Down frame.
                    return leftMenuPress || leftSecondaryButton;
                }
                else if (buttonId == IControllerManager.ButtonId.TRIGGER)
                {
                    return leftTriggerPress;
                }
                else if (buttonId == IControllerManager.ButtonId.GRIP)
                {
                    return leftGripPress;
                }
                else if (buttonId == IControllerManager.ButtonId.TOUCH_PAD)
                {
                    return leftTouchPadPress;
                }
                else
                {
                    // No held state exists for other button ids.
                    return false;
                }
            }
            else if (handId == Hand.RIGHT)
            {
                if (buttonId == IControllerManager.ButtonId.APPLICATION_MENU)
                {
                    // The right hand's held menu merges the right menu and secondary held states.
                    return rightMenuPress || rightSecondaryButton;
                }
                else if (buttonId == IControllerManager.ButtonId.TRIGGER)
                {
                    return rightTriggerPress;
                }
                else if (buttonId == IControllerManager.ButtonId.GRIP)
                {
                    return rightGripPress;
                }
                else if (buttonId == IControllerManager.ButtonId.TOUCH_PAD)
                {
                    return rightTouchPadPress;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Up is true only on the first Update in which the raw flag is false after being true. It
        /// is subject to the same disable and hand gates.
        /// </summary>
        public override bool GetPressUp(IControllerManager.ButtonId buttonId, Hand handId)
        {
            if (IsDisableInput)
            {
                return false;
            }

            if (handId == Hand.LEFT && IsLeftControllerReady() && openxrLeftControllerManager.InputEnabled == false)
            {
                return false;
            }

            if (handId == Hand.RIGHT && IsRightControllerReady() && openxrRightControllerManager.InputEnabled == false)
            {
                return false;
            }

            if (handId == Hand.LEFT)
            {
                if (buttonId == IControllerManager.ButtonId.APPLICATION_MENU)
                {
                    // The menu can report Up while it is still held. Example: the menu button is
                    // released on frame 5 while the secondary button stays down. On frame 5 both
                    // GetPressUp and GetPress return true for APPLICATION_MENU.
                    return leftMenuPressUp || leftSecondaryButtonUp;
                }
                else if (buttonId == IControllerManager.ButtonId.TRIGGER)
                {
                    return leftTriggerPressUp;
                }
                else if (buttonId == IControllerManager.ButtonId.GRIP)
                {
                    return leftGripPressUp;
                }
                else if (buttonId == IControllerManager.ButtonId.TOUCH_PAD)
                {
                    return leftTouchPadPressUp;
                }
                else
                {
                    return false;
                }
            }
            else if (handId == Hand.RIGHT)
            {
                if (buttonId == IControllerManager.ButtonId.APPLICATION_MENU)
                {
                    // The right hand's menu Up is true if either button was released this frame.
                    return rightMenuPressUp || rightSecondaryButtonUp;
                }
                else if (buttonId == IControllerManager.ButtonId.TRIGGER)
                {
                    return rightTriggerPressUp;
                }
                else if (buttonId == IControllerManager.ButtonId.GRIP)
                {
                    return rightGripPressUp;
                }
                else if (buttonId == IControllerManager.ButtonId.TOUCH_PAD)
                {
                    return rightTouchPadPressUp;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Touch states exist only for the touchpad, so every other button id returns false.
        /// </summary>
        public override bool GetTouchUp(IControllerManager.ButtonId buttonId, Hand handId)
        {
            // The gates match the press queries, so a disabled hand reports no touch release
            // either.
            if (IsDisableInput)
            {
                return false;
            }

            if (handId == Hand.LEFT && IsLeftControllerReady() && openxrLeftControllerManager.InputEnabled == false)
            {
                return false;
            }

            if (handId == Hand.RIGHT && IsRightControllerReady() && openxrRightControllerManager.InputEnabled == false)
            {
                return false;
            }

            // Only TOUCH_PAD has touch tracking for each hand. Other ids fall through to the false
            // return after the if.
            if (handId == Hand.LEFT)
            {
                if (buttonId == IControllerManager.ButtonId.TOUCH_PAD)
                {
                    return leftTouchPadTouchUp;
                }

                return false;
            }
            else if (handId == Hand.RIGHT)
            {
                if (buttonId == IControllerManager.ButtonId.TOUCH_PAD)
                {
                    return rightTouchPadTouchUp;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Touch held follows the same rule as Press. It is false on the frame the touch begins and
        /// true on each later frame while the pad stays touched.
        /// </summary>
        public override bool GetTouch(IControllerManager.ButtonId buttonId, Hand handId)
        {
            if (IsDisableInput)
            {
                return false;
            }

            if (handId == Hand.LEFT && IsLeftControllerReady() && openxrLeftControllerManager.InputEnabled == false)
            {
                return false;
            }

            if (handId == Hand.RIGHT && IsRightControllerReady() && openxrRightControllerManager.InputEnabled == false)
            {
                return false;
            }

            if (handId == Hand.LEFT)
            {
                if (buttonId == IControllerManager.ButtonId.TOUCH_PAD)
                {
                    return leftTouchPadTouch;
                }

                return false;
            }
            else if (handId == Hand.RIGHT)
            {
                if (buttonId == IControllerManager.ButtonId.TOUCH_PAD)
                {
                    return rightTouchPadTouch;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// True only on the Update in which the touch flag turns from false to true.
        /// </summary>
        public override bool GetTouchDown(IControllerManager.ButtonId buttonId, Hand handId)
        {
            if (IsDisableInput)
            {
                return false;
            }

            if (handId == Hand.LEFT && IsLeftControllerReady() && openxrLeftControllerManager.InputEnabled == false)
            {
                return false;
            }

            if (handId == Hand.RIGHT && IsRightControllerReady() && openxrRightControllerManager.InputEnabled == false)
            {
                return false;
            }

            if (handId == Hand.LEFT)
            {
                if (buttonId == IControllerManager.ButtonId.TOUCH_PAD)
                {
                    return leftTouchPadTouchDown;
                }

                return false;
            }
            else if (handId == Hand.RIGHT)
            {
                if (buttonId == IControllerManager.ButtonId.TOUCH_PAD)
                {
                    return rightTouchPadTouchDown;
                }

                return false;
            }

            return false;
        }

        public override IControllerManager.TouchPadDirection GetTouchPadDirection(Hand handId)
        {
            // A direction is reported only on the frame the touchpad press goes down. Pressing it
            // again is needed to get another direction.
            bool isTouchPadPressDown = GetPressDown(IControllerManager.ButtonId.TOUCH_PAD, handId);
            // GetPressDown has already applied the disable flag and the hand gate, so disabled
            // input gives NONE here.
            if (isTouchPadPressDown == false)
            {
                return IControllerManager.TouchPadDirection.NONE;
            }

            if (handId == Hand.LEFT && IsLeftControllerReady() && openxrLeftControllerManager.InputEnabled == false)
            {
                return IControllerManager.TouchPadDirection.NONE;
            }

            if (handId == Hand.RIGHT && IsRightControllerReady() && openxrRightControllerManager.InputEnabled == false)
            {
                return IControllerManager.TouchPadDirection.NONE;
            }

            // The press goes down this frame, so the axis is read without the held check.
            var touchPadAxis = GetTouchPadAxisWithoutPressCheck(handId);
            // The quadrant is picked by the signs of x and y, and the larger magnitude decides
            // between horizontal and vertical. For example (0.6, 0.3) gives RIGHT and (0.3, -0.6)
            // gives DOWN. Equal magnitudes such as (0.5, 0.5) go to UP or DOWN.
            if (touchPadAxis.x > 0.0f && touchPadAxis.y > 0.0f)
            {
                if (Mathf.Abs(touchPadAxis.x) > Mathf.Abs(touchPadAxis.y))
                {
                    return IControllerManager.TouchPadDirection.RIGHT;
                }
                else
                {
                    return IControllerManager.TouchPadDirection.UP;
                }
            }
            else if (touchPadAxis.x > 0.0f && touchPadAxis.y < 0.0f)
            {
                // Lower right quadrant. Example: (0.4, -0.9) gives DOWN, because 0.4 is not larger
                // than 0.9.
                if (Mathf.Abs(touchPadAxis.x) > Mathf.Abs(touchPadAxis.y))
                {
                    return IControllerManager.TouchPadDirection.RIGHT;
                }
                else
                {
                    return IControllerManager.TouchPadDirection.DOWN;
                }
            }
            else if (touchPadAxis.x < 0.0f && touchPadAxis.y > 0.0f)
            {
                // Upper left quadrant. Example: (-0.8, 0.2) gives LEFT, because 0.8 is larger than
                // 0.2.
                if (Mathf.Abs(touchPadAxis.x) > Mathf.Abs(touchPadAxis.y))
                {
                    return IControllerManager.TouchPadDirection.LEFT;
                }
                else
                {
                    return IControllerManager.TouchPadDirection.UP;
                }
            }
            else if (touchPadAxis.x < 0.0f && touchPadAxis.y < 0.0f)
            {
                // Lower left quadrant. Example: (-0.3, -0.3) gives DOWN, since equal magnitudes go
                // to the vertical direction.
                if (Mathf.Abs(touchPadAxis.x) > Mathf.Abs(touchPadAxis.y))
                {
                    return IControllerManager.TouchPadDirection.LEFT;
                }
                else
                {
                    return IControllerManager.TouchPadDirection.DOWN;
                }
            }

            // This is reached when either component is exactly zero, for example (0.5, 0) or (0,
            // -0.7).
            return IControllerManager.TouchPadDirection.NONE;
        }

        /// <summary>
        /// The stored axis is returned without the press, disable or per-hand gates. Any hand other
        /// than LEFT or RIGHT gets the right pad's value.
        /// </summary>
        public override Vector2 GetTouchPadAxisWithoutPressCheck(Hand handId)
        {
            // Reads only the stored fields, so its result changes only when a value callback runs.
            switch (handId)
            {
                case Hand.LEFT:
                    {
                        return leftTouchPadValue;
                    }
                case Hand.RIGHT:
                    {
                        return rightTouchPadValue;
                    }
            }
            return rightTouchPadValue;
        }

        /// <summary>
        /// Returns zero unless the touchpad press is held. Because held excludes the Down frame,
        /// the first pressed frame also reads zero.
        /// </summary>
        public override Vector2 GetTouchPadAxis(Hand handId)
        {
            // GetPress applies the disable flag and the hand gate, so a disabled hand also gets
            // zero here.
            var isTouchPadPress = GetPress(IControllerManager.ButtonId.TOUCH_PAD, handId);
            if (isTouchPadPress == false)
            {
                return Vector2.zero;
            }

            // Example: on the frame a press begins, this method is not reached and the result is
            // (0, 0), even if the pad reads (0.7, 0.1). On the next frame, with the press still
            // held, it returns (0.7, 0.1) or whatever the latest value callback stored.
            return GetTouchPadAxisWithoutPressCheck(handId);
        }

        /// <summary>
        /// Returns zero while input is disabled or the ready hand has input switched off. Otherwise
        /// it returns the last value delivered by the value action's callbacks.
        /// </summary>
        public override float GetTriggerValue(Hand handId)
        {
            if (IsDisableInput)
            {
                return 0.0f;
            }

            if (handId == Hand.LEFT && IsLeftControllerReady() && openxrLeftControllerManager.InputEnabled == false)
            {
                return 0.0f;
            }

            if (handId == Hand.RIGHT && IsRightControllerReady() && openxrRightControllerManager.InputEnabled == false)
            {
                return 0.0f;
            }

            // The value comes from a different action than the trigger press. A partly pulled
            // trigger can therefore return a nonzero value while GetPress for TRIGGER is false.
            if (handId == Hand.LEFT)
            {
                return leftTriggerValue;
            }
            else if (handId == Hand.RIGHT)
            {
                return rightTriggerValue;
            }

            // Any hand value other than LEFT or RIGHT gets zero.
            return 0.0f;
        }

        /// <summary>
        /// Device refresh is not needed here, because all state arrives through action callbacks.
        /// </summary>
        protected override void UpdateVRDevices()
        {
        }
        #endregion

        #region EyeGaze
        /// <summary>
        /// Runs from Awake, so one helper object is created for each instance of this component.
        /// </summary>
        private void InitEyeGazeActionReference()
        {
            eyeGazeEyePositionActionReference = inputActionResources.eyeGazeEyePositionActionReference;
            eyeGazeEyeRotationActionReference = inputActionResources.eyeGazeEyeRotationActionReference;

            // The helper object is parented to this component so it follows its lifetime. Only its
            // world pose is set later, so the parent's transform does not change the result.
            eyeCenterObj = new GameObject("EyeCenterObj");
            // SetParent keeps the new object's world pose. That does not matter, because
            // UpdateEyeGazeState overwrites both the world position and the rotation every frame.
            eyeCenterObj.transform.SetParent(transform);
        }
        /// <summary>
        /// The child object's world pose is set from the combined eye pose, and its forward axis
        /// gives the gaze direction. With an identity rotation and a rig without rotation the
        /// direction is (0, 0, 1).
        /// </summary>
        private void UpdateEyeGazeState()
        {
            // These values are written by the action callbacks. Until the first callback arrives,
            // the zero position and identity rotation from field initialisation are used.
            eyeCenterObj.transform.position = eyePosition;
            eyeCenterObj.transform.rotation = eyeRotation;
            // forward is the world rotation applied to (0, 0, 1). Example: a pitch of -90 degrees
            // about X gives (0, 1, 0).
            eyeGazeDirection = eyeCenterObj.transform.forward;
        }
        /// <summary>
        /// Started, performed and canceled all update the value, so a cancel also writes the value
        /// the action reports at that moment.
        /// </summary>
        private void EnableEyeGazeEvent()
        {
            // An action missing from the resource asset is skipped, and its value keeps its last
            // or default value.
            if (eyeGazeEyePositionActionReference != null && eyeGazeEyePositionActionReference.action != null)
            {
                eyeGazeEyePositionActionReference.action.started += UpdateEyePositionValue;
                eyeGazeEyePositionActionReference.action.performed += UpdateEyePositionValue;
                eyeGazeEyePositionActionReference.action.canceled += UpdateEyePositionValue;
            }

            if (eyeGazeEyeRotationActionReference != null && eyeGazeEyeRotationActionReference.action != null)
            {
                eyeGazeEyeRotationActionReference.action.started += UpdateEyeRotationValue;
                eyeGazeEyeRotationActionReference.action.performed += UpdateEyeRotationValue;
                eyeGazeEyeRotationActionReference.action.canceled += UpdateEyeRotationValue;
            }
        }
        /// <summary>
        /// Removing a handler that was never added does nothing for C# delegates. The null checks
        /// here only guard the property access.
        /// </summary>
        private void DisableEyeGazeEvent()
        {
            if (eyeGazeEyePositionActionReference != null && eyeGazeEyePositionActionReference.action != null)
            {
                eyeGazeEyePositionActionReference.action.started -= UpdateEyePositionValue;
                eyeGazeEyePositionActionReference.action.performed -= UpdateEyePositionValue;
                eyeGazeEyePositionActionReference.action.canceled -= UpdateEyePositionValue;
            }

            if (eyeGazeEyeRotationActionReference != null && eyeGazeEyeRotationActionReference.action != null)
            {
                eyeGazeEyeRotationActionReference.action.started -= UpdateEyeRotationValue;
                eyeGazeEyeRotationActionReference.action.performed -= UpdateEyeRotationValue;
                eyeGazeEyeRotationActionReference.action.canceled -= UpdateEyeRotationValue;
            }
        }
        private void UpdateEyePositionValue(InputAction.CallbackContext ctx)
        {
            // The device reports the eye position relative to the camera rig. TransformPoint moves
            // it into world space using the rig's position, rotation and scale.
            eyePosition = ctx.ReadValue<Vector3>();
            // This requires VRSystem.instance and its CameraRigRoot to exist whenever an eye
            // position callback fires.
            eyePosition = VRSystem.instance.CameraRigRoot.transform.TransformPoint(eyePosition);
        }
        private void UpdateEyeRotationValue(InputAction.CallbackContext ctx)
        {
            // Rig rotation is applied on the left, so the device rotation stays local to the rig.
            // Reversing the product would rotate about world axes instead.
            eyeRotation = ctx.ReadValue<Quaternion>();
            // Example: the rig is turned 90 degrees about Y and the device rotation is identity.
            // The eye rotation becomes 90 degrees about Y, so the gaze direction becomes (1, 0,
            // 0).
            eyeRotation = VRSystem.instance.CameraRigRoot.transform.rotation * eyeRotation;
        }
        #endregion

        #region Grip
        /// <summary>
        /// Copies references only. A null entry in the asset leaves the field null, and the Enable
        /// and Disable methods then skip it.
        /// </summary>
        private void InitGripActionReference()
        {
            leftGripPressActionReference = inputActionResources.leftGripPressActionReference;
            rightGripPressActionReference = inputActionResources.rightGripPressActionReference;
        }
        private void UpdateGripState()
        {
            // Each button is turned into three one-frame states by comparing this frame's flag
            // with last frame's. For a press lasting frames 1 to 3: frame 1 gives Down, frames 2
            // and 3 give Press, and frame 4 gives Up. Press is false on the Down frame itself.
            if (isLeftGripPressPerformed == true)
            {
                // Down needs this frame's flag to be true and the previous one false. If the flag
                // stays true, Down turns off on the next Update and Press takes over.
                leftGripPressDown = (isPreLeftGripPressPerformed == false);
                leftGripPress = (isPreLeftGripPressPerformed == true);
                leftGripPressUp = false;
            }
            else
            {
                leftGripPressDown = false;
                leftGripPress = false;
                // Up is true for one Update only: the first one in which the flag is false after
                // being true.
                leftGripPressUp = (isPreLeftGripPressPerformed == true);
            }

            // The right hand uses the same rule with its own fields, so the two hands never affect
            // each other's edges.
            if (isRightGripPressPerformed == true)
            {
                rightGripPressDown = (isPreRightGripPressPerformed == false);
                rightGripPress = (isPreRightGripPressPerformed == true);
                rightGripPressUp = false;
            }
            else
            {
                rightGripPressDown = false;
                rightGripPress = false;
                rightGripPressUp = (isPreRightGripPressPerformed == true);
            }

            // The previous flags must be copied only after both hands are evaluated, otherwise the
            // Down and Up edges would never be seen.
            isPreLeftGripPressPerformed = isLeftGripPressPerformed;
            isPreRightGripPressPerformed = isRightGripPressPerformed;
        }
        /// <summary>
        /// If a press action is not assigned, nothing is subscribed for it, and its flag stays
        /// false so that button never reports input.
        /// </summary>
        private void EnableGripButtonEvent()
        {
            if (leftGripPressActionReference != null && leftGripPressActionReference.action != null)
            {
                // Started, performed and canceled each have their own handler, though all three
                // only store ctx.performed.
                leftGripPressActionReference.action.started += OnLeftGripClickActionStarted;
                leftGripPressActionReference.action.performed += OnLeftGripClickActionPerformed;
                leftGripPressActionReference.action.canceled += OnLeftGripClickActionCanceled;
            }

            if (rightGripPressActionReference != null && rightGripPressActionReference.action != null)
            {
                rightGripPressActionReference.action.started += OnRightGripClickActionStarted;
                rightGripPressActionReference.action.performed += OnRightGripClickActionPerformed;
                rightGripPressActionReference.action.canceled += OnRightGripClickActionCanceled;
            }
        }
        /// <summary>
        /// Removes exactly the handlers that EnableGripButtonEvent added, using the same null
        /// conditions.
        /// </summary>
        private void DisableGripButtonEvent()
        {
            if (leftGripPressActionReference != null && leftGripPressActionReference.action != null)
            {
                leftGripPressActionReference.action.started -= OnLeftGripClickActionStarted;
                leftGripPressActionReference.action.performed -= OnLeftGripClickActionPerformed;
                leftGripPressActionReference.action.canceled -= OnLeftGripClickActionCanceled;
            }

            if (rightGripPressActionReference != null && rightGripPressActionReference.action != null)
            {
                rightGripPressActionReference.action.started -= OnRightGripClickActionStarted;
                rightGripPressActionReference.action.performed -= OnRightGripClickActionPerformed;
                rightGripPressActionReference.action.canceled -= OnRightGripClickActionCanceled;
            }
        }
        private void OnLeftGripClickActionStarted(InputAction.CallbackContext ctx)
        {
            // In the started callback the context is not yet in the performed phase, so this
            // stores false. The flag becomes true only from the performed callback until cancel,
            // so Down fires when the action actually performs and not on the first touch of the
            // control.
            isLeftGripPressPerformed = ctx.performed;
        }
        /// <summary>
        /// In the performed phase ctx.performed is true, so this is the callback that sets the
        /// flag.
        /// </summary>
        private void OnLeftGripClickActionPerformed(InputAction.CallbackContext ctx)
        {
            isLeftGripPressPerformed = ctx.performed;
        }
        /// <summary>
        /// In the canceled phase ctx.performed is false. This clears the flag, and the next Update
        /// reports Up.
        /// </summary>
        private void OnLeftGripClickActionCanceled(InputAction.CallbackContext ctx)
        {
            isLeftGripPressPerformed = ctx.performed;
        }
        /// <summary>
        /// The right-hand grip callbacks mirror the left ones and write only the right flag.
        /// </summary>
        private void OnRightGripClickActionStarted(InputAction.CallbackContext ctx)
        {
            isRightGripPressPerformed = ctx.performed;
        }
        private void OnRightGripClickActionPerformed(InputAction.CallbackContext ctx)
        {
            isRightGripPressPerformed = ctx.performed;
        }
        private void OnRightGripClickActionCanceled(InputAction.CallbackContext ctx)
        {
            isRightGripPressPerformed = ctx.performed;
        }
        #endregion

        #region Menu
        /// <summary>
        /// Copies the menu press references. Null entries are skipped when subscribing.
        /// </summary>
        private void InitMenuActionReference()
        {
            leftMenuPressActionReference = inputActionResources.leftMenuPressActionReference;
            rightMenuPressActionReference = inputActionResources.rightMenuPressActionReference;
        }
        /// <summary>
        /// Menu uses the same previous-and-current edge rule as grip. The secondary button's state
        /// is kept separately and combined only in the query methods.
        /// </summary>
        private void UpdateMenuState()
        {
            // Example: a flag that is true now and was false last Update gives Down. True both
            // times gives Press. False now after true gives Up.
            if (isLeftMenuPressPerformed == true)
            {
                leftMenuPressDown = (isPreLeftMenuPressPerformed == false);
                leftMenuPress = (isPreLeftMenuPressPerformed == true);
                leftMenuPressUp = false;
            }
            else
            {
                leftMenuPressDown = false;
                leftMenuPress = false;
                leftMenuPressUp = (isPreLeftMenuPressPerformed == true);
            }

            if (isRightMenuPressPerformed == true)
            {
                rightMenuPressDown = (isPreRightMenuPressPerformed == false);
                rightMenuPress = (isPreRightMenuPressPerformed == true);
                rightMenuPressUp = false;
            }
            else
            {
                rightMenuPressDown = false;
                rightMenuPress = false;
                rightMenuPressUp = (isPreRightMenuPressPerformed == true);
            }

            // Stored last so that the next UpdateMenuState compares against this frame's flags.
            isPreLeftMenuPressPerformed = isLeftMenuPressPerformed;
            isPreRightMenuPressPerformed = isRightMenuPressPerformed;
        }
        /// <summary>
        /// Only assigned actions are subscribed. An empty menu entry in the asset leaves that
        /// hand's menu flag and states false.
        /// </summary>
        private void EnableMenuButtonEvent()
        {
            if (leftMenuPressActionReference != null && leftMenuPressActionReference.action != null)
            {
                leftMenuPressActionReference.action.started += OnLeftMenuClickActionStarted;
                leftMenuPressActionReference.action.performed += OnLeftMenuClickActionPerformed;
                leftMenuPressActionReference.action.canceled += OnLeftMenuClickActionCanceled;
            }

            if (rightMenuPressActionReference != null && rightMenuPressActionReference.action != null)
            {
                rightMenuPressActionReference.action.started += OnRightMenuClickActionStarted;
                rightMenuPressActionReference.action.performed += OnRightMenuClickActionPerformed;
                rightMenuPressActionReference.action.canceled += OnRightMenuClickActionCanceled;
            }
        }
        /// <summary>
        /// Mirror of EnableMenuButtonEvent, with the same null checks.
        /// </summary>
        private void DisableMenuButtonEvent()
        {
            if (leftMenuPressActionReference != null && leftMenuPressActionReference.action != null)
            {
                leftMenuPressActionReference.action.started -= OnLeftMenuClickActionStarted;
                leftMenuPressActionReference.action.performed -= OnLeftMenuClickActionPerformed;
                leftMenuPressActionReference.action.canceled -= OnLeftMenuClickActionCanceled;
            }

            if (rightMenuPressActionReference != null && rightMenuPressActionReference.action != null)
            {
                rightMenuPressActionReference.action.started -= OnRightMenuClickActionStarted;
                rightMenuPressActionReference.action.performed -= OnRightMenuClickActionPerformed;
                rightMenuPressActionReference.action.canceled -= OnRightMenuClickActionCanceled;
            }
        }
        /// <summary>
        /// Started stores false, performed stores true and canceled stores false, matching the grip
        /// callbacks.
        /// </summary>
        private void OnLeftMenuClickActionStarted(InputAction.CallbackContext ctx)
        {
            isLeftMenuPressPerformed = ctx.performed;
        }
        private void OnLeftMenuClickActionPerformed(InputAction.CallbackContext ctx)
        {
            isLeftMenuPressPerformed = ctx.performed;
        }
        private void OnLeftMenuClickActionCanceled(InputAction.CallbackContext ctx)
        {
            isLeftMenuPressPerformed = ctx.performed;
        }
        /// <summary>
        /// The right menu callbacks write only the right menu flag.
        /// </summary>
        private void OnRightMenuClickActionStarted(InputAction.CallbackContext ctx)
        {
            isRightMenuPressPerformed = ctx.performed;
        }
        private void OnRightMenuClickActionPerformed(InputAction.CallbackContext ctx)
        {
            isRightMenuPressPerformed = ctx.performed;
        }
        private void OnRightMenuClickActionCanceled(InputAction.CallbackContext ctx)
        {
            isRightMenuPressPerformed = ctx.performed;
        }
        #endregion

        #region Secondary
        /// <summary>
        /// Copies the secondary button references from the asset.
        /// </summary>
        private void InitSecondaryActionReference()
        {
            leftSecondaryButtonActionReference = inputActionResources.leftSecondaryButtonActionReference;
            rightSecondaryButtonActionReference = inputActionResources.rightSecondaryButtonActionReference;
        }
        /// <summary>
        /// The secondary button keeps its own edge states so that the query methods can combine
        /// them with the menu button.
        /// </summary>
        private void UpdateSecondaryState()
        {
            // Example: the secondary button goes down on frame 4 after being up.
            // leftSecondaryButtonDown is true on frame 4, and GetPressDown reports it as an
            // APPLICATION_MENU Down for the left hand.
            if (isLeftSecondaryButtonPerformed == true)
            {
                leftSecondaryButtonDown = (isPreLeftSecondaryButtonPerformed == false);
                leftSecondaryButton = (isPreLeftSecondaryButtonPerformed == true);
                leftSecondaryButtonUp = false;
            }
            else
            {
                leftSecondaryButtonDown = false;
                leftSecondaryButton = false;
                leftSecondaryButtonUp = (isPreLeftSecondaryButtonPerformed == true);
            }

            if (isRightSecondaryButtonPerformed == true)
            {
                rightSecondaryButtonDown = (isPreRightSecondaryButtonPerformed == false);
                rightSecondaryButton = (isPreRightSecondaryButtonPerformed == true);
                rightSecondaryButtonUp = false;
            }
            else
            {
                rightSecondaryButtonDown = false;
                rightSecondaryButton = false;
                rightSecondaryButtonUp = (isPreRightSecondaryButtonPerformed == true);
            }

            // The previous flags are updated last, after both hands.
            isPreLeftSecondaryButtonPerformed = isLeftSecondaryButtonPerformed;
            isPreRightSecondaryButtonPerformed = isRightSecondaryButtonPerformed;
        }
        /// <summary>
        /// Subscribes the secondary callbacks for each assigned action, the same way as for the
        /// menu and grip buttons.
        /// </summary>
        private void EnableSecondaryButtonEvent()
        {
            if (leftSecondaryButtonActionReference != null && leftSecondaryButtonActionReference.action != null)
            {
                leftSecondaryButtonActionReference.action.started += OnLeftSecondaryClickActionStarted;
                leftSecondaryButtonActionReference.action.performed += OnLeftSecondaryClickActionPerformed;
                leftSecondaryButtonActionReference.action.canceled += OnLeftSecondaryClickActionCanceled;
            }

            if (rightSecondaryButtonActionReference != null && rightSecondaryButtonActionReference.action != null)
            {
                rightSecondaryButtonActionReference.action.started += OnRightSecondaryClickActionStarted;
                rightSecondaryButtonActionReference.action.performed += OnRightSecondaryClickActionPerformed;
                rightSecondaryButtonActionReference.action.canceled += OnRightSecondaryClickActionCanceled;
            }
        }
        /// <summary>
        /// Removes the handlers that EnableSecondaryButtonEvent added.
        /// </summary>
        private void DisableSecondaryButtonEvent()
        {
            if (leftSecondaryButtonActionReference != null && leftSecondaryButtonActionReference.action != null)
            {
                leftSecondaryButtonActionReference.action.started -= OnLeftSecondaryClickActionStarted;
                leftSecondaryButtonActionReference.action.performed -= OnLeftSecondaryClickActionPerformed;
                leftSecondaryButtonActionReference.action.canceled -= OnLeftSecondaryClickActionCanceled;
            }

            if (rightSecondaryButtonActionReference != null && rightSecondaryButtonActionReference.action != null)
            {
                rightSecondaryButtonActionReference.action.started -= OnRightSecondaryClickActionStarted;
                rightSecondaryButtonActionReference.action.performed -= OnRightSecondaryClickActionPerformed;
                rightSecondaryButtonActionReference.action.canceled -= OnRightSecondaryClickActionCanceled;
            }
        }
        /// <summary>
        /// As with the other button callbacks, all three phases store ctx.performed, so only the
        /// performed phase sets the flag.
        /// </summary>
        private void OnLeftSecondaryClickActionStarted(InputAction.CallbackContext ctx)
        {
            isLeftSecondaryButtonPerformed = ctx.performed;
        }
        private void OnLeftSecondaryClickActionPerformed(InputAction.CallbackContext ctx)
        {
            isLeftSecondaryButtonPerformed = ctx.performed;
        }
        private void OnLeftSecondaryClickActionCanceled(InputAction.CallbackContext ctx)
        {
            isLeftSecondaryButtonPerformed = ctx.performed;
        }
        /// <summary>
        /// The right-hand counterparts write only the right secondary flag.
        /// </summary>
        private void OnRightSecondaryClickActionStarted(InputAction.CallbackContext ctx)
        {
            isRightSecondaryButtonPerformed = ctx.performed;
        }
        private void OnRightSecondaryClickActionPerformed(InputAction.CallbackContext ctx)
        {
            isRightSecondaryButtonPerformed = ctx.performed;
        }
        private void OnRightSecondaryClickActionCanceled(InputAction.CallbackContext ctx)
        {
            isRightSecondaryButtonPerformed = ctx.performed;
        }
        #endregion

        #region TouchPad
        /// <summary>
        /// All six touchpad references come from the asset's primary 2D axis entries: a value, a
        /// press and a touch action for each hand.
        /// </summary>
        private void InitTouchPadActionReference()
        {
            leftTouchPadValueActionReference = inputActionResources.left2DPrimaryAxisValueActionReference;
            rightTouchPadValueActionReference = inputActionResources.right2DPrimaryAxisValueActionReference;
            leftTouchPadPressActionReference = inputActionResources.left2DPrimaryAxisPressActionReference;
            rightTouchPadPressActionReference = inputActionResources.right2DPrimaryAxisPressActionReference;
            leftTouchPadTouchActionReference = inputActionResources.left2DPrimaryAxisTouchActionReference;
            rightTouchPadTouchActionReference = inputActionResources.right2DPrimaryAxisTouchActionReference;
        }
        /// <summary>
        /// Touch and press use the same frame-edge rule as the other buttons, so a touch that
        /// begins and a press that begins can report Down on different frames.
        /// </summary>
        private void UpdateTouchPadState()
        {
            // Touchpad press edges. GetTouchPadDirection and GetTouchPadAxis depend on these.
            if (isLeftTouchPadPressPerformed == true)
            {
                leftTouchPadPressDown = (isPreLeftTouchPadPressPerformed == false);
                leftTouchPadPress = (isPreLeftTouchPadPressPerformed == true);
                leftTouchPadPressUp = false;
            }
            else
            {
                leftTouchPadPressDown = false;
                leftTouchPadPress = false;
                leftTouchPadPressUp = (isPreLeftTouchPadPressPerformed == true);
            }

            if (isRightTouchPadPressPerformed == true)
            {
                rightTouchPadPressDown = (isPreRightTouchPadPressPerformed == false);
                rightTouchPadPress = (isPreRightTouchPadPressPerformed == true);
                rightTouchPadPressUp = false;
            }
            else
            {
                rightTouchPadPressDown = false;
                rightTouchPadPress = false;
                rightTouchPadPressUp = (isPreRightTouchPadPressPerformed == true);
            }

            // Example: a finger rests on the pad from frame 10 and presses on frame 14. Touch Down
            // is on frame 10 and touch is held from frame 11. Press Down is on frame 14 and press
            // is held from frame 15.
            if (isLeftTouchPadTouchPerformed == true)
            {
                leftTouchPadTouchDown = (isPreLeftTouchPadTouchPerformed == false);
                leftTouchPadTouch = (isPreLeftTouchPadTouchPerformed == true);
                leftTouchPadTouchUp = false;
            }
            else
            {
                leftTouchPadTouchDown = false;
                leftTouchPadTouch = false;
                leftTouchPadTouchUp = (isPreLeftTouchPadTouchPerformed == true);
            }

            // The right touch uses the same rule with its own flags.
            if (isRightTouchPadTouchPerformed == true)
            {
                rightTouchPadTouchDown = (isPreRightTouchPadTouchPerformed == false);
                rightTouchPadTouch = (isPreRightTouchPadTouchPerformed == true);
                rightTouchPadTouchUp = false;
            }
            else
            {
                rightTouchPadTouchDown = false;
                rightTouchPadTouch = false;
                rightTouchPadTouchUp = (isPreRightTouchPadTouchPerformed == true);
            }

            // All four previous flags are copied only after every state above has been computed.
            isPreLeftTouchPadPressPerformed = isLeftTouchPadPressPerformed;
            isPreRightTouchPadPressPerformed = isRightTouchPadPressPerformed;
            isPreLeftTouchPadTouchPerformed = isLeftTouchPadTouchPerformed;
            isPreRightTouchPadTouchPerformed = isRightTouchPadTouchPerformed;
        }
        /// <summary>
        /// The axis values and the press and touch flags come from separate actions. Press and
        /// touch state are therefore edge-detected independently of the axis.
        /// </summary>
        private void EnableTouchPadButtonEvent()
        {
            // The value actions get plain value handlers rather than flag handlers. The axis
            // therefore keeps updating whether or not the press or touch action is performed.
            if (leftTouchPadValueActionReference != null && leftTouchPadValueActionReference.action != null)
            {
                leftTouchPadValueActionReference.action.started += UpdateLeftTouchPadValue;
                leftTouchPadValueActionReference.action.performed += UpdateLeftTouchPadValue;
                leftTouchPadValueActionReference.action.canceled += UpdateLeftTouchPadValue;
            }

            if (rightTouchPadValueActionReference != null && rightTouchPadValueActionReference.action != null)
            {
                rightTouchPadValueActionReference.action.started += UpdateRightTouchPadValue;
                rightTouchPadValueActionReference.action.performed += UpdateRightTouchPadValue;
                rightTouchPadValueActionReference.action.canceled += UpdateRightTouchPadValue;
            }

            // Press and touch actions get separate sets of handlers, so their flags stay
            // independent.
            if (leftTouchPadPressActionReference != null && leftTouchPadPressActionReference.action != null)
            {
                leftTouchPadPressActionReference.action.started += OnLeftTouchPadPressActionStarted;
                leftTouchPadPressActionReference.action.performed += OnLeftTouchPadPressActionPerformed;
                leftTouchPadPressActionReference.action.canceled += OnLeftTouchPadPressActionCanceled;
            }

            if (rightTouchPadPressActionReference != null && rightTouchPadPressActionReference.action != null)
            {
                rightTouchPadPressActionReference.action.started += OnRightTouchPadPressActionStarted;
                rightTouchPadPressActionReference.action.performed += OnRightTouchPadPressActionPerformed;
                rightTouchPadPressActionReference.action.canceled += OnRightTouchPadPressActionCanceled;
            }

            if (leftTouchPadTouchActionReference != null && leftTouchPadTouchActionReference.action != null)
            {
                leftTouchPadTouchActionReference.action.started += OnLeftTouchPadTouchActionStarted;
                leftTouchPadTouchActionReference.action.performed += OnLeftTouchPadTouchActionPerformed;
                leftTouchPadTouchActionReference.action.canceled += OnLeftTouchPadTouchActionCanceled;
            }

            if (rightTouchPadTouchActionReference != null && rightTouchPadTouchActionReference.action != null)
            {
                rightTouchPadTouchActionReference.action.started += OnRightTouchPadTouchActionStarted;
                rightTouchPadTouchActionReference.action.performed += OnRightTouchPadTouchActionPerformed;
                rightTouchPadTouchActionReference.action.canceled += OnRightTouchPadTouchActionCanceled;
            }
        }
        /// <summary>
        /// Removes every handler that EnableTouchPadButtonEvent added, under the same null checks.
        /// </summary>
        private void DisableTouchPadButtonEvent()
        {
            if (leftTouchPadValueActionReference != null && leftTouchPadValueActionReference.action != null)
            {
                leftTouchPadValueActionReference.action.started -= UpdateLeftTouchPadValue;
                leftTouchPadValueActionReference.action.performed -= UpdateLeftTouchPadValue;
                leftTouchPadValueActionReference.action.canceled -= UpdateLeftTouchPadValue;
            }

            if (rightTouchPadValueActionReference != null && rightTouchPadValueActionReference.action != null)
            {
                rightTouchPadValueActionReference.action.started -= UpdateRightTouchPadValue;
                rightTouchPadValueActionReference.action.performed -= UpdateRightTouchPadValue;
                rightTouchPadValueActionReference.action.canceled -= UpdateRightTouchPadValue;
            }

            if (leftTouchPadPressActionReference != null && leftTouchPadPressActionReference.action != null)
            {
                leftTouchPadPressActionReference.action.started -= OnLeftTouchPadPressActionStarted;
                leftTouchPadPressActionReference.action.performed -= OnLeftTouchPadPressActionPerformed;
                leftTouchPadPressActionReference.action.canceled -= OnLeftTouchPadPressActionCanceled;
            }

            if (rightTouchPadPressActionReference != null && rightTouchPadPressActionReference.action != null)
            {
                rightTouchPadPressActionReference.action.started -= OnRightTouchPadPressActionStarted;
                rightTouchPadPressActionReference.action.performed -= OnRightTouchPadPressActionPerformed;
                rightTouchPadPressActionReference.action.canceled -= OnRightTouchPadPressActionCanceled;
            }

            if (leftTouchPadTouchActionReference != null && leftTouchPadTouchActionReference.action != null)
            {
                leftTouchPadTouchActionReference.action.started -= OnLeftTouchPadTouchActionStarted;
                leftTouchPadTouchActionReference.action.performed -= OnLeftTouchPadTouchActionPerformed;
                leftTouchPadTouchActionReference.action.canceled -= OnLeftTouchPadTouchActionCanceled;
            }

            if (rightTouchPadTouchActionReference != null && rightTouchPadTouchActionReference.action != null)
            {
                rightTouchPadTouchActionReference.action.started -= OnRightTouchPadTouchActionStarted;
                rightTouchPadTouchActionReference.action.performed -= OnRightTouchPadTouchActionPerformed;
                rightTouchPadTouchActionReference.action.canceled -= OnRightTouchPadTouchActionCanceled;
            }
        }
        /// <summary>
        /// This also runs on cancel, so the stored axis takes whatever value the action reports
        /// when the touch ends.
        /// </summary>
        private void UpdateLeftTouchPadValue(InputAction.CallbackContext ctx)
        {
            leftTouchPadValue = ctx.ReadValue<Vector2>();
        }
        /// <summary>
        /// Same as the left handler, for the right pad.
        /// </summary>
        private void UpdateRightTouchPadValue(InputAction.CallbackContext ctx)
        {
            rightTouchPadValue = ctx.ReadValue<Vector2>();
        }
        /// <summary>
        /// The touchpad press callbacks store ctx.performed like the other buttons, so the flag is
        /// true only from performed until canceled.
        /// </summary>
        private void OnLeftTouchPadPressActionStarted(InputAction.CallbackContext ctx)
        {
            isLeftTouchPadPressPerformed = ctx.performed;
        }
        private void OnLeftTouchPadPressActionPerformed(InputAction.CallbackContext ctx)
        {
            isLeftTouchPadPressPerformed = ctx.performed;
        }
        private void OnLeftTouchPadPressActionCanceled(InputAction.CallbackContext ctx)
        {
            isLeftTouchPadPressPerformed = ctx.performed;
        }
        private void OnRightTouchPadPressActionStarted(InputAction.CallbackContext ctx)
        {
            isRightTouchPadPressPerformed = ctx.performed;
        }
        private void OnRightTouchPadPressActionPerformed(InputAction.CallbackContext ctx)
        {
            isRightTouchPadPressPerformed = ctx.performed;
        }
        private void OnRightTouchPadPressActionCanceled(InputAction.CallbackContext ctx)
        {
            isRightTouchPadPressPerformed = ctx.performed;
        }
        /// <summary>
        /// The touchpad touch callbacks follow the same pattern and write only the touch flags.
        /// </summary>
        private void OnLeftTouchPadTouchActionStarted(InputAction.CallbackContext ctx)
        {
            isLeftTouchPadTouchPerformed = ctx.performed;
        }
        private void OnLeftTouchPadTouchActionPerformed(InputAction.CallbackContext ctx)
        {
            isLeftTouchPadTouchPerformed = ctx.performed;
        }
        private void OnLeftTouchPadTouchActionCanceled(InputAction.CallbackContext ctx)
        {
            isLeftTouchPadTouchPerformed = ctx.performed;
        }
        private void OnRightTouchPadTouchActionStarted(InputAction.CallbackContext ctx)
        {
            isRightTouchPadTouchPerformed = ctx.performed;
        }
        private void OnRightTouchPadTouchActionPerformed(InputAction.CallbackContext ctx)
        {
            isRightTouchPadTouchPerformed = ctx.performed;
        }
        private void OnRightTouchPadTouchActionCanceled(InputAction.CallbackContext ctx)
        {
            isRightTouchPadTouchPerformed = ctx.performed;
        }
        #endregion

        #region Trigger
        /// <summary>
        /// Copies the two value references and the two press references for the trigger.
        /// </summary>
        private void InitTriggerActionReference()
        {
            leftTriggerValueActionReference = inputActionResources.leftTriggerValueActionReference;
            rightTriggerValueActionReference = inputActionResources.rightTriggerValueActionReference;
            leftTriggerPressActionReference = inputActionResources.leftTriggerPressActionReference;
            rightTriggerPressActionReference = inputActionResources.rightTriggerPressActionReference;
        }
        /// <summary>
        /// Trigger press edges come from the press action only. The analog trigger value is stored
        /// separately and does not affect Down, Press or Up.
        /// </summary>
        private void UpdateTriggerState()
        {
            // Example: the press flag turns true on frame 7 and false on frame 9. That gives Down
            // on frame 7, Press on frame 8 and Up on frame 9.
            if (isLeftTriggerPressPerformed == true)
            {
                leftTriggerPressDown = (isPreLeftTriggerPressPerformed == false);
                leftTriggerPress = (isPreLeftTriggerPressPerformed == true);
                leftTriggerPressUp = false;
            }
            else
            {
                leftTriggerPressDown = false;
                leftTriggerPress = false;
                leftTriggerPressUp = (isPreLeftTriggerPressPerformed == true);
            }

            if (isRightTriggerPressPerformed == true)
            {
                rightTriggerPressDown = (isPreRightTriggerPressPerformed == false);
                rightTriggerPress = (isPreRightTriggerPressPerformed == true);
                rightTriggerPressUp = false;
            }
            else
            {
                rightTriggerPressDown = false;
                rightTriggerPress = false;
                rightTriggerPressUp = (isPreRightTriggerPressPerformed == true);
            }

            // Stored after both hands so that the next Update can detect edges.
            isPreLeftTriggerPressPerformed = isLeftTriggerPressPerformed;
            isPreRightTriggerPressPerformed = isRightTriggerPressPerformed;
        }
        private void EnableTriggerButtonEvent()
        {
            // The value handlers run on started, performed and canceled, so the stored value
            // follows the action through its whole cycle.
            if (leftTriggerValueActionReference != null && leftTriggerValueActionReference.action != null)
            {
                leftTriggerValueActionReference.action.started += UpdateLeftTriggerValue;
                leftTriggerValueActionReference.action.performed += UpdateLeftTriggerValue;
                leftTriggerValueActionReference.action.canceled += UpdateLeftTriggerValue;
            }

            if (rightTriggerValueActionReference != null && rightTriggerValueActionReference.action != null)
            {
                rightTriggerValueActionReference.action.started += UpdateRightTriggerValue;
                rightTriggerValueActionReference.action.performed += UpdateRightTriggerValue;
                rightTriggerValueActionReference.action.canceled += UpdateRightTriggerValue;
            }

            // The press handlers feed the flags that UpdateTriggerState uses.
            if (leftTriggerPressActionReference != null && leftTriggerPressActionReference.action != null)
            {
                leftTriggerPressActionReference.action.started += OnLeftTriggerClickActionStarted;
                leftTriggerPressActionReference.action.performed += OnLeftTriggerClickActionPerformed;
                leftTriggerPressActionReference.action.canceled += OnLeftTriggerClickActionCanceled;
            }

            if (rightTriggerPressActionReference != null && rightTriggerPressActionReference.action != null)
            {
                rightTriggerPressActionReference.action.started += OnRightTriggerClickActionStarted;
                rightTriggerPressActionReference.action.performed += OnRightTriggerClickActionPerformed;
                rightTriggerPressActionReference.action.canceled += OnRightTriggerClickActionCanceled;
            }
        }
        /// <summary>
        /// Mirror of EnableTriggerButtonEvent.
        /// </summary>
        private void DisableTriggerButtonEvent()
        {
            if (leftTriggerValueActionReference != null && leftTriggerValueActionReference.action != null)
            {
                leftTriggerValueActionReference.action.started -= UpdateLeftTriggerValue;
                leftTriggerValueActionReference.action.performed -= UpdateLeftTriggerValue;
                leftTriggerValueActionReference.action.canceled -= UpdateLeftTriggerValue;
            }

            if (rightTriggerValueActionReference != null && rightTriggerValueActionReference.action != null)
            {
                rightTriggerValueActionReference.action.started -= UpdateRightTriggerValue;
                rightTriggerValueActionReference.action.performed -= UpdateRightTriggerValue;
                rightTriggerValueActionReference.action.canceled -= UpdateRightTriggerValue;
            }

            if (leftTriggerPressActionReference != null && leftTriggerPressActionReference.action != null)
            {
                leftTriggerPressActionReference.action.started -= OnLeftTriggerClickActionStarted;
                leftTriggerPressActionReference.action.performed -= OnLeftTriggerClickActionPerformed;
                leftTriggerPressActionReference.action.canceled -= OnLeftTriggerClickActionCanceled;
            }

            if (rightTriggerPressActionReference != null && rightTriggerPressActionReference.action != null)
            {
                rightTriggerPressActionReference.action.started -= OnRightTriggerClickActionStarted;
                rightTriggerPressActionReference.action.performed -= OnRightTriggerClickActionPerformed;
                rightTriggerPressActionReference.action.canceled -= OnRightTriggerClickActionCanceled;
            }
        }
        /// <summary>
        /// This logs on every callback of the trigger value action, including each performed update
        /// while the trigger moves.
        /// </summary>
        private void UpdateLeftTriggerValue(InputAction.CallbackContext ctx)
        {
            // ReadValue<float> needs the trigger value action to produce a float. The result is
            // stored as delivered, without clamping.
            leftTriggerValue = ctx.ReadValue<float>();
            // The reference used for the name is non-null here, because this handler is subscribed
            // only when the reference and its action exist.
            Debug.Log($"[VRTest::UpdateLeftTriggerValue] {leftTriggerValueActionReference.action.name}, value: {leftTriggerValue}");
        }
        /// <summary>
        /// Same as the left handler, for the right trigger.
        /// </summary>
        private void UpdateRightTriggerValue(InputAction.CallbackContext ctx)
        {
            rightTriggerValue = ctx.ReadValue<float>();
            Debug.Log($"[VRTest::UpdateRightTriggerValue] {rightTriggerValueActionReference.action.name}, value: {rightTriggerValue}");
        }
        /// <summary>
        /// The trigger press callbacks store ctx.performed, so the flag is true from performed
        /// until canceled.
        /// </summary>
        private void OnLeftTriggerClickActionStarted(InputAction.CallbackContext ctx)
        {
            isLeftTriggerPressPerformed = ctx.performed;
        }
        private void OnLeftTriggerClickActionPerformed(InputAction.CallbackContext ctx)
        {
            isLeftTriggerPressPerformed = ctx.performed;
        }
        private void OnLeftTriggerClickActionCanceled(InputAction.CallbackContext ctx)
        {
            isLeftTriggerPressPerformed = ctx.performed;
        }
        /// <summary>
        /// The right trigger callbacks write only the right flag.
        /// </summary>
        private void OnRightTriggerClickActionStarted(InputAction.CallbackContext ctx)
        {
            isRightTriggerPressPerformed = ctx.performed;
        }
        private void OnRightTriggerClickActionPerformed(InputAction.CallbackContext ctx)
        {
            isRightTriggerPressPerformed = ctx.performed;
        }
        private void OnRightTriggerClickActionCanceled(InputAction.CallbackContext ctx)
        {
            isRightTriggerPressPerformed = ctx.performed;
        }
        #endregion
    }
}
