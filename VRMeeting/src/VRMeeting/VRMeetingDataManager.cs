using UnityEngine;
using VRMeeting.Session;
using VRMeeting.Users;

namespace VRMeeting
{
    /// <summary>
    /// The meeting's data: the session (the file room joined) and its users.
    /// </summary>
    public class VRMeetingDataManager : MonoBehaviour
    {
        public static VRMeetingDataManager instance;

        public SessionDataHandler SessionData { get; } = new SessionDataHandler();
        public UsersDataHandler UsersData { get; } = new UsersDataHandler();

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
