/*
 * Turns a DateTime or TimeSpan into a short relative phrase, such as yesterday, last week or a
 * count of days ago, and falls back to ordinary formatting when no phrase fits. SetCulture loads
 * the localized strings once into static arrays, and ToString calls it first. ToString reduces the
 * input to year, month and day differences from now. It then tests them from coarse to fine units,
 * returning at the first match.
 */
using System;

#pragma warning disable CA1716

namespace IPSxCore.Extensions
{
    public static class DateExtension
    {
        /// <summary>
        /// Each key array is read index by index into the string array of the same length below, so
        /// the two orders must stay paired.
        /// </summary>
        private static readonly string[] dayAgoKey   = new[] { "YesterdayLowercase", "TodayLowercase", "TomorrowLowercase" };
        private static readonly string[] agoKey      = new[] { "YearsAgo", "MonthsAgo", "WeeksAgo", "DaysAgo", "HoursAgo", "MinutesAgo", "SecondsAgo" };
        private static readonly string[] lastKey     = new[] { "LastYear", "LastMonth", "LastWeek", "YesterdayLowercase" };
        // culture based
        private static string  nextYearString;
        private static string[] dayAgoString = new string[3];
        private static string[] agoString    = new string[7];
        private static string[] lastString   = new string[4];

        public static void SetCulture()
        {
            // Loading happens once: a non-null nextYearString marks all arrays as filled.
            if (nextYearString != null) return;

            nextYearString = WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("NextYear");
            for (int i = 0; i < 3; i++) {
                dayAgoString[i] = WPFLocalizeExtension.Engine.LocalizeDictionary.GetString(dayAgoKey[i]);
            }
            for (int i = 0; i < 7; i++) {
                agoString[i]    = WPFLocalizeExtension.Engine.LocalizeDictionary.GetString(agoKey[i]);
            }
            for (int i = 0; i < 4; i++) {
                lastString[i]   = WPFLocalizeExtension.Engine.LocalizeDictionary.GetString(lastKey[i]);
            }
        }

        public static string ToString(this object? obj, bool isDateOnly, IFormatProvider? formatProvider = null)
        {
            if (obj == null) return string.Empty;

            SetCulture();

            string result;
            DateTime now = DateTime.Now;
            TimeSpan diff;
            int yearDiff  = 0, monthDiff    = 0, dayDiff  = 0;
            DateTime newObj;

            if (obj is DateTime date)
            {
                newObj = date;
                if (newObj.Date == DateTime.MinValue) return string.Empty;
                // A DateTime of unspecified kind is treated as UTC here. The differences use
                // calendar fields, so Dec 31 against Jan 1 of the next year gives yearDiff -1,
                // which reads as last year rather than yesterday.
                newObj = newObj.ToLocalTime();
                diff     = newObj - now;
                yearDiff = newObj.Year - now.Year;
                monthDiff= newObj.Month- now.Month;
                dayDiff  = newObj.DayOfYear - now.DayOfYear;
            }
            else if (obj is TimeSpan span)
            {
                diff       = span;
                newObj     = DateTime.Today + diff;
                newObj     = newObj.ToLocalTime();
                // Spans are bucketed by days: -40 days gives yearDiff 0, weekDiff -5 and monthDiff
                // -1, so it reads as last month.
                dayDiff    = (int)diff.TotalDays;
                yearDiff   = dayDiff / 365;
                monthDiff  = dayDiff / 30;
            }
            else
            {
                throw new FormatException();
            }

            if (yearDiff == 0) {
                if (dayDiff == -1) // yesterday
                    return dayAgoString[0];
                if (dayDiff ==  1) // tomorrow
                    return dayAgoString[2];

                // Division truncates toward zero, and the week test runs before the month tests.
                // With now March 3, Feb 24 gives dayDiff -7, weekDiff -1 and last week. Six days
                // back within the same month gives weekDiff 0 and falls through to days ago.
                int weekDiff = dayDiff / 7;
                if (weekDiff == -1) // last week
                    return lastString[2];
                if (monthDiff == -1)
                    return lastString[1];
                if (monthDiff < 0) // months ago
                    return string.Format(agoString[1], -monthDiff);
                if (monthDiff == 0) {
                    if (weekDiff < 0) // weeks ago
                        return string.Format(agoString[2], -weekDiff);
                    if (dayDiff < 0) // days ago
                        return string.Format(agoString[3], -dayDiff);
                    if (dayDiff == 0) {
                        if(isDateOnly)
                            return dayAgoString[1];
                        // Only today reaches the clock fields of diff: a time 3 h 30 min earlier
                        // has Hours -3 and gives 3 hours ago.
                        int hourDiff = diff.Hours;
                        if (hourDiff < 0) // hours ago
                            return string.Format(agoString[4], -hourDiff);
                        if (hourDiff == 0) {
                            int minDiff = diff.Minutes;
                            if (minDiff < 0) // minutes ago
                                return string.Format(agoString[5], -minDiff);
                            if (minDiff == 0) {
                                int secDiff = diff.Seconds;
                                if (secDiff <= 0) // seconds ago
                                    return string.Format(agoString[6], -secDiff);
                            }
                        }
                    }
                }
            }
            else {
                if (yearDiff == -1) // last year
                    return lastString[0];
                if (yearDiff == 1)  // next year
                    return nextYearString ?? "next year";
                if (yearDiff < 0)   // years ago
                    return string.Format(agoString[0], -yearDiff);
            }

            // Dates further in the future, later times today and years beyond next year end here.
            // They are formatted from the unconverted input, and a TimeSpan uses the constant
            // format, like 1.02:03:04.
            if (obj is DateTime time)
                result = time.ToString(formatProvider);
            else if (obj is TimeSpan span1)
                result = span1.ToString("c", formatProvider);
            else result = obj.ToString();

            return result;       
        }
    }
}
