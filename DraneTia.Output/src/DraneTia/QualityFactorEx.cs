/*
 * Maps quality factor enum values to short names by treating the value as a row index into the
 * name table. Parse accepts either a short or display name ignoring case, e.g. "favor size over
 * quality" yields the value 3; unmatched text falls back to the enum's own case-insensitive
 * parsing.
 */
using System;
using IDRSNET;
using WPFLocalizeExtension.Engine;
using B = WPFLocalizeExtension.Engine.LocalizeDictionary;

namespace DraneTia
{
	public class QualityFactorEx
	{
		static readonly string[,] All =
		{
			{"MinimalSize", "Minimal size"},
			{"VerySmallSize", "Very small size"},
			{"SmallSize", "Small size"},
			{"FavorSizeOverQuality", "Favor size over quality"},
			{"Medium", "Medium"},
			{"FavorQualityOverSize", "Favor quality over size"},
			{"HighQuality", "High quality"},
			{"VeryHighQuality", "Very high quality"},
			{"MaximalQuality", "Maximum quality"}
		};

		public static string ToString(CIhqcParameters.eQualityFactor value)
		{
			// Returns the short name column; a value outside the table's nine rows throws an index
			// exception.
			return All[(int)value, 0];
		}

		public static bool Parse(string text, ref CIhqcParameters.eQualityFactor value)
		{
			if (text == null)
				return false;

			for (var i = 0; i < All.GetLength(0); i++)
			{
				if (text.Equals(All[i, 0], StringComparison.InvariantCultureIgnoreCase) ||
				    text.Equals(All[i, 1], StringComparison.InvariantCultureIgnoreCase))
				{
					value = (CIhqcParameters.eQualityFactor)i;
					return true;
				}
			}

			return Enum.TryParse(text, true, out value);
		}
	}
}
