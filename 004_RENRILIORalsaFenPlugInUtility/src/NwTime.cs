using System;

namespace RENRILIO.RalsaFen.PlugInUtility
{
    /// <summary>
    /// Converts between DateTime and the server's time stamps, seconds since 1970-01-01 UTC.
    /// </summary>
    public static class NwTime
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long ConvertDateTimeToUnixTime(DateTime utc)
        {
            return (long)(utc.ToUniversalTime() - epoch).TotalSeconds;
        }

        /// <summary>
        /// Returns local time, the way the time stamps are shown.
        /// </summary>
        public static DateTime ConvertUnixTimeToDateTime(long unixTime)
        {
            return epoch.AddSeconds(unixTime).ToLocalTime();
        }
    }
}
