/*
 * Maps segmentation mode enum values to short names by row index, and parses either a short or
 * display name ignoring case, e.g. "dual stream" gives index 2, before falling back to enum name
 * parsing.
 */
using System;
using IDRSNET;
using WPFLocalizeExtension.Engine;
using B = WPFLocalizeExtension.Engine.LocalizeDictionary;

namespace DraneTia
{
	public class SegmentationModeEx
	{
		static readonly string[,] All =
		{
			{"Color", "Color"},
			{"BitonalAndColor", "Bitonal and color"},
			{"DualStream", "Dual stream"}
		};

		public static string ToString(CIhqcParameters.eSegmentationMode value)
		{
			// Returns the short name from the first column of the value's row; display names are
			// only used when parsing.
			return All[(int)value, 0];
		}

		public static bool Parse(string text, ref CIhqcParameters.eSegmentationMode value)
		{
			if (text == null)
				return false;

			for (var i = 0; i < All.GetLength(0); i++)
			{
				if (text.Equals(All[i, 0], StringComparison.InvariantCultureIgnoreCase) ||
				    text.Equals(All[i, 1], StringComparison.InvariantCultureIgnoreCase))
				{
					value = (CIhqcParameters.eSegmentationMode)i;
					return true;
				}
			}

			return Enum.TryParse(text, true, out value);
		}
	}
}
