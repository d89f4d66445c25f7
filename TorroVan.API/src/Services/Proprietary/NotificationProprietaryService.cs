/*
 * Forwards notification operations to static API.Notification calls, adding the Connection stored
 * at construction as the last argument. Per-item calls take an MCode first. The configuration
 * calls take only the connection or the options object. Results and exceptions pass straight
 * through.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static Notification calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class NotificationProprietaryService : INotificationService
	{
		private Connection dcc;

		public NotificationProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MCode Create(MNotificationCreateData definition_)
		{
			return API.Notification.Create(definition_, dcc);
		}

		public MInteger Count(MNotificationSearchCriteria criteria_)
		{
			return API.Notification.Count(criteria_, dcc);
		}

		public IList<MNotificationInfo> Search(MNotificationSearchCriteria criteria_)
		{
			return API.Notification.Search(criteria_, dcc);
		}

		public MNotificationInfo Load(MCode notification_)
		{
			return API.Notification.Load(notification_, dcc);
		}

		/// <summary>
		/// The loaded configuration is an MDatabaseMarkUnreadOptions, the same type
		/// SaveConfiguration accepts, so a loaded value can be edited and passed back.
		/// </summary>
		public MDatabaseMarkUnreadOptions LoadConfiguration()
		{
			return API.Notification.LoadConfiguration(dcc);
		}

		public void SaveConfiguration(MDatabaseMarkUnreadOptions markUnreadConfiguration_)
		{
			API.Notification.SaveConfiguration(markUnreadConfiguration_, dcc);
		}

		/// <summary>
		/// Takes MNotificationOptions rather than the MNotificationCreateData that Create uses. The
		/// MCode goes first, then the options, then the connection.
		/// </summary>
		public void Update(MCode tmpthisinstance, MNotificationOptions data_)
		{
			API.Notification.Update(tmpthisinstance, data_, dcc);
		}

		public void Delete(MCode tmpthisinstance)
		{
			API.Notification.Delete(tmpthisinstance, dcc);
		}
	}
}
