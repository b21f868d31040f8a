using System;

namespace GarveRex.Models
{
    [Serializable]
    public class TimeLineHideObject : HideObject
    {
        /// <summary>
        /// Seconds after the timeline starts.
        /// </summary>
        public float startTime;
    }
}
