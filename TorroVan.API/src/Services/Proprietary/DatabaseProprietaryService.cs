/*
 * Implements IDatabaseService by passing each call to the Database static method of the same name,
 * adding the Connection stored at construction as the final argument. The calls fall into three
 * groups. Lookups are Count, Search, SearchFullInfo, Load, scripts and templates. Register creates
 * an entry. The remaining methods act on one database named by the MCode in tmpthisinstance,
 * covering licence queries, update, state changes, languages, install and upgrade. Nothing is
 * cached or validated here, so results and exceptions come straight from Database.
 */
using System;
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Services;
using TorroVan.Services.API;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
    internal class DatabaseProprietaryService : IDatabaseService
    {
		private Connection dcc;
		
		public DatabaseProprietaryService(Connection dcc)
        {
			this.dcc = dcc;
        }
		/// <summary>
		/// Takes the same criteria type as Search and SearchFullInfo, so a count can be taken with
		/// the criteria used for either list.
		/// </summary>
		public MInteger Count(MDatabaseSearchCriteria criteria_)
		{
			return Database.Count(criteria_, dcc);
		}

		public IList<MDatabaseInfo> Search(MDatabaseSearchCriteria criteria_)
		{
			return Database.Search(criteria_, dcc);
		}

		/// <summary>
		/// Same criteria as Search, but yields MDatabaseFullInfo items instead of MDatabaseInfo.
		/// </summary>
		public IList<MDatabaseFullInfo> SearchFullInfo(MDatabaseSearchCriteria criteria_)
		{
			return Database.SearchFullInfo(criteria_, dcc);
		}
		
		public MDatabaseInfo Load(MCode database_)
		{
			return Database.Load(database_, dcc);
		}

		/// <summary>
		/// Returns an MCode, the type the per-database methods below take as tmpthisinstance.
		/// </summary>
		public MCode Register(MDatabaseCreateData data_)
		{
			return Database.Register(data_, dcc);
		}

		/// <summary>
		/// Neither this nor GetTemplates takes a database code; both depend only on the connection.
		/// </summary>
		public IList<MString> GetScripts()
		{
			return Database.GetScripts(dcc);
		}

		public IList<MString> GetTemplates()
		{
			return Database.GetTemplates(dcc);
		}

		public MLicenseInformation GetLicenseInformation(MCode tmpthisinstance)
		{
			return Database.GetLicenseInformation(tmpthisinstance, dcc);
		}

		public MLicenseRuntimeInformation GetLicenseRuntimeInformation(MCode tmpthisinstance)
		{
			return Database.GetLicenseRuntimeInformation(tmpthisinstance, dcc);
		}

		public void Update(MCode tmpthisinstance, MDatabaseData data_)
		{
			Database.Update(tmpthisinstance, data_, dcc);
		}

		public void Reactivate(MCode tmpthisinstance)
		{
			Database.Reactivate(tmpthisinstance, dcc);
		}

		public void Desactivate(MCode tmpthisinstance)
		{
			Database.Desactivate(tmpthisinstance, dcc);
		}

		public void Unregister(MCode tmpthisinstance)
		{
			Database.Unregister(tmpthisinstance, dcc);
		}

		/// <summary>
		/// Adding, updating and deleting a language each use their own message type:
		/// MDatabaseLanguageToAdd, MDatabaseLanguageToUpdate and plain MDatabaseLanguage.
		/// </summary>
		public void AddLanguage(MCode tmpthisinstance, MDatabaseLanguageToAdd languageToAdd_)
		{
			Database.AddLanguage(tmpthisinstance, languageToAdd_, dcc);
		}

		public void UpdateLanguage(MCode tmpthisinstance, MDatabaseLanguageToUpdate languageToUpdate_)
		{
			Database.UpdateLanguage(tmpthisinstance, languageToUpdate_, dcc);
		}

		public void DeleteLanguage(MCode tmpthisinstance, MDatabaseLanguage languageToDelete_)
		{
			Database.DeleteLanguage(tmpthisinstance, languageToDelete_, dcc);
		}

		/// <summary>
		/// Install takes an options object, while Upgrade below takes only the database code.
		/// </summary>
		public void Install(MCode tmpthisinstance, MDatabaseConfigurationInstallOptions installOptions_)
		{
			Database.Install(tmpthisinstance, installOptions_, dcc);
		}

		public void Upgrade(MCode tmpthisinstance)
		{
			Database.Upgrade(tmpthisinstance, dcc);
		}
    }
}
