/*
 * Holds string constants for object types; several values are shortened and differ from their
 * constant names, such as CompoundDoc.
 */
using DrareNo.Base;

namespace DrareNo.ContentServer
{
	public class CsType
	{
		public const string EnterpriseWorkspace = "EnterpriseWS";
		public const string PersonalWorkspace = "PersonalWS";
		public const string Document = "Document";
		public const string Folder = "Folder";
		public const string CompoundDocument = "CompoundDoc";
		public const string Project = "Project";
		public const string Dossier = "Dossier";
	}
}
