using UnityEngine;

namespace VRMeeting.Teleport
{
    /// <summary>
    /// An object the teleport ray hits; its tag tells whether the user may land on it.
    /// </summary>
    public class TeleportableObject : MonoBehaviour
    {
        public TeleportingTag CurrentTeleportingTag = TeleportingTag.Valid;
    }
}
