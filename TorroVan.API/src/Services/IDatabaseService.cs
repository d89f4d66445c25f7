/*
 * Contract for database entries: lookup by MDatabaseSearchCriteria at two levels of detail,
 * registration, license queries and per-instance maintenance. Register returns an MCode, and the
 * instance calls take such a code as their first argument.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.Types;

#endregion

namespace TorroVan.Services
{
	public interface IDatabaseService : IService
	{
		MInteger Count(MDatabaseSearchCriteria criteria_);
		IList<MDatabaseInfo> Search(MDatabaseSearchCriteria criteria_);
		IList<MDatabaseFullInfo> SearchFullInfo(MDatabaseSearchCriteria criteria_);
		MDatabaseInfo Load(MCode database_);
		MCode Register(MDatabaseCreateData data_);
		/// <summary>
		/// GetScripts and GetTemplates take no arguments and return plain MString lists.
		/// </summary>
		IList<MString> GetScripts();
		IList<MString> GetTemplates();

		MLicenseInformation GetLicenseInformation(MCode tmpthisinstance);
		MLicenseRuntimeInformation GetLicenseRuntimeInformation(MCode tmpthisinstance);

		void Update(MCode tmpthisinstance, MDatabaseData data_);
		void Reactivate(MCode tmpthisinstance);
		void Desactivate(MCode tmpthisinstance);
		void Unregister(MCode tmpthisinstance);
		void AddLanguage(MCode tmpthisinstance, MDatabaseLanguageToAdd languageToAdd_);
		void UpdateLanguage(MCode tmpthisinstance, MDatabaseLanguageToUpdate languageToUpdate_);
		/// <summary>
		/// Delete takes an MDatabaseLanguage, while the add and update calls each take their own
		/// request type.
		/// </summary>
		void DeleteLanguage(MCode tmpthisinstance, MDatabaseLanguage languageToDelete_);
		void Install(MCode tmpthisinstance, MDatabaseConfigurationInstallOptions installOptions_);
		void Upgrade(MCode tmpthisinstance);
	}
}
