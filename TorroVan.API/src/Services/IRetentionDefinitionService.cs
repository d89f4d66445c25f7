/*
 * Retention definition contract: create, search, count and load by criteria, plus update and
 * lifecycle calls on an instance's MCode.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.Types;

#endregion

namespace TorroVan.Services
{
	public interface IRetentionDefinitionService : IService
	{
		MCode Create(MRetentionDefinitionCreateData definition_);
		IList<MRetentionDefinitionInfo> Search(MRetentionDefinitionSearchCriteria  searchCriteria_);
		MInteger Count(MRetentionDefinitionSearchCriteria searchCriteria_);
		MRetentionDefinitionInfo Load(MCode retentiondefinition_);
		/// <summary>
		/// Update takes MRetentionDefinitionUpdateData, separate from the create type.
		/// </summary>
		void Update(MCode tmpthisinstance, MRetentionDefinitionUpdateData definition_);
		void Desactivate(MCode tmpthisinstance);
		void Reactivate(MCode tmpthisinstance);
		void Delete(MCode tmpthisinstance);
	}
}
