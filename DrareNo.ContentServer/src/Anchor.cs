/*
 * Holds string constants that name anchor kinds, including None.
 */
using DrareNo.Base;

namespace DrareNo.ContentServer
{
	public class Anchor
    {
		public const string None = "";
		public const string ObjectId = "ObjectId";
		public const string Nickname = "Nickname";
	}
}
