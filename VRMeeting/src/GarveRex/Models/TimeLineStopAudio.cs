using System;

namespace GarveRex.Models
{
    [Serializable]
    public class TimeLineStopAudio : StopAudio
    {
        /// <summary>
        /// Seconds after the timeline starts.
        /// </summary>
        public float startTime;
    }
}
