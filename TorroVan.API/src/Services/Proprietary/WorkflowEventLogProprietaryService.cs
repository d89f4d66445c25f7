using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static WorkflowEventLog calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class WorkflowEventLogProprietaryService : IWorkflowEventLogService
	{
		private Connection dcc;

		public WorkflowEventLogProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MInteger Count(MWFEventLogSearchCriteria criteria_)
		{
			return API.WorkflowEventLog.Count(criteria_, dcc);
		}

		public System.Collections.Generic.IList<MWFEventLogInfo> Search(MWFEventLogSearchCriteria criteria_)
		{
			return API.WorkflowEventLog.Search(criteria_, dcc);
		}

		public MWFEventLogInfo Load(MCode wfEventLog_)
		{
			return API.WorkflowEventLog.Load(wfEventLog_, dcc);
		}
	}
}
