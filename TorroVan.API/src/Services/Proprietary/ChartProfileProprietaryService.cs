/*
 * Implements IChartProfileService by handing each call to API.ChartProfile with the connection as
 * the last argument. Nothing is cached or checked, so each call reaches the static layer with the
 * caller's values exactly as given.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static ChartProfile calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class ChartProfileProprietaryService : IChartProfileService
	{
		/// <summary>
		/// Stored by the constructor and used unchanged by all six methods.
		/// </summary>
		private Connection dcc;

		public ChartProfileProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public TorroVan.Messages.MInteger Count(TorroVan.Messages.MChartProfileSearchCriteria criteria_)
		{
			return API.ChartProfile.Count(criteria_, dcc);
		}

		public TorroVan.Messages.MCode Create(TorroVan.Messages.MChartProfileCreateData ChartProfile_)
		{
			return API.ChartProfile.Create(ChartProfile_, dcc);
		}

		public void Delete(TorroVan.Messages.MCode tmpthisinstance)
		{
			API.ChartProfile.Delete(tmpthisinstance, dcc);
		}

		public TorroVan.Messages.MChartProfileInfo Load(TorroVan.Messages.MCode chartprofile_)
		{
			return API.ChartProfile.Load(chartprofile_, dcc);
		}

		public IList<TorroVan.Messages.MChartProfileInfo> Search(TorroVan.Messages.MChartProfileSearchCriteria criteria_)
		{
			return API.ChartProfile.Search(criteria_, dcc);
		}

		/// <summary>
		/// Passes the code and then the update data, in that order, before the connection; the
		/// create and update payloads are distinct types.
		/// </summary>
		public void Update(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MChartProfileUpdateData ChartProfileData_)
		{
			API.ChartProfile.Update(tmpthisinstance, ChartProfileData_, dcc);
		}
	}
}
