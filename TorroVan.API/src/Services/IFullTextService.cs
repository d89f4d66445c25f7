/*
 * Full-text contract: choosing and configuring an engine, building and analysing query strings,
 * and tracking pending indexing requests. It also computes highlighted renditions, summaries and
 * themes for one instance.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.Types;

#endregion

namespace TorroVan.Services
{
	public interface IFullTextService : IService
	{
		MPendingIndexingInfo Load(MCode fulltextrequest_);

		IList<MFullTextCapabilities> GetAvailableEngines();
		void ConfigureEngine(MFullTextConfiguration configuration_);
		MFullTextConfiguration GetEngineConfiguration();
		MFullTextCapabilities GetCapabilities();
		MString ConstructQueryString(MFullTextQueryElements elements_);
		MString AnalyzeQuery(MString queryString_);
		IList<MString> ExtractWordsFromQueryString(MString queryString_);
		MInteger Count(MPendingIndexingSearchCriteria criteria_);
		IList<MPendingIndexingInfo> Search(MPendingIndexingSearchCriteria criteria_);

		/// <summary>
		/// These bulk calls take no arguments, unlike Retry and Cancel below, which act on one
		/// instance code.
		/// </summary>
		void RetryAll();
		void ReindexAll();
		void CancelAll();

		/// <summary>
		/// Each HTML computation comes as a call returning BinaryData and a paired call that takes
		/// a destination file name and returns nothing.
		/// </summary>
		BinaryData ComputeHtmlHighlightedRendition(MCode tmpthisinstance, MString rawQueryString_);
		void ComputeHtmlHighlightedRenditionToFile(MCode tmpthisinstance, MString rawQueryString_, MString destinationFile_);
		BinaryData ComputeHtmlSummary(MCode tmpthisinstance, MString theme_);
		void ComputeHtmlSummaryToFile(MCode tmpthisinstance, MString theme_, MString destinationFile_);
		IList<MWeightedTheme> ComputeThemes(MCode tmpthisinstance);

		void Retry(MCode tmpthisinstance);
		void Cancel(MCode tmpthisinstance);
	}
}
