/*
 * Exposes workflow execution operations (starting, counting, searching, loading, retrying a node,
 * updating a form, cancelling, detaching and deleting) behind IWorkflowExecutionService. Each
 * method hands its arguments unchanged to the static API.WorkflowExecution call of the same name
 * and adds the connection given to the constructor as the last argument. That connection is the
 * only state, and no call depends on another having run first. Return values and exceptions pass
 * straight through, since nothing is caught or converted.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static WorkflowExecution calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class WorkflowExecutionProprietaryService : IWorkflowExecutionService
	{
		/// <summary>
		/// Set once by the constructor and never reassigned here, so every call of one instance
		/// goes through the same connection.
		/// </summary>
		private Connection dcc;

		/// <summary>
		/// The connection is not checked; a null one is passed on as it is to every static call.
		/// </summary>
		public WorkflowExecutionProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MCode StartExecution(MCode workflow_)
		{
			return API.WorkflowExecution.StartExecution(workflow_, dcc);
		}

		/// <summary>
		/// Takes the same criteria type as the three searches below, so a caller can count with the
		/// criteria it then searches with.
		/// </summary>
		public MInteger CountExecutions(MWFExecutionSearchCriteria criteria_)
		{
			return API.WorkflowExecution.CountExecutions(criteria_, dcc);
		}

		/// <summary>
		/// The three searches differ only in how much they return for each match: a code, the short
		/// info or the full MWFExecution.
		/// </summary>
		public System.Collections.Generic.IList<MCode> SearchExecutionId(MWFExecutionSearchCriteria criteria_)
		{
			return API.WorkflowExecution.SearchExecutionId(criteria_, dcc);
		}

		public System.Collections.Generic.IList<MWFExecutionShortInfo> SearchExecutionShortInfo(MWFExecutionSearchCriteria criteria_)
		{
			return API.WorkflowExecution.SearchExecutionShortInfo(criteria_, dcc);
		}

		public System.Collections.Generic.IList<MWFExecution> SearchExecutionInfo(MWFExecutionSearchCriteria criteria_)
		{
			return API.WorkflowExecution.SearchExecutionInfo(criteria_, dcc);
		}

		public MCode StartExecutionForObject(MWFStartExecutionData data_)
		{
			return API.WorkflowExecution.StartExecutionForObject(data_, dcc);
		}

		public System.Collections.Generic.IList<MCode> SearchWorkflowStartedByCurrentUser(MWFSearchBaseData data_)
		{
			return API.WorkflowExecution.SearchWorkflowStartedByCurrentUser(data_, dcc);
		}

		public MWFExecutionShortInfo LoadExecutionShortInfo(MCode workflowexecution_)
		{
			return API.WorkflowExecution.LoadExecutionShortInfo(workflowexecution_, dcc);
		}

		public MWFExecution LoadExecution(MCode workflowexecution_)
		{
			return API.WorkflowExecution.LoadExecution(workflowexecution_, dcc);
		}

		public MBool RetryNode(MCode activeTaskId_)
		{
			return API.WorkflowExecution.RetryNode(activeTaskId_, dcc);
		}

		/// <summary>
		/// The instance code goes first and the connection last, in the order the static call
		/// expects.
		/// </summary>
		public void UpdateForm(MCode tmpthisinstance, MWFForm data_)
		{
			API.WorkflowExecution.UpdateForm(tmpthisinstance, data_, dcc);
		}

		public void CancelExecution(MCode tmpthisinstance)
		{
			API.WorkflowExecution.CancelExecution(tmpthisinstance, dcc);
		}

		public void DetachObjectFromExecution(MCode tmpthisinstance)
		{
			API.WorkflowExecution.DetachObjectFromExecution(tmpthisinstance, dcc);
		}

		/// <summary>
		/// DeleteExecution and ForceDeleteExecution call different static methods; any difference
		/// between them lies in those calls.
		/// </summary>
		public void DeleteExecution(MCode tmpthisinstance)
		{
			API.WorkflowExecution.DeleteExecution(tmpthisinstance, dcc);
		}

		public void ForceDeleteExecution(MCode tmpthisinstance)
		{
			API.WorkflowExecution.ForceDeleteExecution(tmpthisinstance, dcc);
		}
	}
}
