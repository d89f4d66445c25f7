/*
 * Hands every database registry call unchanged to an inner IDatabaseService supplied at
 * construction. This covers counting and searching, loading, registering and unregistering,
 * activation state, licence queries, updates, adding, updating and deleting languages, install and
 * upgrade. Unlike the class service wrapper beside it, Load is not cached here. Every call reaches
 * the inner service, and mutations need no invalidation step.
 */
namespace TorroVan
{
	using System;
	using TorroVan.Messages;
	using TorroVan.Types;
	using TorroVan.PropertyLogic;
	using System.Collections.Generic;
	
	namespace Services.Cache
	{
		public class PresentationDatabaseService : IDatabaseService
		{
			/// <summary>
			/// This field is set once by the constructor and never null-checked, and every member
			/// depends on it.
			/// </summary>
			private IDatabaseService databaseService;

			public PresentationDatabaseService (IDatabaseService databaseService)
			{
				this.databaseService = databaseService;
			}

			public MInteger Count (MDatabaseSearchCriteria tmpparamcriteria)
			{
				return databaseService.Count (tmpparamcriteria);
			}

			public IList<MDatabaseInfo> Search (MDatabaseSearchCriteria tmpparamcriteria)
			{
				return databaseService.Search (tmpparamcriteria);
			}

			/// <summary>
			/// SearchFullInfo and Search take the same criteria type and differ only in the element
			/// type of the list they return.
			/// </summary>
			public IList<MDatabaseFullInfo> SearchFullInfo (MDatabaseSearchCriteria tmpparamcriteria)
			{
				return databaseService.SearchFullInfo (tmpparamcriteria);
			}

			public MDatabaseInfo Load (MCode tmpparamid)
			{
				return databaseService.Load (tmpparamid);
			}

			public MCode Register (MDatabaseCreateData tmpparamdata)
			{
				return databaseService.Register (tmpparamdata);
			}

			public IList<MString> GetScripts ()
			{
				return databaseService.GetScripts ();
			}

			public IList<MString> GetTemplates ()
			{
				return databaseService.GetTemplates ();
			}

			/// <summary>
			/// Instance-level operations take the database code first. It is forwarded as given,
			/// with no check that it exists or was loaded through this wrapper.
			/// </summary>
			public void Reactivate (MCode tmpthisinstance)
			{
				databaseService.Reactivate (tmpthisinstance);
			}

			public void Desactivate (MCode tmpthisinstance)
			{
				databaseService.Desactivate (tmpthisinstance);
			}

			public void Unregister (MCode tmpthisinstance)
			{
				databaseService.Unregister (tmpthisinstance);
			}

			public MLicenseInformation GetLicenseInformation (MCode tmpthisinstance)
			{
				return databaseService.GetLicenseInformation (tmpthisinstance);
			}

			public MLicenseRuntimeInformation GetLicenseRuntimeInformation (MCode tmpthisinstance)
			{
				return databaseService.GetLicenseRuntimeInformation (tmpthisinstance);
			}

			public void Update (MCode tmpthisinstance, MDatabaseData data_)
			{
				databaseService.Update (tmpthisinstance, data_);
			}

			public void AddLanguage (MCode tmpthisinstance, MDatabaseLanguageToAdd languageToAdd_)
			{
				databaseService.AddLanguage (tmpthisinstance, languageToAdd_);
			}

			public void UpdateLanguage (MCode tmpthisinstance, MDatabaseLanguageToUpdate languageToUpdate_)
			{
				databaseService.UpdateLanguage (tmpthisinstance, languageToUpdate_);
			}

			public void DeleteLanguage (MCode tmpthisinstance, MDatabaseLanguage languageToDelete_)
			{
				databaseService.DeleteLanguage (tmpthisinstance, languageToDelete_);
			}

			/// <summary>
			/// Install and Upgrade are forwarded without any ordering check, so whether one must
			/// come before the other is left to the inner service.
			/// </summary>
			public void Install (MCode tmpthisinstance, MDatabaseConfigurationInstallOptions installOptions_)
			{
				databaseService.Install (tmpthisinstance, installOptions_);
			}

			public void Upgrade (MCode tmpthisinstance)
			{
				databaseService.Upgrade (tmpthisinstance);
			}
		}
	}
}
