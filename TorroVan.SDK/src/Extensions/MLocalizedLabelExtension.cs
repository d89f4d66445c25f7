using System.Collections.Generic;
using System.Linq;
using TorroVan.Messages;

namespace TorroVan.SDK.Extensions
{
	/// <summary>
	/// Localized label extension (ability to use the list directly instead of using a proxy class)
	/// </summary>
	public static class MLocalizedLabelExtension
	{
		/// <summary>
		/// Search a label by culture in a localized label list ( or the first result)
		/// </summary>
		/// <param name="ThisList"></param>
		/// <param name="languageCode"></param>
		/// <returns></returns>
		public static MLocalizedLabel GetByLanguageOrDefault(this IList<MLocalizedLabel> ThisList, string languageCode)
		{
			MLocalizedLabel result = null;

			result = new MLocalizedLabel(languageCode, string.Empty);

			if (ThisList != null && ThisList.Count > 0)
			{
				IEnumerable<MLocalizedLabel> res = ThisList.Where(lbl => string.Equals(lbl.Language, languageCode));
				if (res.Count() > 0)
				{
					result = res.First();
				}
				else
				{
					result = ThisList.First();
				}
			}

			return result;
		}

		/// <summary>
		/// Search a label by culture in a localized label list ( a label with the element code if not found)
		/// </summary>
		/// <param name="ThisList"></param>
		/// <param name="languageCode"></param>
		/// <param name="element"></param>
		/// <returns></returns>
		public static MLocalizedLabel GetByLanguageOrDefault(this IList<MLocalizedLabel> ThisList, string languageCode, MCode element)
		{
			MLocalizedLabel result = null;

			result = new MLocalizedLabel(languageCode, string.Empty);

			if (ThisList != null && ThisList.Count > 0)
			{
				IEnumerable<MLocalizedLabel> res = ThisList.Where(lbl => string.Equals(lbl.Language, languageCode));
				if (res.Count() > 0)
				{
					result = res.First();
				}
				else
				{
					// Needs a non-null element whenever the list has labels but none in this
					// language.
					result = new MLocalizedLabel(languageCode, element.Code);
				}
			}

			return result;
		}

		/// <summary>
		/// Empty string for a null or empty list. Otherwise the matching value, then the element
		/// code when element is given.
		/// </summary>
		public static string GetValueByLanguageOrDefault(this IList<MLocalizedLabel> ThisList, string languageCode, MCode element)
		{
			string result = string.Empty;

			if (ThisList != null && ThisList.Count > 0)
			{
				IEnumerable<MLocalizedLabel> res = ThisList.Where(lbl => string.Equals(lbl.Language, languageCode));
				if (res.Count() > 0)
				{
					result = res.First().Value;
				}
				else if (element != null)
				{
					result = element.Code;
				}
			}

			return result;
		}
	}
}
