using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Marks an object as a spawn location of the room; its spawn points are the
    /// VRMeetingAvatarSpawnInfo components on the same object.
    /// </summary>
    public class VRMeetingAvatarSpawnLocations : MonoBehaviour
    {
    }
}
