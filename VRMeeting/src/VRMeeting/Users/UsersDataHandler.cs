using System.Collections.Generic;

namespace VRMeeting.Users
{
    public class UsersDataHandler
    {
        /// <summary>
        /// The local user; null until a room is joined.
        /// </summary>
        public UserData Me;

        /// <summary>
        /// The ids of the players in the room, as the room state last told.
        /// </summary>
        public List<string> OnlineUserIds = new List<string>();
    }
}
