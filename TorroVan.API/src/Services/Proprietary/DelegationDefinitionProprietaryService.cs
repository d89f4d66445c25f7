/*
 * Exposes delegation-definition operations as an IDelegationDefinitionService by forwarding each
 * call to API.DelegationDefinition together with the connection it was built with. No method adds
 * logic, checks or caching of its own, so validation, errors and null handling all come from the
 * call it forwards to.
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
	/// [12.33] Delegation definition
	/// </summary>
	internal class DelegationDefinitionProprietaryService : IDelegationDefinitionService
	{
		/// <summary>
		/// Connection passed as the last argument of every forwarded call; it is set once in the
		/// constructor and never reassigned in this class.
		/// </summary>
		private Connection dcc;




		public DelegationDefinitionProprietaryService(Connection dcc) {
			this.dcc = dcc;
		}




		#region Interface implementation

		public MCode Create(MDelegationDefinitionCreateData delegationDefinition_) {
			return API.DelegationDefinition.Create(delegationDefinition_,dcc);
		}

		public IList<MDelegationDefinitionInfo> Search(MDelegationDefinitionSearchCriteria criteria_) {
			return API.DelegationDefinition.Search(criteria_,dcc);
		}

		public MInteger Count(MDelegationDefinitionSearchCriteria criteria_) {
			return API.DelegationDefinition.Count(criteria_,dcc);
		}

		public MDelegationDefinitionInfo Load(MCode delegationdefinition_) {
			return API.DelegationDefinition.Load(delegationdefinition_,dcc);
		}

		public IList<MCode> GetAvailableOperatorsForSupervisor(MCode supervisor_) {
			return API.DelegationDefinition.GetAvailableOperatorsForSupervisor(supervisor_,dcc);
		}

		public IList<MCode> GetAvailableSubstitutesForSupervisor(MDelegationDefinitionSubstituteData data_) {
			return API.DelegationDefinition.GetAvailableSubstitutesForSupervisor(data_,dcc);
		}

		/// <summary>
		/// tmpthisinstance is the MCode that Update, Desactivate, Reactivate and Delete act on; it
		/// is passed first, before any data and the connection.
		/// </summary>
		public void Update(MCode tmpthisinstance, MDelegationDefinitionData definition_) {
			API.DelegationDefinition.Update(tmpthisinstance,definition_,dcc);
		}

		public void Desactivate(MCode tmpthisinstance) {
			API.DelegationDefinition.Desactivate(tmpthisinstance,dcc);
		}

		public void Reactivate(MCode tmpthisinstance) {
			API.DelegationDefinition.Reactivate(tmpthisinstance,dcc);
		}

		public void Delete(MCode tmpthisinstance) {
			API.DelegationDefinition.Delete(tmpthisinstance,dcc);
		}

		#endregion
	}
}
