/*
 * Forwards retention definition operations to static API.RetentionDefinition calls, adding the
 * Connection fixed at construction as the last argument. Per-item calls take an MCode first.
 * Create, Update and the searches each use their own data type. Return values and exceptions pass
 * through unchanged.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static RetentionDefinition calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class RetentionDefinitionProprietaryService : IRetentionDefinitionService
	{
		private Connection dcc;

		public RetentionDefinitionProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MCode Create(MRetentionDefinitionCreateData definition_)
		{
			return API.RetentionDefinition.Create(definition_, dcc);
		}

		/// <summary>
		/// Search and Count both take MRetentionDefinitionSearchCriteria, forwarded as
		/// searchCriteria_ without change.
		/// </summary>
		public IList<MRetentionDefinitionInfo> Search(MRetentionDefinitionSearchCriteria searchCriteria_)
		{
			return API.RetentionDefinition.Search(searchCriteria_, dcc);
		}

		public MInteger Count(MRetentionDefinitionSearchCriteria searchCriteria_)
		{
			return API.RetentionDefinition.Count(searchCriteria_, dcc);
		}

		public MRetentionDefinitionInfo Load(MCode retentiondefinition_)
		{
			return API.RetentionDefinition.Load(retentiondefinition_, dcc);
		}

		/// <summary>
		/// Takes MRetentionDefinitionUpdateData, a different type from the
		/// MRetentionDefinitionCreateData passed to Create.
		/// </summary>
		public void Update(MCode tmpthisinstance, MRetentionDefinitionUpdateData definition_)
		{
			API.RetentionDefinition.Update(tmpthisinstance, definition_, dcc);
		}

		public void Desactivate(MCode tmpthisinstance)
		{
			API.RetentionDefinition.Desactivate(tmpthisinstance, dcc);
		}

		public void Reactivate(MCode tmpthisinstance)
		{
			API.RetentionDefinition.Reactivate(tmpthisinstance, dcc);
		}

		public void Delete(MCode tmpthisinstance)
		{
			API.RetentionDefinition.Delete(tmpthisinstance, dcc);
		}
	}
}
