/*
 * Transfers and requests are counted and searched, each with its own criteria type, and requests
 * can be retried or cancelled in bulk or one at a time.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.Types;

#endregion

namespace TorroVan.Services
{
	public interface ILTAService : IService
	{
		MInteger CountTransfers(MLTATransferSearchCriteria criteria_);
		IList<MLTATransferInfo> SearchTransfers(MLTATransferSearchCriteria criteria_);

		MInteger CountRequests(MLTARequestSearchCriteria criteria_);
		IList<MLTARequestInfo> SearchRequests(MLTARequestSearchCriteria criteria_);

		void RetryAllRequests();
		void CancelAllRequests();
		/// <summary>
		/// Single-request calls take the request code as a plain argument rather than as an
		/// instance code.
		/// </summary>
		void RetryRequest(MCode request_);
		void CancelRequest(MCode request_);
	}
}
