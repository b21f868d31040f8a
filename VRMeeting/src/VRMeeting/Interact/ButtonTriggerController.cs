using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Interact
{
    /// <summary>
    /// Runs its reactions when its button (an InteractButton) is clicked.
    /// </summary>
    public class ButtonTriggerController : TriggerControllerBase
    {
        /// <summary>
        /// Set for a button shared with the other users of the room.
        /// </summary>
        public bool isMultiPlayer = false;

        public void SetupButton(GameObject inButtonObj)
        {
            inButtonObj.GetComponent<InteractButton>().onClick.AddListener(OnButtonClick);
        }

        private void OnButtonClick()
        {
            RunReactions(false);
        }
    }
}
