/*
 * Orders Node objects by the one string field chosen through SortBy. Comparison is ordinal, so
 * case counts and culture never changes the order.
 */
using System.Collections.Generic;

namespace DrareNo.ContentServer
{
	public class NodeComparer: IComparer<Node>
	{
		/// <summary>
		/// Matched case-insensitively against name, id and type; any other value sorts by name.
		/// </summary>
		public string SortBy = "name";
		int IComparer<Node>.Compare(Node x, Node y) {
			 if (SortBy.ToLower() == "name") {
				 return string.Compare(x.Name, y.Name, System.StringComparison.Ordinal);
			 }
			 else if (SortBy.ToLower() == "id") {
				 return string.Compare(x.Id, y.Id, System.StringComparison.Ordinal);
			 }
			 else if (SortBy.ToLower() == "type") {
				 return string.Compare(x.Type, y.Type, System.StringComparison.Ordinal);
			 }
			 else return string.Compare(x.Name, y.Name, System.StringComparison.Ordinal);
		 }
	}
}
