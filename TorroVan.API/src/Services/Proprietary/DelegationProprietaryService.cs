/*
 * Implements IDelegationService by passing each call straight to API.Delegation, with the
 * connection supplied at construction appended. Results and exceptions come back unchanged from
 * those calls, and the stored connection is the only state held.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// [12.33] Delegation
	/// </summary>
	internal class DelegationProprietaryService : IDelegationService
	{
		/// <summary>
		/// Shared by every method as the trailing argument, and the same instance for the lifetime
		/// of this service.
		/// </summary>
		private Connection dcc;




		public DelegationProprietaryService(Connection dcc) {
			this.dcc = dcc;
		}




		#region Interface implementation

		public MCode Create(MDelegationData data_) {
			return API.Delegation.Create(data_,dcc);
		}

		public IList<MDelegationInfo> Search(MDelegationSearchCriteria criteria_) {
			return API.Delegation.Search(criteria_,dcc);
		}

		public MInteger Count(MDelegationSearchCriteria criteria_) {
			return API.Delegation.Count(criteria_,dcc);
		}

		public MDelegationInfo Load(MCode delegation_) {
			return API.Delegation.Load(delegation_,dcc);
		}

		public IList<MCode> GetAvailableOperatorsForUser(MCode substitute_) {
			return API.Delegation.GetAvailableOperatorsForUser(substitute_,dcc);
		}

		public IList<MCode> GetAvailableSubsitutesForUser(MCode operator_) {
			return API.Delegation.GetAvailableSubsitutesForUser(operator_,dcc);
		}

		/// <summary>
		/// tmpthisinstance is the MCode acted on by Update and Delete; it precedes the data and the
		/// connection in the forwarded call.
		/// </summary>
		public void Update(MCode tmpthisinstance, MDelegationData data_) {
			API.Delegation.Update(tmpthisinstance,data_,dcc);
		}

		public void Delete(MCode tmpthisinstance) {
			API.Delegation.Delete(tmpthisinstance,dcc);
		}

		#endregion
	}
}
