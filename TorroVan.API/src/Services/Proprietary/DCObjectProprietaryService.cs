/*
 * Backs IDCObjectService with the static API.DCObject calls, passing the caller's arguments in
 * their original order followed by the connection. The version and rendition calls carry the
 * tmpthisinstance code ahead of the version or rendition code. Downloads return BinaryData
 * straight from the static call.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static DCObject calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class DCObjectProprietaryService : IDCObjectService
	{
		/// <summary>
		/// Set once in the constructor, and all eleven methods pass it on.
		/// </summary>
		private Connection dcc;

		public DCObjectProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MCode Create(MDCObjectCreateData data_)
		{
			return API.DCObject.Create(data_, dcc);
		}

		public MDCObjectInfo Load(MCode dcobject_)
		{
			return API.DCObject.Load(dcobject_, dcc);
		}

		/// <summary>
		/// Has the same return type as Load; the only difference here is that it calls
		/// LoadShortInfo instead.
		/// </summary>
		public MDCObjectInfo LoadShortInfo(MCode dcobject_)
		{
			return API.DCObject.LoadShortInfo(dcobject_, dcc);
		}

		public MDCObjectVersionInfo CreateVersion(MCode tmpthisinstance, MDCObjectVersionCreateData version_)
		{
			return API.DCObject.CreateVersion(tmpthisinstance, version_, dcc);
		}

		/// <summary>
		/// Passes three arguments plus the connection and returns the version info produced by the
		/// static call.
		/// </summary>
		public MDCObjectVersionInfo UpdateVersion(MCode tmpthisinstance, MCode version_, MDCObjectVersionUpdateData data_)
		{
			return API.DCObject.UpdateVersion(tmpthisinstance, version_, data_, dcc);
		}

		public MDCObjectVersionInfo LoadVersionInfo(MCode tmpthisinstance, MCode version_)
		{
			return API.DCObject.LoadVersionInfo(tmpthisinstance, version_, dcc);
		}

		public BinaryData DownloadVersion(MCode tmpthisinstance, MCode version_)
		{
			return API.DCObject.DownloadVersion(tmpthisinstance, version_, dcc);
		}

		public BinaryData DownloadRendition(MCode tmpthisinstance, MCode rendition_)
		{
			return API.DCObject.DownloadRendition(tmpthisinstance, rendition_, dcc);
		}

		/// <summary>
		/// The three searches share one criteria type and return MDCObjectSearchResultsInfo,
		/// MDCObjectSearchResultsFullInfo or MDCObjectSearchResultsId respectively.
		/// </summary>
		public MDCObjectSearchResultsInfo Search(MDCObjectUnifiedSearchCriteria criteria_)
		{
			return API.DCObject.Search(criteria_, dcc);
		}

		public MDCObjectSearchResultsFullInfo SearchFullInfo(MDCObjectUnifiedSearchCriteria criteria_)
		{
			return API.DCObject.SearchFullInfo(criteria_, dcc);
		}

		public MDCObjectSearchResultsId SearchId(MDCObjectUnifiedSearchCriteria criteria_)
		{
			return API.DCObject.SearchId(criteria_, dcc);
		}
	}
}
