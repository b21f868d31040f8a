namespace VRMeeting.Session
{
    public class SessionDataHandler
    {
        /// <summary>
        /// The file room joined; null while in no room.
        /// </summary>
        public FileRoomData CurrentFileRoomData;
    }
}
