/*
 * Implements IFullTextService by forwarding each call to API.FullText with the stored connection
 * appended. The calls fall into four groups: engine configuration and capabilities, and
 * query-string building and analysis. The third group is the queue of pending indexing entries:
 * Count, Search, Load, and RetryAll, ReindexAll and CancelAll, which take only the connection. The
 * fourth is per-instance operations keyed by the MCode in tmpthisinstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// [12.12] Full text
	/// </summary>
	internal class FullTextProprietaryService : IFullTextService
	{
		/// <summary>
		/// Connection shared by every forwarded call and fixed at construction.
		/// </summary>
		private Connection dcc;




		public FullTextProprietaryService(Connection dcc) {
			this.dcc = dcc;
		}




		#region Interface implementation

		public MPendingIndexingInfo Load(MCode fulltextrequest_) {
			return API.FullText.Load(fulltextrequest_,dcc);
		}

		public IList<MFullTextCapabilities> GetAvailableEngines() {
			return API.FullText.GetAvailableEngines(dcc);
		}

		/// <summary>
		/// ConfigureEngine sends an MFullTextConfiguration and GetEngineConfiguration reads one
		/// back, so both use the same message type.
		/// </summary>
		public void ConfigureEngine(MFullTextConfiguration configuration_) {
			API.FullText.ConfigureEngine(configuration_,dcc);
		}

		public MFullTextConfiguration GetEngineConfiguration() {
			return API.FullText.GetEngineConfiguration(dcc);
		}

		public MFullTextCapabilities GetCapabilities() {
			return API.FullText.GetCapabilities(dcc);
		}

		public MString ConstructQueryString(MFullTextQueryElements elements_) {
			return API.FullText.ConstructQueryString(elements_,dcc);
		}

		public MString AnalyzeQuery(MString queryString_) {
			return API.FullText.AnalyzeQuery(queryString_,dcc);
		}

		public IList<MString> ExtractWordsFromQueryString(MString queryString_) {
			return API.FullText.ExtractWordsFromQueryString(queryString_,dcc);
		}

		public MInteger Count(MPendingIndexingSearchCriteria criteria_) {
			return API.FullText.Count(criteria_,dcc);
		}

		public IList<MPendingIndexingInfo> Search(MPendingIndexingSearchCriteria criteria_) {
			return API.FullText.Search(criteria_,dcc);
		}

		public void RetryAll() {
			API.FullText.RetryAll(dcc);
		}

		public void ReindexAll() {
			API.FullText.ReindexAll(dcc);
		}

		public void CancelAll() {
			API.FullText.CancelAll(dcc);
		}

		/// <summary>
		/// rawQueryString_ is passed on unchanged; nothing here runs it through
		/// ConstructQueryString or AnalyzeQuery first.
		/// </summary>
		public BinaryData ComputeHtmlHighlightedRendition(MCode tmpthisinstance,MString rawQueryString_) {
			return API.FullText.ComputeHtmlHighlightedRendition(tmpthisinstance,rawQueryString_,dcc);
		}

		public void ComputeHtmlHighlightedRenditionToFile(MCode tmpthisinstance,MString rawQueryString_,MString destinationFile_) {
			API.FullText.ComputeHtmlHighlightedRenditionToFile(tmpthisinstance,rawQueryString_,destinationFile_,dcc);
		}

		/// <summary>
		/// Each HTML result comes back as BinaryData, or is written to destinationFile_ by the
		/// ToFile variant.
		/// </summary>
		public BinaryData ComputeHtmlSummary(MCode tmpthisinstance,MString theme_) {
			return API.FullText.ComputeHtmlSummary(tmpthisinstance,theme_,dcc);
		}

		public void ComputeHtmlSummaryToFile(MCode tmpthisinstance,MString theme_,MString destinationFile_) {
			API.FullText.ComputeHtmlSummaryToFile(tmpthisinstance,theme_,destinationFile_,dcc);
		}

		public IList<MWeightedTheme> ComputeThemes(MCode tmpthisinstance) {
			return API.FullText.ComputeThemes(tmpthisinstance,dcc);
		}

		/// <summary>
		/// Retry and Cancel act on the single entry given by tmpthisinstance, while the All
		/// variants above take no code.
		/// </summary>
		public void Retry(MCode tmpthisinstance) {
			API.FullText.Retry(tmpthisinstance,dcc);
		}

		public void Cancel(MCode tmpthisinstance) {
			API.FullText.Cancel(tmpthisinstance,dcc);
		}

		#endregion
	}
}
