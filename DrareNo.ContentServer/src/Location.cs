/*
 * Holds lowercase string constants for the path and rule location kinds.
 */
using DrareNo.Base;

namespace DrareNo.ContentServer
{
	public class Location
    {
		public const string Path = "path";
		public const string Rule = "rule";
	}
}
