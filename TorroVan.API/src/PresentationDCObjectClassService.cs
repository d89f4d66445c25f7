/*
 * Wraps an IDCObjectClassService and keeps a per-instance cache of loaded class info keyed by
 * code. Only Load reads and fills the cache. Create, Search and Count go straight to the inner
 * service, and their results are not stored. Update, Desactivate, Reactivate and Delete each drop
 * the code's entry first, so the next Load of that code fetches afresh.
 */
namespace TorroVan
{
	using TorroVan.Messages;
	using TorroVan.DataCache;
	using System;
	using System.Collections.Generic;
	using TorroVan.Types;
	using TorroVan.PropertyLogic;
	
	namespace Services.Cache
	{
		/// <summary>
		/// Represents a DcObjectClassService that is wrapped in a PresentationService and thus provides caching capabilities.
		/// </summary>
		public class PresentationDCObjectClassService : IDCObjectClassService
		{
			private IDCObjectClassService dcObjectClassService;
			/// <summary>
			/// The cache is created new in the constructor, so separate wrappers never share
			/// entries.
			/// </summary>
			private Cache<MCode, MDCObjectClassInfo> cache;
	
			public PresentationDCObjectClassService (IDCObjectClassService dcObjectClassService)
			{
				this.dcObjectClassService = dcObjectClassService;
				cache = new Cache<MCode, MDCObjectClassInfo>();
			}
	
			public MCode Create (MDCObjectClassCreateData tmpparamdata)
			{
				return dcObjectClassService.Create (tmpparamdata);
			}
	
			public IList<MDCObjectClassInfo> Search (MDCObjectClassSearchCriteria tmpparamcriteria)
			{
				return dcObjectClassService.Search (tmpparamcriteria);
			}
	
			public MInteger Count (MDCObjectClassSearchCriteria tmpparamcriteria)
			{
				return dcObjectClassService.Count (tmpparamcriteria);
			}
	
			/// <summary>
			/// Cached instances don't reflect modifications in the underlying storage layer. 
			/// They are are not updated after get-access.
			/// </summary>
			public MDCObjectClassInfo Load (MCode tmpparaminstance)
			{
				var maybe = cache.Get (tmpparaminstance);
				// A null from the cache counts as a miss, so a code whose inner Load returns null
				// is looked up again on every call.
				if (maybe != null)
					return maybe;
	
				var returned = dcObjectClassService.Load (tmpparaminstance);
				cache.Put (tmpparaminstance, returned);
				return returned;
			}
	
			public void Update (MCode tmpthisinstance, MDCObjectClassUpdateData tmpparamdata)
			{
				// Removal comes before the inner call, so the stale entry is gone even if the
				// update throws. Example: calling Load(A) twice reaches the inner service once,
				// and after Update(A) the next Load(A) reaches it again.
				cache.Remove (tmpthisinstance);
				dcObjectClassService.Update (tmpthisinstance, tmpparamdata);
			}
	
			public void Desactivate (MCode tmpthisinstance)
			{
				cache.Remove (tmpthisinstance);
				dcObjectClassService.Desactivate (tmpthisinstance);
			}
	
			public void Reactivate (MCode tmpthisinstance)
			{
				cache.Remove (tmpthisinstance);
				dcObjectClassService.Reactivate (tmpthisinstance);
			}
	
			public void Delete (MCode tmpthisinstance)
			{
				cache.Remove (tmpthisinstance);
				dcObjectClassService.Delete (tmpthisinstance);
			}
		}
	}
}
