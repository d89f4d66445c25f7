/*
 * Shorthands that forward to a ToString(bool, IFormatProvider) extension from IPSxCore.Notifier.
 * The DateTime overload that takes only a provider passes true for isDateOnly, and the TimeSpan
 * overload always passes false.
 */
using System;
using IPSxCore.Notifier;

namespace IPSxCore.Extensions
{
    public static class DateTimeExtensions
    {
        public static string ToAgoString(this DateTime date, IFormatProvider formatProvider) => date.ToString(true ,formatProvider);
        public static string ToAgoString(this DateTime date, bool isDateOnly = true, IFormatProvider formatProvider = null) => date.ToString(isDateOnly ,formatProvider);
        public static string ToAgoString(this TimeSpan timeSpan, IFormatProvider formatProvider = null) => timeSpan.ToString(false ,formatProvider);
    }
}
