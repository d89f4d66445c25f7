/*
 * Exposes workflow graph operations (creating, counting, searching, loading, updating,
 * deactivating, reactivating and deleting graphs, and searching what is to be supervised) behind
 * IWorkflowService. Each method passes its arguments unchanged to the static API.Workflow call of
 * the same name, with the connection given to the constructor added last. The connection is the
 * only field, and the class adds no checks, caching or ordering between calls. Results and
 * exceptions come back exactly as the static calls give them.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static Workflow calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class WorkflowProprietaryService : IWorkflowService
	{
		/// <summary>
		/// The one piece of state, shared by every method and fixed at construction.
		/// </summary>
		private Connection dcc;

		/// <summary>
		/// No null check is made; the connection is passed on as given.
		/// </summary>
		public WorkflowProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public void CreateGraph(MWFGraphCreateData graph_)
		{
			API.Workflow.CreateGraph(graph_, dcc);
		}

		/// <summary>
		/// CountGraphs and the four searches below all take MWFGraphSearchCriteria, so one criteria
		/// object serves for counting and for each kind of result.
		/// </summary>
		public MInteger CountGraphs(MWFGraphSearchCriteria criteria_)
		{
			return API.Workflow.CountGraphs(criteria_, dcc);
		}

		/// <summary>
		/// SearchGraphIds and SearchGraphCodes both return codes; which value each list holds is
		/// decided by the static call, not here.
		/// </summary>
		public System.Collections.Generic.IList<MCode> SearchGraphIds(MWFGraphSearchCriteria criteria_)
		{
			return API.Workflow.SearchGraphIds(criteria_, dcc);
		}

		public System.Collections.Generic.IList<MCode> SearchGraphCodes(MWFGraphSearchCriteria criteria_)
		{
			return API.Workflow.SearchGraphCodes(criteria_, dcc);
		}

		public System.Collections.Generic.IList<MWFGraphShortInfo> SearchGraphShortInfo(MWFGraphSearchCriteria criteria_)
		{
			return API.Workflow.SearchGraphShortInfo(criteria_, dcc);
		}

		public System.Collections.Generic.IList<MWFGraphInfo> SearchGraph(MWFGraphSearchCriteria criteria_)
		{
			return API.Workflow.SearchGraph(criteria_, dcc);
		}

		/// <summary>
		/// The supervision count takes MWFSearchBaseData, while the node search below takes
		/// MWFSearchData.
		/// </summary>
		public MInteger CountWorkflowsToSupervise(MWFSearchBaseData data_)
		{
			return API.Workflow.CountWorkflowsToSupervise(data_, dcc);
		}

		public System.Collections.Generic.IList<MCode> SearchWorkflowsToSupervise(MWFSearchBaseData data_)
		{
			return API.Workflow.SearchWorkflowsToSupervise(data_, dcc);
		}

		public System.Collections.Generic.IList<MCode> SearchNodesToSupervise(MWFSearchData data_)
		{
			return API.Workflow.SearchNodesToSupervise(data_, dcc);
		}

		/// <summary>
		/// LoadGraph and LoadGraphFromId take the same MCode argument; only the choice of static
		/// call decides how that code is looked up.
		/// </summary>
		public MWFGraphInfo LoadGraph(MCode workflow_)
		{
			return API.Workflow.LoadGraph(workflow_, dcc);
		}

		public MWFGraphShortInfo LoadGraphShortInfo(MCode workflow_)
		{
			return API.Workflow.LoadGraphShortInfo(workflow_, dcc);
		}

		public MWFGraphInfo LoadGraphFromId(MCode workflow_)
		{
			return API.Workflow.LoadGraphFromId(workflow_, dcc);
		}

		public MWFGraphShortInfo LoadGraphShortInfoFromId(MCode workflow_)
		{
			return API.Workflow.LoadGraphShortInfoFromId(workflow_, dcc);
		}

		public MWFNode LoadNodeFromId(MCode node_)
		{
			return API.Workflow.LoadNodeFromId(node_, dcc);
		}

		/// <summary>
		/// The graph code comes first and the new data second, in the order of the static call.
		/// </summary>
		public void UpdateGraph(MCode tmpthisinstance, MWFGraphData data_)
		{
			API.Workflow.UpdateGraph(tmpthisinstance, data_, dcc);
		}

		/// <summary>
		/// The method name is kept exactly as the interface and static call spell it; it is the
		/// counterpart of Reactivate.
		/// </summary>
		public void Desactivate(MCode tmpthisinstance)
		{
			API.Workflow.Desactivate(tmpthisinstance, dcc);
		}

		public void Reactivate(MCode tmpthisinstance)
		{
			API.Workflow.Reactivate(tmpthisinstance, dcc);
		}

		public void DeleteGraph(MCode tmpthisinstance)
		{
			API.Workflow.DeleteGraph(tmpthisinstance, dcc);
		}
	}
}
