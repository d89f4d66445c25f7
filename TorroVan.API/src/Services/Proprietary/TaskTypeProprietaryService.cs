/*
 * Forwards task type operations to static API.TaskType calls, adding the Connection fixed at
 * construction as the last argument. Per-item calls take an MCode first. Return values come back
 * unchanged, and exceptions propagate because nothing here catches them.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static TaskType calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class TaskTypeProprietaryService : ITaskTypeService
	{
		private Connection dcc;

		public TaskTypeProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MCode Create(MTaskTypeCreateData definition_)
		{
			return API.TaskType.Create(definition_, dcc);
		}

		public MInteger Count(MTaskTypeSearchCriteria criteria_)
		{
			return API.TaskType.Count(criteria_, dcc);
		}

		/// <summary>
		/// SearchCode and SearchInfo take the same criteria and differ only in element type: MCode
		/// versus MTaskTypeInfo.
		/// </summary>
		public System.Collections.Generic.IList<MCode> SearchCode(MTaskTypeSearchCriteria criteria_)
		{
			return API.TaskType.SearchCode(criteria_, dcc);
		}

		public System.Collections.Generic.IList<MTaskTypeInfo> SearchInfo(MTaskTypeSearchCriteria criteria_)
		{
			return API.TaskType.SearchInfo(criteria_, dcc);
		}

		public MTaskTypeInfo Load(MCode tasktype_)
		{
			return API.TaskType.Load(tasktype_, dcc);
		}

		/// <summary>
		/// Takes MTaskTypeData, not the MTaskTypeCreateData that Create uses. The MCode goes first,
		/// then the data, then the connection.
		/// </summary>
		public void Update(MCode tmpthisinstance, MTaskTypeData data_)
		{
			API.TaskType.Update(tmpthisinstance, data_, dcc);
		}

		public void Desactivate(MCode tmpthisinstance)
		{
			API.TaskType.Desactivate(tmpthisinstance, dcc);
		}

		public void Reactivate(MCode tmpthisinstance)
		{
			API.TaskType.Reactivate(tmpthisinstance, dcc);
		}

		public void Delete(MCode tmpthisinstance)
		{
			API.TaskType.Delete(tmpthisinstance, dcc);
		}
	}
}
