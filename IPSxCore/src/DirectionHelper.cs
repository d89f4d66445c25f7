/*
 * Maps direction bit masks to localized display names, with the four keys in bit order starting at
 * bit 1.
 */
using System.Collections.Generic;
using System.Linq;
using WPFLocalizeExtension.Engine;

namespace IPSxCore {
	public static class DirectionHelper {

		private static readonly string[] Keys = { "LeftToRight", "RightToLeft", "TopToBottom", "BottomToTop" };

		public static IEnumerable<string> Names => Keys.Select(LocalizeDictionary.GetString);

		/// <summary>
		/// Names only the lowest set bit: 6 gives RightToLeft, 0 gives AnyDirection, and a mask
		/// without any of the low four bits gives None.
		/// </summary>
		public static string GetExtension(int direction) {
			string item = "None";
			if (direction == 0) {
				item = "AnyDirection";
			}
			else {
				for (int d = 1, i = 0; i < Keys.Length; i++, d <<= 1) {
					if ((direction & d) == 0)
						continue;
					item = Keys[i];
					break;
				}
			}

			return LocalizeDictionary.GetString(item);
		}
	}
}
