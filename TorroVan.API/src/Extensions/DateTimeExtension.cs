using System;

namespace TorroVan.Extensions
{
    /// <summary>
    /// Time zone shifts of dates.
    /// </summary>
    public static class DateTimeExtension
    {
        /// <summary>
        /// The universal time given as the time of the zone.
        /// </summary>
        public static DateTime UtcToLocal(this DateTime utc, TimeZoneInfo zone)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Utc), zone);
        }
    }
}
