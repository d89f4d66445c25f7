/*
 * Maps NLog's FileArchivePeriod values to and from invariant names, localized display strings and
 * list indexes, so a period can be stored as text or as a position in a list. Names and Values are
 * parallel arrays: index i in one matches index i in the other, and every lookup goes through that
 * shared index. A name or index that matches nothing falls back to Day, the first entry.
 */
using NLog.Targets;
using System.Linq;
using System.Collections.Generic;
using WPFLocalizeExtension.Engine;
using NlogFile = NLog.Targets.FileTarget;

namespace IPSxCore
{
    public static class ArchivePeriodHelper
    {
        /// <summary>
        /// Invariant enum names used for parsing and as suffixes of localization keys; the order
        /// must stay in step with Values, because Parse returns Values[i] for the Names[i] it
        /// matches.
        /// </summary>
        private static readonly string[] Names = new string[]{ FileArchivePeriod.Day      .ToString(),
                                                               FileArchivePeriod.Sunday   .ToString(),
                                                               FileArchivePeriod.Monday   .ToString(),
                                                               FileArchivePeriod.Tuesday  .ToString(),
                                                               FileArchivePeriod.Wednesday.ToString(),
                                                               FileArchivePeriod.Thursday .ToString(),
                                                               FileArchivePeriod.Friday   .ToString(),
                                                               FileArchivePeriod.Saturday .ToString(),
                                                               FileArchivePeriod.Month    .ToString(),
                                                               FileArchivePeriod.Year     .ToString(),
                                                             };

        /// <summary>
        /// This order defines the integer code used by FromInt and ToInt, so inserting or
        /// reordering entries changes the meaning of any stored index; for example 0 is Day and 8
        /// is Month.
        /// </summary>
        internal static readonly FileArchivePeriod[] Values = new FileArchivePeriod[]{ FileArchivePeriod.Day      ,
                                                                                       FileArchivePeriod.Sunday   ,
                                                                                       FileArchivePeriod.Monday   ,
                                                                                       FileArchivePeriod.Tuesday  ,
                                                                                       FileArchivePeriod.Wednesday,
                                                                                       FileArchivePeriod.Thursday ,
                                                                                       FileArchivePeriod.Friday   ,
                                                                                       FileArchivePeriod.Saturday ,
                                                                                       FileArchivePeriod.Month    ,
                                                                                       FileArchivePeriod.Year     ,
                                                                                     };

        /// <summary>
        /// Looks up the key "ArchiveEach" plus each enum name, e.g. ArchiveEachMonth, in the
        /// current localization dictionary. Items come in Values order, so an item's position is
        /// the index FromInt expects.
        /// </summary>
        public static IEnumerable<string> All => Names.Select(n => LocalizeDictionary.GetString("ArchiveEach" + n));

        /// <summary>
        /// The comparison ignores case under the invariant culture, so "month" and "MONTH" both
        /// give Month; unknown text gives Day rather than an exception.
        /// </summary>
        public static FileArchivePeriod Parse(string value)
        {
            for (int i = 0; i < Names.Length; i++)
                if (string.Equals(Names[i], value, System.StringComparison.InvariantCultureIgnoreCase)) return Values[i];
            return FileArchivePeriod.Day;
        }

        /// <summary>
        /// Out-of-range indexes, negatives included, give Values[0], which is Day; e.g. 9 gives
        /// Year and 10 gives Day.
        /// </summary>
        public static FileArchivePeriod FromInt(int value) { if (value >= 0 && value < Values.Length) return Values[value]; else return Values[0]; }
        /// <summary>
        /// Linear search for the value's position; a period not listed in Values gives 0, the same
        /// code as Day.
        /// </summary>
        public static int ToInt(FileArchivePeriod value) { for (int i = 0; i < Values.Length; i++) if (Values[i] == value) return i; return 0; }
    }
}
