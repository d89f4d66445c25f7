using System.Linq;
using TorroVan.Messages;
using TorroVan.SDK.Tools;

namespace TorroVan.SDK.Extensions
{
	/// <summary>
	/// Extension on Information returned by the server about a DCObjet type
	/// </summary>
	public static class MDCObjectTypeInfoExtension
	{
		/// <summary>
		/// Is the current type elligible to an upload so an update?
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static bool HasAnUploadableContent(this MDCObjectTypeInfo type)
		{
			if (type.VersionOptions == null) return false;
			return type.VersionOptions.AllowsInternalStorage ;
		}

		/// <summary>
		/// Is the current type simple or is the type versionnable with version evolution without language?
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static bool IsSimpleOrVersionizedWithoutLanguage(this MDCObjectTypeInfo type)
		{
			return (type.VersionOptions.LanguageMode == MDCObjectTypeVersionOptions.LANGUAGEMODE_OPTIONAL && type.VersionOptions.NumberEvolution != MDCObjectTypeVersionOptions.NUMBEREVOLUTION_TREE && type.VersionOptions.TranslationEvolution == MDCObjectTypeVersionOptions.TRANSLATIONEVOLUTION_NONE && type.VersionOptions.Replacement == MDCObjectTypeVersionOptions.REPLACEMENT_NONE);
		}

		public static bool CanHaveChildren(this MDCObjectTypeInfo type)
		{
			return (type.ChildObjectTypes != null && type.ChildObjectTypes.Any());
		}
	}
}
