using UnityEngine;

namespace VRMeeting.Interact
{
    /// <summary>
    /// A reaction of a custom scene's trigger or timeline on one source object (id is the source's
    /// name): Execute(true) starts it (play, open, show), Execute(false) stops it.
    /// </summary>
    public abstract class InteractReactionBase : MonoBehaviour
    {
        public string id = "";
        /// <summary>
        /// Set for the reactions of a button shared with the other users of the room.
        /// </summary>
        public bool isMultiPlayer = false;

        public abstract void Execute(bool execute);
    }
}
