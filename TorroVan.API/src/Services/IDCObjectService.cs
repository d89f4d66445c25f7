/*
 * Declares object operations: creation, loading in full or short form, creating and updating
 * versions, and downloading versions and renditions as BinaryData.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services
{
	/// <summary>
	/// Objects (documents) of the current database: creation with their files, versions,
	/// downloads and search.
	/// </summary>
	public interface IDCObjectService : IService
	{
		MCode Create(MDCObjectCreateData data_);
		MDCObjectInfo Load(MCode dcobject_);
		MDCObjectInfo LoadShortInfo(MCode dcobject_);
		/// <summary>
		/// The version calls take the tmpthisinstance code first and then the version code or
		/// version data; CreateVersion and UpdateVersion return the resulting version info.
		/// </summary>
		MDCObjectVersionInfo CreateVersion(MCode tmpthisinstance, MDCObjectVersionCreateData version_);
		MDCObjectVersionInfo UpdateVersion(MCode tmpthisinstance, MCode version_, MDCObjectVersionUpdateData data_);
		MDCObjectVersionInfo LoadVersionInfo(MCode tmpthisinstance, MCode version_);
		BinaryData DownloadVersion(MCode tmpthisinstance, MCode version_);
		BinaryData DownloadRendition(MCode tmpthisinstance, MCode rendition_);
		/// <summary>
		/// Search, SearchFullInfo and SearchId share MDCObjectUnifiedSearchCriteria, and their
		/// signatures differ only in the result type.
		/// </summary>
		MDCObjectSearchResultsInfo Search(MDCObjectUnifiedSearchCriteria criteria_);
		MDCObjectSearchResultsFullInfo SearchFullInfo(MDCObjectUnifiedSearchCriteria criteria_);
		MDCObjectSearchResultsId SearchId(MDCObjectUnifiedSearchCriteria criteria_);
	}
}
