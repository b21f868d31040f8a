using System;

namespace GarveRex.Models
{
    [Serializable]
    public class TimeLineCloseWeb : CloseWeb
    {
        /// <summary>
        /// Seconds after the timeline starts.
        /// </summary>
        public float startTime;
    }
}
