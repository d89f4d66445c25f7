/*
 * Holds process-wide lists of indexing types for batches, documents and pages, and derives a
 * default type for each level from them. The constructor resets all three lists to empty.
 * SetIndexingTypes replaces one list and then pushes the derived defaults into
 * IndexingTypeCollection's static fields, so those fields follow the lists only when the lists are
 * changed through that method.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IPSxCore {
	public class TypesContext {

		/// <summary>
		/// Counts the types other than one named exactly "default"; this match is case-sensitive,
		/// unlike the lookups below.
		/// </summary>
		public static int GetCount(IndexingTypeCollection types) {
			return types.Count(t => t.Name != "default");
		}

		/// <summary>
		/// Checks batch membership, then document, then page. For example, batch types {default,
		/// Invoice} count as 1, so Invoice is single. A type found in none of the lists counts as
		/// single.
		/// </summary>
		public static bool IsSingleType(IndexingType type) {
			if (BatchTypes.Contains(type))
				return GetCount(BatchTypes) == 1;
			if (DocumentTypes.Contains(type))
				return GetCount(DocumentTypes) == 1;
			if (PageTypes.Contains(type))
				return GetCount(PageTypes) == 1;
			return true;
		}

		public TypesContext() {
			Types = IPSxCore.Types.Default;
			PageTypes = new IndexingTypeCollection(ItemType.Page);
			BatchTypes = new IndexingTypeCollection(ItemType.Batch);
			DocumentTypes = new IndexingTypeCollection(ItemType.Document);
		}

		public static void SetIndexingTypes(ItemType type, List<IndexingType> types) {
			// Any level other than Page or Batch fills the document list.
			switch (type) {
			case ItemType.Page:
				PageTypes = new IndexingTypeCollection(type);
				foreach (var t in types)
					PageTypes.Add(t);
				// Read after the new list is in place, so the default comes from the types just
				// set.
				IndexingTypeCollection.DefaultPageType = DefaultPageType;
				break;
			case ItemType.Batch:
				BatchTypes = new IndexingTypeCollection(type);
				foreach (var t in types)
					BatchTypes.Add(t);
				IndexingTypeCollection.DefaultBatchType = DefaultBatchType;
				IndexingTypeCollection.EmptyBatchType = EmptyBatchType;
				break;
			default:
				DocumentTypes = new IndexingTypeCollection(ItemType.Document);
				foreach (var t in types)
					DocumentTypes.Add(t);
				IndexingTypeCollection.DefaultDocumentType = DefaultDocumentType;
				IndexingTypeCollection.EmptyDocumentType = EmptyDocumentType;
				break;
			}
		}

		public static IndexingType DefaultPageType {
			get
			{
				// Before any list exists, a new placeholder type is returned; an empty list yields
				// null from FirstOrDefault.
				if (PageTypes == null) return new IndexingType("dummy");
				var type = PageTypes.LocalFind("Default", StringComparison.InvariantCultureIgnoreCase);
				return type ?? PageTypes.FirstOrDefault();
			}
		}

		public static IndexingType EmptyBatchType {
			get
			{
				if (BatchTypes == null) return new IndexingType("dummy");
				var type = BatchTypes.LocalFind("Default", StringComparison.InvariantCultureIgnoreCase);
				return type ?? BatchTypes.FirstOrDefault();
			}
		}

		/// <summary>
		/// Unlike EmptyBatchType, a type flagged IsDefault wins over one named Default; both fall
		/// back to the first type.
		/// </summary>
		public static IndexingType DefaultBatchType {
			get
			{
				if (BatchTypes == null) return new IndexingType("dummy");
				var type = BatchTypes.FirstOrDefault(d => d.IsDefault);
				if (type == null) type = BatchTypes.LocalFind("Default", StringComparison.InvariantCultureIgnoreCase);
				return type ?? BatchTypes.FirstOrDefault();
			}
		}

		public static IndexingType EmptyDocumentType {
			get
			{
				if (DocumentTypes == null) return new IndexingType("dummy");
				var type = DocumentTypes.LocalFind("Default", StringComparison.InvariantCultureIgnoreCase);
				return type ?? DocumentTypes.FirstOrDefault();
			}
		}

		public static IndexingType DefaultDocumentType {
			get
			{
				// Same order as DefaultBatchType: the IsDefault flag first, then the name Default
				// ignoring case, then the first type.
				if (DocumentTypes == null) return new IndexingType("dummy");
				var type = DocumentTypes.FirstOrDefault(d => d.IsDefault);
				return type ?? DocumentTypes.LocalFind("Default", StringComparison.InvariantCultureIgnoreCase) ?? DocumentTypes.FirstOrDefault();
			}
		}

		public static Types Types { get; private set; }
		public static IndexingTypeCollection PageTypes { get; private set; }
		public static IndexingTypeCollection BatchTypes { get; private set; }
		public static IndexingTypeCollection DocumentTypes { get; private set; }
	}
}
