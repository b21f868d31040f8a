/*
 * PlayVideo reaction on videoPlayer; TimeLinePlayVideo adds a start time in seconds.
 */
using System;
using UnityEngine;
using UnityEngine.Video;

namespace GarveRex.Models
{
    [Serializable]
    public class PlayVideo : InteractReaction
    {
        public VideoPlayer videoPlayer;
    }
}
