using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// One spawn point: avatars appear within avatarSpawnRadius of the position, facing the rotation.
    /// </summary>
    public class VRMeetingAvatarSpawnInfo : MonoBehaviour
    {
        public Vector3 avatarSpawnPosition;
        public Quaternion avatarSpawnRotation = Quaternion.identity;
        public float avatarSpawnRadius;
    }
}
