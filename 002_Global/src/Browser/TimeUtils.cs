/*
 * Converts between DateTime and seconds counted from the Unix epoch in UTC. FromSecondsSinceEpoch
 * adds the seconds to the epoch and returns local time. ToSecondsSinceEpoch converts to UTC first,
 * so a value of unspecified kind is treated as local.
 */
using System;

namespace Global.Browser
{
    public class TimeUtils
    {
        protected static readonly DateTime _utcLinuxStartEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime FromSecondsSinceEpoch(double time)
        {
            DateTime utcTime = _utcLinuxStartEpoch;
            utcTime = utcTime.AddSeconds(time);
            return utcTime.ToLocalTime();
        }

        public static double ToSecondsSinceEpoch(DateTime time)
        {
            return (time.ToUniversalTime() - _utcLinuxStartEpoch).TotalSeconds;
        }
    }
}
