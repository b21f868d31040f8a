/*
 * Holds, as an asset created from the editor's asset menu, the Input System action references for
 * eye gaze and for each hand's menu, grip, trigger, touch pad and secondary button, gathering all
 * of these inputs in one place.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace CommonComponent
{
    [CreateAssetMenu(fileName = "OpenXR Input Action Resources", menuName = "Create Input Action Resources File")]
    [System.Serializable]
    public class OpenXRInputActionResources : ScriptableObject
    {
        /// <summary>
        /// Header attributes only group the fields in the inspector; every reference starts null
        /// and stays so until it is assigned in the asset.
        /// </summary>
        [Header("Eye Gaze")]
        [SerializeField]
        public InputActionReference eyeGazeEyePositionActionReference = null;
        [SerializeField]
        public InputActionReference eyeGazeEyeRotationActionReference = null;
        [SerializeField]
        public InputActionReference eyeGazeEyeTrackedActionReference = null;

        [Header("Menu")]
        [SerializeField]
        public InputActionReference leftMenuPressActionReference = null;
        [SerializeField]
        public InputActionReference rightMenuPressActionReference = null;

        [Header("Grip")]
        [SerializeField]
        public InputActionReference leftGripPressActionReference = null;
        [SerializeField]
        public InputActionReference rightGripPressActionReference = null;

        /// <summary>
        /// Each trigger has both an analog value action and a separate press action, one pair per
        /// hand.
        /// </summary>
        [Header("Trigger")]
        [SerializeField]
        public InputActionReference leftTriggerValueActionReference = null;
        [SerializeField]
        public InputActionReference rightTriggerValueActionReference = null;
        [SerializeField]
        public InputActionReference leftTriggerPressActionReference = null;
        [SerializeField]
        public InputActionReference rightTriggerPressActionReference = null;

        /// <summary>
        /// The primary 2D axis gets three actions per hand: its axis value, a press and a touch.
        /// </summary>
        [Header("Touch Pad")]
        [SerializeField]
        public InputActionReference left2DPrimaryAxisValueActionReference = null;
        [SerializeField]
        public InputActionReference right2DPrimaryAxisValueActionReference = null;
        [SerializeField]
        public InputActionReference left2DPrimaryAxisPressActionReference = null;
        [SerializeField]
        public InputActionReference right2DPrimaryAxisPressActionReference = null;
        [SerializeField]
        public InputActionReference left2DPrimaryAxisTouchActionReference = null;
        [SerializeField]
        public InputActionReference right2DPrimaryAxisTouchActionReference = null;

        [Header("Secondary")]
        [SerializeField]
        public InputActionReference leftSecondaryButtonActionReference = null;
        [SerializeField]
        public InputActionReference rightSecondaryButtonActionReference = null;
    }
}
