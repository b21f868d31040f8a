// Stand-in for SyncImage's Agora engine service (the video engine that encodes shared screens): only
// the size the encoder is configured to send, which the host may set (1280x720 unless it does).
using UnityEngine;

namespace SyncImage
{
    public class AgoraEngineService
    {
        public static Vector2Int EncodeSize = new Vector2Int(1280, 720);

        public Vector2Int GetEncodeSize() => EncodeSize;
    }
}
