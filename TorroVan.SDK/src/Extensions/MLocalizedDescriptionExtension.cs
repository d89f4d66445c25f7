using System.Collections.Generic;
using System.Linq;
using TorroVan.Messages;

namespace TorroVan.SDK.Extensions
{
	/// <summary>
	/// Localized description extension (ability to use the list directly instead of using a proxy class)
	/// </summary>
	public static class MLocalizedDescriptionExtension
	{
		/// <summary>
		/// Search a description by culture in a localized description list (if it can't be found return the first result)
		/// </summary>
		/// <param name="ThisList"></param>
		/// <param name="languageCode"></param>
		/// <returns></returns>
		public static MLocalizedDescription GetByLanguageOrDefault(this IList<MLocalizedDescription> ThisList, string languageCode)
		{
			MLocalizedDescription result = new MLocalizedDescription(languageCode, string.Empty);

			if (ThisList != null && ThisList.Count > 0)
			{
				IEnumerable<MLocalizedDescription> res = ThisList.Where(desc => string.Equals(desc.Language, languageCode));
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
		/// Search a description by culture in a localized description list (create it from the element code if not found)
		/// </summary>
		/// <param name="ThisList"></param>
		/// <param name="languageCode"></param>
		/// <param name="element"></param>
		/// <returns></returns>
		public static MLocalizedDescription GetByLanguageOrDefault(this IList<MLocalizedDescription> ThisList, string languageCode, MCode element)
		{
			MLocalizedDescription result = new MLocalizedDescription(languageCode, string.Empty);

			if (ThisList != null && ThisList.Count > 0)
			{
				IEnumerable<MLocalizedDescription> res = ThisList.Where(desc => string.Equals(desc.Language, languageCode));
				if (res.Count() > 0)
				{
					result = res.First();
				}
				else
				{
					// The fallback is built from the element code, so element must not be null
					// when the list is non-empty and has no match.
					result = new MLocalizedDescription(languageCode, element.Code);
				}
			}

			return result;
		}

		/// <summary>
		/// Search a description by culture in a localized description list (create it from the element code if not found)
		/// </summary>
		/// <param name="ThisList"></param>
		/// <param name="languageCode"></param>
		/// <param name="element"></param>
		/// <returns></returns>
		public static string GetValueByLanguageOrDefault(this IList<MLocalizedDescription> ThisList, string languageCode, MCode element)
		{
			string result = string.Empty;

			if (ThisList != null && ThisList.Count > 0)
			{
				IEnumerable<MLocalizedDescription> res = ThisList.Where(desc => string.Equals(desc.Language, languageCode));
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

		/// <summary>
		/// Set the value of the description for the given culture
		/// </summary>
		/// <param name="ThisList"></param>
		/// <param name="languageCode"></param>
		/// <param name="value"></param>
		public static void SetValueByLanguage(this IList<MLocalizedDescription> ThisList, string languageCode, string value)
		{
			if(ThisList!=null)
			{
				// Count is never negative, so this check always passes.
				if (ThisList.Count >= 0)
				{
					IEnumerable<MLocalizedDescription> currentDescs = ThisList.Where(desc => string.Equals(desc.Language, languageCode));
					if (currentDescs.Count() > 0)
					{
						currentDescs.First().Value = value;
						return;
					}
				}
				
				MLocalizedDescription newDescription = new MLocalizedDescription();
				newDescription.Language = languageCode;
				newDescription.Value = value;
				ThisList.Add(newDescription);
			}
		}
	}
}
