/*
 * Life cycle contract, in which Create and Update both take an MFSM.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;

#endregion

namespace TorroVan.Services
{
	public interface ILifeCycleService : IService
	{
		/// <summary>
		/// Returns nothing, so this call hands back no code for the new life cycle.
		/// </summary>
		void Create(MFSM lifeCycle_);
		MInteger Count(MLifeCycleSearchCriteria criteria_);
		IList<MLifeCycleInfo> Search(MLifeCycleSearchCriteria criteria_);
		MLifeCycleInfo Load(MCode lifecycle_);
		void Update(MCode tmpthisinstance, MFSM data_);
		void Desactivate(MCode tmpthisinstance);
		void Reactivate(MCode tmpthisinstance);
		void Delete(MCode tmpthisinstance);
	}
}
