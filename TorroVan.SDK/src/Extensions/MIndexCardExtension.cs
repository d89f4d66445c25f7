using System.Collections.Generic;
using TorroVan.Messages;

namespace TorroVan.SDK.Extensions
{
	public static class MIndexCardExtension
	{
		/// <summary>
		/// Liste of field values corresponding to their names. (All fields with the same name)
		/// </summary>
		/// <param name="indexCard"></param>
		/// <param name="fieldCode"></param>
		/// <returns></returns>
		public static List<string> GetListOfStringValueOfFieldFromName(this MIndexCard indexCard, MCode fieldCode)
		{
			List<string> result = new List<string>();
			foreach (MIndexGroup group in indexCard.Groups)
			{
				bool Found = false;
				foreach (MIndexField field in group.Fields)
				{
					if (fieldCode.Code.Equals(field.Code.Code))
					{
						result.Add(field.Value);
						Found = true;
					}
				}

				if (Found)
				{
					break;
				}
			}

			return result;
		}
	}
}
