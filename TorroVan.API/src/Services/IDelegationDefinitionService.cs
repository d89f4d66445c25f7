/*
 * Contract for delegation definitions: create, search, count and load, plus update and lifecycle
 * calls on an instance identified by its MCode.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.Types;

#endregion

namespace TorroVan.Services
{
	public interface IDelegationDefinitionService : IService
	{
		MCode Create(MDelegationDefinitionCreateData delegationDefinition_);
		IList<MDelegationDefinitionInfo> Search(MDelegationDefinitionSearchCriteria criteria_);
		MInteger Count(MDelegationDefinitionSearchCriteria criteria_);
		MDelegationDefinitionInfo Load(MCode delegationdefinition_);
		/// <summary>
		/// Operator lookup needs only a supervisor code, whereas substitute lookup takes a whole
		/// MDelegationDefinitionSubstituteData.
		/// </summary>
		IList<MCode> GetAvailableOperatorsForSupervisor(MCode supervisor_);
		IList<MCode> GetAvailableSubstitutesForSupervisor(MDelegationDefinitionSubstituteData data_);
		void Update(MCode tmpthisinstance, MDelegationDefinitionData definition_);
		void Desactivate(MCode tmpthisinstance);
		void Reactivate(MCode tmpthisinstance);
		void Delete(MCode tmpthisinstance);
	}
}
