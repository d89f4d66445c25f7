/*
 * Builds a server search request from a list of criteria collections. It sets paging and exact
 * counting, then turns either the only collection or the first non-parent collection into a filter
 * group. Parent collections are matched through ParentOf and IndexModelName, and
 * GetParentCriterias folds them recursively into nested incoming hierarchical link filters. The
 * finished group goes through computeSimplifiedCopy before it is attached to the request.
 */
using System.Collections.Generic;
using System.Linq;
using TorroVan.Messages;
using TorroVan.SDK.SearchEngine;
using TorroVan.Tools;

namespace TorroVan.SDK.Extensions
{
	/// <summary>
	/// TorroVan SDK List extension
	/// </summary>
	public static class ListExtension
	{
		public static MDCObjectUnifiedSearchCriteria ToUnifiedSearchCriteria(this List<CustomSearchCriteriaCollection> ThisCriterias, int pageSize, int offSetElement)
		{
			MDCObjectSearchFilterGroup sfg = new MDCObjectSearchFilterGroup();

			MDCObjectUnifiedSearchCriteria uSearchCriteria = new MDCObjectUnifiedSearchCriteria();

			uSearchCriteria.Paging = new MSearchPaging();
			// offSetElement is a page index, so the offset counts elements: page 3 with a page
			// size of 20 gives an offset of 60.
			uSearchCriteria.Paging.Offset = offSetElement * pageSize;
			uSearchCriteria.Paging.Size = pageSize;

			uSearchCriteria.Counting = new MSearchCounting();
			uSearchCriteria.Counting.CountMode = MSearchCounting.COUNTMODE_EXACT;


			// With several collections, First throws if every one is a parent. With a single
			// collection holding no criteria, sfg stays the empty group created above.
			if (ThisCriterias.Count > 1)
			{
				CustomSearchCriteriaCollection cscc = ThisCriterias.First(cri => cri.IsParent == false);
				sfg = cscc.ToSearchFilterGroup();
				MDCObjectSearchFilterOnLinkedObject parentCriterias = GetParentCriterias(cscc.IndexModelName, ThisCriterias);
				// The parent link goes right after the child's first filter, so the child group
				// must already hold at least one filter.
				if(parentCriterias != null)	sfg.Filters.Insert(1, parentCriterias);
			}
			else if (ThisCriterias[0].Count > 0) sfg = ThisCriterias[0].ToSearchFilterGroup();
			

			uSearchCriteria.Filter = sfg.computeSimplifiedCopy();

			return uSearchCriteria;
		}

		public static MDCObjectSearchFilterOnLinkedObject GetParentCriterias(string childIndexModelName, List<CustomSearchCriteriaCollection> Criterias)
		{
			MDCObjectSearchFilterOnLinkedObject olo = null;

			
			
			// Only the first collection naming this child in ParentOf is used, and the recursion
			// ends when no collection names the current model.
			if (Criterias.Where(cri => cri.ParentOf == childIndexModelName).Count() > 0)
			{
				CustomSearchCriteriaCollection cscc = Criterias.Where(cri => cri.ParentOf == childIndexModelName).First();
				MDCObjectSearchFilterGroup parentSfg = cscc.ToSearchFilterGroup();
				
				olo = new MDCObjectSearchFilterOnLinkedObject();
				olo.LinkCategory = ReservedObjects.RESERVED_LINK_CATEGORY_HIERACHICAL;
				olo.Operator = MDCObjectSearchFilterGroup.OPERATOR_AND;
				olo.Direction = MDCObjectSearchFilterOnLinkedObject.DIRECTION_INCOMING;

				// The parent's filters are copied into the link, so they apply to the incoming
				// linked object rather than the child.
				foreach (MDCObjectSearchFilterBase filter in parentSfg.Filters) olo.Filters.Add(filter);

				MDCObjectSearchFilterOnLinkedObject grandparentCriterias = GetParentCriterias(cscc.IndexModelName, Criterias);

				if (grandparentCriterias != null) olo.Filters.Insert(1, grandparentCriterias);
				
			}

			return olo;
		}
	}
}
