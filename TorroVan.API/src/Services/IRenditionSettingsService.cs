/*
 * Rendition settings contract: create, search, count and load, plus update and lifecycle calls on
 * an instance's MCode.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;

#endregion

namespace TorroVan.Services
{
	public interface IRenditionSettingsService : IService
	{
		MCode Create(MRenditionSettingsCreateData renditionSettings_);

		IList<MRenditionSettingsInfo> Search(MRenditionSettingsSearchCriteria criteria_);
		MInteger Count(MRenditionSettingsSearchCriteria criteria_);
		MRenditionSettingsInfo Load(MCode renditionsettings_);

		/// <summary>
		/// Update takes MRenditionSettingsData, a type distinct from the create type.
		/// </summary>
		void Update(MCode tmpthisinstance, MRenditionSettingsData renditionSettingsData_);
		void Desactivate(MCode tmpthisinstance);
		void Reactivate(MCode tmpthisinstance);
		void Delete(MCode tmpthisinstance);
	}
}
