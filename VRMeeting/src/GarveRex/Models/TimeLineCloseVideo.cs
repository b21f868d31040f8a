using System;

namespace GarveRex.Models
{
    [Serializable]
    public class TimeLineCloseVideo : StopVideo
    {
        /// <summary>
        /// Seconds after the timeline starts.
        /// </summary>
        public float startTime;
    }
}
