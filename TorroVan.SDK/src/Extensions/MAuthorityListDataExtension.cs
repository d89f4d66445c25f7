/*
 * Returns the first authority list entry whose code equals the value exactly, or null when none
 * matches.
 */
using TorroVan.Messages;

namespace TorroVan.SDK.Extensions
{
	public static class MAuthorityListDataExtension
	{
		public static MAuthorityListEntryData GetEntry(this MAuthorityListData ThisList, string value)
		{
			foreach (MAuthorityListEntryData entry in ThisList.Entries)
			{
				if (entry.Code.Code == value) return entry;
			}
			return null;
		}
	}
}
