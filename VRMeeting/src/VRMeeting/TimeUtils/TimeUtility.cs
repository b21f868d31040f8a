using System;

namespace VRMeeting.TimeUtils
{
    public static class TimeUtility
    {
        /// <summary>
        /// The UTC time of a Unix time stamp in seconds.
        /// </summary>
        public static DateTime GetDateTimeFromTimeStamp(long timeStamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(timeStamp).UtcDateTime;
        }
    }
}
