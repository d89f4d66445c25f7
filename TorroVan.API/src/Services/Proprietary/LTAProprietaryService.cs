/*
 * Forwards LTA transfer and request operations to the static API.LTA calls, adding the Connection
 * held in dcc as the last argument of each. The constructor sets that connection, and every method
 * then reuses it. Results come back unchanged, and exceptions reach the caller because nothing
 * here catches them.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static LTA calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class LTAProprietaryService : ILTAService
	{
		/// <summary>
		/// Assigned only in the constructor and read by every method, so all calls on one instance
		/// share the same connection.
		/// </summary>
		private Connection dcc;

		public LTAProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MInteger CountTransfers(MLTATransferSearchCriteria criteria_)
		{
			return API.LTA.CountTransfers(criteria_, dcc);
		}

		public IList<MLTATransferInfo> SearchTransfers(MLTATransferSearchCriteria criteria_)
		{
			return API.LTA.SearchTransfers(criteria_, dcc);
		}

		public MInteger CountRequests(MLTARequestSearchCriteria criteria_)
		{
			return API.LTA.CountRequests(criteria_, dcc);
		}

		public IList<MLTARequestInfo> SearchRequests(MLTARequestSearchCriteria criteria_)
		{
			return API.LTA.SearchRequests(criteria_, dcc);
		}

		public void RetryAllRequests()
		{
			API.LTA.RetryAllRequests(dcc);
		}

		public void CancelAllRequests()
		{
			API.LTA.CancelAllRequests(dcc);
		}

		public void RetryRequest(MCode request_)
		{
			API.LTA.RetryRequest(request_, dcc);
		}

		public void CancelRequest(MCode request_)
		{
			API.LTA.CancelRequest(request_, dcc);
		}
	}
}
