/*
 * Notifications are created, counted, searched, loaded, updated and deleted here.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.Types;

#endregion

namespace TorroVan.Services
{
	public interface INotificationService : IService
	{
		MCode Create(MNotificationCreateData definition_);

		MInteger Count(MNotificationSearchCriteria criteria_);

		IList<MNotificationInfo> Search(MNotificationSearchCriteria criteria_);

		MNotificationInfo Load(MCode notification_);

		/// <summary>
		/// This configuration is an MDatabaseMarkUnreadOptions, loaded and saved without any
		/// instance code.
		/// </summary>
		MDatabaseMarkUnreadOptions LoadConfiguration();

		void SaveConfiguration(MDatabaseMarkUnreadOptions markUnreadConfiguration_);

		void Update(MCode tmpthisinstance, MNotificationOptions data_);

		void Delete(MCode tmpthisinstance);
	}
}
