using System;

namespace GarveRex.Models
{
    [Serializable]
    public class TimeLinePlayVideo : PlayVideo
    {
        /// <summary>
        /// Seconds after the timeline starts.
        /// </summary>
        public float startTime;
    }
}
