/*
 * Maps arrangement names to Arrangement values by their position in a fixed name list, and exposes
 * that list localized for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WPFLocalizeExtension.Engine;

namespace IPSxCore
{
    public static class ArrangementHelper
    {
        public static IEnumerable<string> All => names.Select(n => LocalizeDictionary.GetString(n));
        /// <summary>
        /// Compares case-insensitively under the invariant culture and casts the first matching
        /// position to Arrangement, so "splitauto" gives 1; null or unknown text returns Disabled.
        /// </summary>
        public static Arrangement Parse(string value)
        {
            int index = 0;

            foreach (var name in names)
            {
                if (string.Equals(name, value, StringComparison.InvariantCultureIgnoreCase))
                    return (Arrangement)index;

                index++;
            }

            return Arrangement.Disabled;
        }
        /// <summary>
        /// Order must follow the enum's numeric values, because Parse casts the position directly.
        /// </summary>
        private static string[] names = 
        {
            nameof(Arrangement.Disabled),
            nameof(Arrangement.SplitAuto),
            nameof(Arrangement.SplitVertically),
            nameof(Arrangement.SplitHorizontally),
            nameof(Arrangement.FoldHorizontally),
            nameof(Arrangement.MergeAuto),
            nameof(Arrangement.MergeVertically),
            nameof(Arrangement.MergeHorizontally)
        };
    }
}
