using System;

namespace GarveRex.Models
{
    [Serializable]
    public class TimeLinePlayAudio : PlayAudio
    {
        /// <summary>
        /// Seconds after the timeline starts.
        /// </summary>
        public float startTime;
    }
}
