using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.Gizmo3D
{
    /// <summary>
    /// Keeps each user's setting of whether others may ask them for control of their models; a
    /// user whose setting is not known allows it.
    /// </summary>
    public class ModelControlHelper : MonoBehaviour
    {
        private readonly Dictionary<string, bool> allowPermissionRequestByUser = new Dictionary<string, bool>();

        public void SetAllowPermissionRequest(string userId, bool isAllowed)
        {
            Debug.Log("[ModelControlHelper][SetAllowPermissionRequest] " + userId + ": " + isAllowed);
            allowPermissionRequestByUser[userId] = isAllowed;
        }

        public bool IsAllowPermissionRequest(string userId)
        {
            bool isAllowed;
            return !allowPermissionRequestByUser.TryGetValue(userId, out isAllowed) || isAllowed;
        }
    }
}
