using WPFLocalizeExtension.Engine;
namespace IPSxCore
{
	/// <summary>
	/// Provides methods that extend the <see cref="T:IPSxCore.ZoneStatus" /> enumeration.
	/// </summary>
	public static class ZoneHelper
	{
		/// <summary>
		/// Gets the localized name of the zone status.
		/// </summary>
		/// <param name="status">The zone status.</param>
		/// <returns>The localized name, or null for the default status.</returns>
		public static string GetName(this ZoneStatus status)
		{
			// Status 0 returns null without a lookup; other statuses use the member name as the
			// key.
			return (int)status == 0 ? null : LocalizeDictionary.GetString(status.ToString());
		}
	}
}
