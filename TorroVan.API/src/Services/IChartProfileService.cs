/*
 * Declares the chart profile operations that ChartProfileProprietaryService implements. Create
 * returns an MCode, the same type that Load, Update and Delete take, and Count and Search share
 * one criteria type.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services
{
	/// <summary>
	/// Chart profiles.
	/// </summary>
	public interface IChartProfileService : IService
	{
		TorroVan.Messages.MInteger Count(TorroVan.Messages.MChartProfileSearchCriteria criteria_);
		TorroVan.Messages.MCode Create(TorroVan.Messages.MChartProfileCreateData ChartProfile_);
		void Delete(TorroVan.Messages.MCode tmpthisinstance);
		TorroVan.Messages.MChartProfileInfo Load(TorroVan.Messages.MCode chartprofile_);
		IList<TorroVan.Messages.MChartProfileInfo> Search(TorroVan.Messages.MChartProfileSearchCriteria criteria_);
		/// <summary>
		/// Update takes the MCode first and the update data second; the update data type is
		/// separate from the create data type.
		/// </summary>
		void Update(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MChartProfileUpdateData ChartProfileData_);
	}
}
