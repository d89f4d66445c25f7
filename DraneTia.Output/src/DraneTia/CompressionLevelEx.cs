/*
 * Maps compression level enum values to short names by using the value's integer as a row index
 * into the name table. Parse matches text against either column of any row, ignoring case, and
 * returns that row's index as the value.
 */
using System;
using IDRSNET;
using WPFLocalizeExtension.Engine;
using B = WPFLocalizeExtension.Engine.LocalizeDictionary;

namespace DraneTia
{
	public class CompressionLevelEx
	{
		static readonly string[,] All =
		{
			{"LevelI", "Level I"},
			{"LevelIIa", "Level IIa"},
			{"LevelIIb", "Level IIb"},
			{"LevelII", "Level III"},
		};

		public static string ToString(CIhqcParameters.eCompressionLevel value)
		{
			return All[(int)value, 0];
		}

		public static bool Parse(string text, ref CIhqcParameters.eCompressionLevel value)
		{
			if (text == null)
				return false;

			for (var i = 0; i < All.GetLength(0); i++)
			{
				if (text.Equals(All[i, 0], StringComparison.InvariantCultureIgnoreCase) ||
				    text.Equals(All[i, 1], StringComparison.InvariantCultureIgnoreCase)) 
				{
					value = (CIhqcParameters.eCompressionLevel)i;
					return true;
				}
			}

			// Text matching no row falls back to the enum's own case-insensitive name or number
			// parsing, which also sets value.
			return Enum.TryParse(text, true, out value);
		}
	}
}
