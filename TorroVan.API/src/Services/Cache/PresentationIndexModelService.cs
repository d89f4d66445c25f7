/*
 * Wraps another IIndexModelService with two caches. The first is a per-code cache for Load; the
 * second is the list of all models, fetched by the first field lookup. GetFieldDefinition and
 * GetIndexModelDefiningField scan that list, and LoadAll also fills the per-code cache from it.
 * Every change made through this wrapper, Create included, clears the list, and changes to an
 * existing model also evict its code.
 */
using System;
using System.Collections.Generic;
using TorroVan.DataCache;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Cache {
	/// <summary>
	/// Index models are cached by code for Load and searched once for the field definitions; every change evicts the changed model.
	/// </summary>
	public class PresentationIndexModelService : IIndexModelService {
		private IIndexModelService indexModelService;
		/// <summary>
		/// Filled by Load and by LoadAll; emptied per code by the change methods.
		/// </summary>
		private Cache<MCode, MIndexModelInfo> cache;

		public PresentationIndexModelService(IIndexModelService indexModelService) {
			this.indexModelService = indexModelService;
			this.cache = new Cache<MCode, MIndexModelInfo>();
		}

		public MCode Create(MIndexModelCreateData definition_) {
			MCode result = indexModelService.Create(definition_);
			// Clearing the list makes the next field lookup search again, so it sees the new
			// model.
			allModels = null;
			return result;
		}

		/// <summary>
		/// On a miss the inner Load runs and its result is stored; a null result counts as a miss
		/// the next time.
		/// </summary>
		public MIndexModelInfo Load(MCode indexmodel_) {
			MIndexModelInfo result = cache.Get(indexmodel_);
			if (result != null) {
				return result;
			}
			result = indexModelService.Load(indexmodel_);
			cache.Put(indexmodel_, result);
			return result;
		}

		public MInteger Count(MIndexModelSearchCriteria criteria_) {
			return indexModelService.Count(criteria_);
		}

		public IList<MCode> SearchId(MIndexModelSearchCriteria criteria_) {
			return indexModelService.SearchId(criteria_);
		}

		public IList<MIndexModelInfo> SearchWithCriteria(MIndexModelSearchCriteria criteria_) {
			return indexModelService.SearchWithCriteria(criteria_);
		}

		/// <summary>
		/// Search always goes to the inner service and neither reads nor refreshes allModels.
		/// </summary>
		public IList<MIndexModelInfo> Search() {
			return indexModelService.Search();
		}

		public void Update(MCode tmpthisinstance, MIndexModelData model_) {
			indexModelService.Update(tmpthisinstance, model_);
			cache.Remove(tmpthisinstance);
			allModels = null;
		}

		public void Desactivate(MCode tmpthisinstance) {
			indexModelService.Desactivate(tmpthisinstance);
			cache.Remove(tmpthisinstance);
			allModels = null;
		}

		public void Reactivate(MCode tmpthisinstance) {
			indexModelService.Reactivate(tmpthisinstance);
			cache.Remove(tmpthisinstance);
			allModels = null;
		}

		public void Delete(MCode tmpthisinstance) {
			indexModelService.Delete(tmpthisinstance);
			cache.Remove(tmpthisinstance);
			allModels = null;
		}

		/// <summary>
		/// The definition of a field, looked up in all the index models (loaded once).
		/// </summary>
		public MIndexModelFieldInfo GetFieldDefinition(MCode field_) {
			// Walks models, then groups, then fields, in the order Search returned them, and stops
			// at the first field whose inner Code equals that of field_. Fields with a null Code
			// are skipped, and no match gives null.
			foreach (MIndexModelInfo model in LoadAll()) {
				foreach (MIndexModelFieldGroupInfo group in model.Groups) {
					foreach (MIndexModelFieldInfo field in group.Fields) {
						if (field.Code != null && field.Code.Code == field_.Code) {
							return field;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The first index model holding the field, or null.
		/// </summary>
		public MIndexModelInfo GetIndexModelDefiningField(MCode field_) {
			// Same scan as GetFieldDefinition but returns the enclosing model; if two models hold
			// the same field code, the earlier one wins.
			foreach (MIndexModelInfo model in LoadAll()) {
				foreach (MIndexModelFieldGroupInfo group in model.Groups) {
					foreach (MIndexModelFieldInfo field in group.Fields) {
						if (field.Code != null && field.Code.Code == field_.Code) {
							return model;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// null means not loaded yet; LoadAll sets it and each change method resets it to null.
		/// </summary>
		private IList<MIndexModelInfo> allModels;

		private IList<MIndexModelInfo> LoadAll() {
			if (allModels == null) {
				allModels = indexModelService.Search();
				foreach (MIndexModelInfo model in allModels) {
					// Filling the per-code cache here lets a later Load of any listed model skip
					// the inner service.
					cache.Put(model.Code, model);
				}
			}
			return allModels;
		}
	}
}
