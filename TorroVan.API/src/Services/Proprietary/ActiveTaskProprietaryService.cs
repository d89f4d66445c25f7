/*
 * Routes every IActiveTaskService call to the static member of API.ActiveTask with the same name,
 * adding the stored connection after the caller's arguments. Results and exceptions come back from
 * the static call untouched, because no method here catches, checks or transforms anything.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static ActiveTask calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class ActiveTaskProprietaryService : IActiveTaskService
	{
		/// <summary>
		/// Set once by the constructor, and every call on this instance shares it.
		/// </summary>
		private Connection dcc;

		/// <summary>
		/// There is no null check, so the given connection is stored as it is.
		/// </summary>
		public ActiveTaskProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public void AcceptTask(TorroVan.Messages.MCode tmpthisinstance)
		{
			API.ActiveTask.AcceptTask(tmpthisinstance, dcc);
		}

		public void CompleteTask(TorroVan.Messages.MCode tmpthisinstance)
		{
			API.ActiveTask.CompleteTask(tmpthisinstance, dcc);
		}

		/// <summary>
		/// Unlike CompleteTask, this also passes an MWFTask through to the static call, between the
		/// task code and the connection.
		/// </summary>
		public void CompleteTaskWithData(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MWFTask data_)
		{
			API.ActiveTask.CompleteTaskWithData(tmpthisinstance, data_, dcc);
		}

		public IList<TorroVan.Messages.MActiveTaskSummaryInfo> ComputeActiveTasksSummary(TorroVan.Messages.MActiveTaskSearchCriteria criteria_)
		{
			return API.ActiveTask.ComputeActiveTasksSummary(criteria_, dcc);
		}

		public TorroVan.Messages.MInteger Count(TorroVan.Messages.MActiveTaskSearchCriteria criteria_)
		{
			return API.ActiveTask.Count(criteria_, dcc);
		}

		public TorroVan.Messages.MActiveTaskInfo Load(TorroVan.Messages.MCode activeTask_)
		{
			return API.ActiveTask.Load(activeTask_, dcc);
		}

		/// <summary>
		/// Passes newUser_ second and the connection third, which is the order the static call
		/// takes.
		/// </summary>
		public void ReassignTask(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MCode newUser_)
		{
			API.ActiveTask.ReassignTask(tmpthisinstance, newUser_, dcc);
		}

		public IList<TorroVan.Messages.MActiveTaskInfo> Search(TorroVan.Messages.MActiveTaskSearchCriteria criteria_)
		{
			return API.ActiveTask.Search(criteria_, dcc);
		}

		/// <summary>
		/// SearchDistinctGraphNames returns MCode values while SearchDistinctNodeNames returns
		/// MWFGraphNodePair values, even though both take the same criteria type.
		/// </summary>
		public IList<TorroVan.Messages.MCode> SearchDistinctGraphNames(TorroVan.Messages.MActiveTaskSearchCriteria data_)
		{
			return API.ActiveTask.SearchDistinctGraphNames(data_, dcc);
		}

		public IList<TorroVan.Messages.MWFGraphNodePair> SearchDistinctNodeNames(TorroVan.Messages.MActiveTaskSearchCriteria data_)
		{
			return API.ActiveTask.SearchDistinctNodeNames(data_, dcc);
		}

		public void UnassignTask(TorroVan.Messages.MCode tmpthisinstance)
		{
			API.ActiveTask.UnassignTask(tmpthisinstance, dcc);
		}

		/// <summary>
		/// The MBool goes through unchanged as the third argument, ahead of the connection.
		/// </summary>
		public void CreateSubtask(MCode instance, MTaskCreateData data, MBool state)
		{
			API.ActiveTask.CreateSubtask(instance, data, state, dcc);
		}

		/// <summary>
		/// Here the second argument is an MCode rather than create data, and the MBool again comes
		/// third.
		/// </summary>
		public void UpdateSubtaskLockState(MCode instance, MCode data, MBool state)
		{
			API.ActiveTask.UpdateSubtaskLockState(instance, data, state, dcc);
		}
	}
}
