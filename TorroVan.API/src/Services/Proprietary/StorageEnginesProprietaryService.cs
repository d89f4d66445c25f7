/*
 * Forwards storage engine operations to the static API.StorageEngines methods with the stored
 * Connection appended. Search comes in three forms over the same criteria type: a count, a list of
 * codes and a list of MStorageEngineInfo. Every method after Load acts on one engine named by its
 * MCode in tmpthisinstance.
 */
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.LowLevel;

namespace TorroVan.Services.Proprietary
{
	internal class StorageEnginesProprietaryService : IStorageEnginesService, IService
	{
		/// <summary>
		/// Connection shared by all forwarded calls. It is assigned once in the constructor.
		/// </summary>
		private Connection dcc;

		public StorageEnginesProprietaryService(Connection dcc) 
		{
			this.dcc = dcc;
		}
		
		
		public MInteger Count(MStorageEngineSearchCriteria criteria_)
		{
			return API.StorageEngines.Count(criteria_, dcc);
		}
		
		public IList<MCode> SearchCode(MStorageEngineSearchCriteria criteria_)
		{
			return API.StorageEngines.SearchCode(criteria_, dcc);
		}
		
		public IList<MStorageEngineInfo> SearchInfo(MStorageEngineSearchCriteria criteria_)
		{
			return API.StorageEngines.SearchInfo(criteria_, dcc);
		}
		
		public MStorageEngineInfo Load(MCode storageengines_)
		{
			return API.StorageEngines.Load(storageengines_, dcc);
		}
		
		/// <summary>
		/// ActivateReadOnly, Desactivate and Reactivate each take only the engine code. Which
		/// transitions are allowed from which state is not checked in this class.
		/// </summary>
		public void ActivateReadOnly(MCode tmpthisinstance)
		{
			API.StorageEngines.ActivateReadOnly(tmpthisinstance, dcc);
		}
		
		public void Desactivate(MCode tmpthisinstance)
		{
			API.StorageEngines.Desactivate(tmpthisinstance, dcc);
		}
		
		public void Reactivate(MCode tmpthisinstance)
		{
			API.StorageEngines.Reactivate(tmpthisinstance, dcc);
		}
		
		/// <summary>
		/// Configuration has its own load, update and delete calls, separate from the
		/// MStorageEngineInfo returned by Load.
		/// </summary>
		public MEngineConfiguration LoadConfiguration(MCode tmpthisinstance)
		{
			return API.StorageEngines.LoadConfiguration(tmpthisinstance, dcc);
		}
		
		public void UpdateConfiguration(MCode tmpthisinstance, MEngineConfiguration configuration_)
		{
			API.StorageEngines.UpdateConfiguration(tmpthisinstance, configuration_, dcc);
		}
		
		public void DeleteConfiguration(MCode tmpthisinstance)
		{
			API.StorageEngines.DeleteConfiguration(tmpthisinstance, dcc);
		}
	}
}
