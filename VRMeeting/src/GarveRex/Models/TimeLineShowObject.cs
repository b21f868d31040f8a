using System;

namespace GarveRex.Models
{
    [Serializable]
    public class TimeLineShowObject : ShowObject
    {
        /// <summary>
        /// Seconds after the timeline starts.
        /// </summary>
        public float startTime;
    }
}
