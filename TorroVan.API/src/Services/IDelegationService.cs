/*
 * Delegations can be created, searched, counted, loaded, updated and deleted, and Create and
 * Update both take MDelegationData.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.Types;

#endregion

namespace TorroVan.Services
{
	public interface IDelegationService : IService
	{
		MCode Create(MDelegationData data_);
		IList<MDelegationInfo> Search(MDelegationSearchCriteria criteria_);
		MInteger Count(MDelegationSearchCriteria criteria_);
		MDelegationInfo Load(MCode delegation_);
		/// <summary>
		/// These two lookups run in opposite directions, one starting from a substitute code and
		/// the other from an operator code.
		/// </summary>
		IList<MCode> GetAvailableOperatorsForUser(MCode substitute_);
		IList<MCode> GetAvailableSubsitutesForUser(MCode operator_);
		void Update(MCode tmpthisinstance, MDelegationData data_);
		void Delete(MCode tmpthisinstance);
	}
}
