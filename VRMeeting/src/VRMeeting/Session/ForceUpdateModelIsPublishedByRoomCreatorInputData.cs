using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// The body of the web API request that marks models of a room as published by its creator.
    /// </summary>
    [Serializable]
    public class ForceUpdateModelIsPublishedByRoomCreatorInputData
    {
        public long[] ids;
        public string belongRoomToken;
        public bool isPublishedByRoomCreator;
    }
}
