/*
 * Shows or hides one object as a trigger or timeline reaction.
 */
using UnityEngine;

namespace VRMeeting.Interact
{
    /// <summary>
    /// Shows or hides an object.
    /// </summary>
    public class InteractObject : InteractReactionBase
    {
        private GameObject theObject = null;

        public void SetupSource(GameObject inObject)
        {
            theObject = inObject;
        }

        public override void Execute(bool execute)
        {
            Debug.Log("[InteractObject][Execute] " + id + ": " + execute);
            // The flag maps straight to the active state, so an undone show hides the object
            // again.
            theObject.SetActive(execute);
        }
    }
}
