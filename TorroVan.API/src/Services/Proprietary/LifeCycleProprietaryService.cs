/*
 * Handles life cycle operations by forwarding each call to the matching static API.LifeCycle
 * method, with the stored Connection added last. The only state is that connection, fixed at
 * construction. Return values pass through as they are, and any exception from a static call
 * propagates because nothing here catches it.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static LifeCycle calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class LifeCycleProprietaryService : ILifeCycleService
	{
		private Connection dcc;

		public LifeCycleProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public void Create(MFSM lifeCycle_)
		{
			API.LifeCycle.Create(lifeCycle_, dcc);
		}

		public MInteger Count(MLifeCycleSearchCriteria criteria_)
		{
			return API.LifeCycle.Count(criteria_, dcc);
		}

		public IList<MLifeCycleInfo> Search(MLifeCycleSearchCriteria criteria_)
		{
			return API.LifeCycle.Search(criteria_, dcc);
		}

		public MLifeCycleInfo Load(MCode lifecycle_)
		{
			return API.LifeCycle.Load(lifecycle_, dcc);
		}

		/// <summary>
		/// Arguments keep their order: the MCode first, then the MFSM data, then the connection.
		/// The MFSM type is the same one Create accepts.
		/// </summary>
		public void Update(MCode tmpthisinstance, MFSM data_)
		{
			API.LifeCycle.Update(tmpthisinstance, data_, dcc);
		}

		public void Desactivate(MCode tmpthisinstance)
		{
			API.LifeCycle.Desactivate(tmpthisinstance, dcc);
		}

		public void Reactivate(MCode tmpthisinstance)
		{
			API.LifeCycle.Reactivate(tmpthisinstance, dcc);
		}

		public void Delete(MCode tmpthisinstance)
		{
			API.LifeCycle.Delete(tmpthisinstance, dcc);
		}
	}
}
