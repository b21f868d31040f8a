namespace VRMeeting.Events
{
    /// <summary>
    /// The file browser opened a 3D model file: its url, name, size in bytes and last update (Unix
    /// seconds), and whether it is a polygon-streaming (XRG) model.
    /// </summary>
    public class Open3DModelFileEvent
    {
        public readonly string url;
        public readonly string objectName;
        public readonly long fileSize;
        public readonly long updateTimeStamp;
        public readonly bool isPolygonStreaming;

        public Open3DModelFileEvent( string inUrl, string inObjectName, long inFileSize, long inUpdateTimeStamp, bool inIsPolygonStreaming )
        {
            url = inUrl;
            objectName = inObjectName;
            fileSize = inFileSize;
            updateTimeStamp = inUpdateTimeStamp;
            isPolygonStreaming = inIsPolygonStreaming;
        }
    }
}
