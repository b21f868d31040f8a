/*
 * StopVideo reaction on videoPlayer; its timeline subclass TimeLineCloseVideo adds startTime.
 */
using System;
using UnityEngine;
using UnityEngine.Video;

namespace GarveRex.Models
{
    [Serializable]
    public class StopVideo : InteractReaction
    {
        public VideoPlayer videoPlayer;
    }
}
