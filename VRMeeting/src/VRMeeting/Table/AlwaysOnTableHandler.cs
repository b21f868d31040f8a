using UnityEngine;

namespace VRMeeting.Table
{
    /// <summary>
    /// Marks a table that is always there: a table of the scene itself, not one placed for a meeting.
    /// </summary>
    public class AlwaysOnTableHandler : MonoBehaviour
    {
    }
}
