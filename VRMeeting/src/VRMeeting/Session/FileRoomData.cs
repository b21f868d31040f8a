using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// A file room as the room service answers a join: token identifies the room in later requests.
    /// </summary>
    [Serializable]
    public class FileRoomData
    {
        public string token;
        public string creator;
        public string customScene;
        public bool isPersonalOffice;
    }
}
