/*
 * Times are stored in UTC and shown in the site's local time zone.
 */
using System;

namespace NorteNor.Modules.xBlog
{
    public static class xUserTime
    {
        public static DateTime UtcTime()
        {
            return DateTime.UtcNow;
        }

        /// <summary>
        /// local → UTC (values already in UTC are kept)
        /// </summary>
        public static DateTime UtcTime(DateTime Local)
        {
            if (Local.Kind == DateTimeKind.Utc) return Local;
            return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(Local, DateTimeKind.Unspecified), TimeZoneInfo.Local);
        }

        public static DateTime LocalTime()
        {
            return LocalTime(DateTime.UtcNow);
        }

        /// <summary>
        /// UTC → local
        /// </summary>
        public static DateTime LocalTime(DateTime Utc)
        {
            if (Utc.Kind == DateTimeKind.Local) return Utc;
            return DateTime.SpecifyKind(TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(Utc, DateTimeKind.Utc), TimeZoneInfo.Local), DateTimeKind.Unspecified);
        }
    }
}
