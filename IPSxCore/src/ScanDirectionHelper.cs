/*
 * Supplies localized display names for the three scan direction choices, in key order.
 */
using System.Collections.Generic;
using System.Linq;
using WPFLocalizeExtension.Engine;

namespace IPSxCore {
	public static class ScanDirectionHelper {

		private static readonly string[] Keys = { "AnyDirection", "Horizontal", "Vertical" };

		public static IEnumerable<string> Names => Keys.Select(LocalizeDictionary.GetString);
	}
}
