using System;

namespace GarveRex.Models
{
    [Serializable]
    public class TimeLineStopAnimatior : StopAnimatior
    {
        /// <summary>
        /// Seconds after the timeline starts.
        /// </summary>
        public float startTime;
    }
}
