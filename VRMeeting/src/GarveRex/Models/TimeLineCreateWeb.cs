using System;

namespace GarveRex.Models
{
    [Serializable]
    public class TimeLineCreateWeb : CreateWeb
    {
        /// <summary>
        /// Seconds after the timeline starts.
        /// </summary>
        public float startTime;
    }
}
