using System;

namespace CommonComponent.WebService.Entities
{
    /// <summary>
    /// A 3D model in the room's content list: its file, who shared it and how it is shown. id is 0
    /// until the room has taken the model; the time stamps are Unix seconds (UTC).
    /// </summary>
    [Serializable]
    public class ContentRoomModelData
    {
        public long id;
        public string url;
        public string objectName;
        public string ownerName;
        public string modelControlOwner;
        public long createTimeStamp;
        public long updateTimeStamp;
        public long fileSize;
        public long textureAccumulatedSize;
        public bool IsPolygonStreaming;
        public int displayGroup;
        public bool isPublishedByRoomCreator;
    }
}
