using System;

namespace GarveRex.Models
{
    [Serializable]
    public class TimeLinePlayAnimatior : PlayAnimatior
    {
        /// <summary>
        /// Seconds after the timeline starts.
        /// </summary>
        public float startTime;
    }
}
