/*
 * Logs end-of-export counters as six pipe-separated fields after the base layout.
 */
namespace IPSxCore
{
    public sealed class ExportSummaryData : SummaryLogData
    {
        private readonly Summary _summary;

        public ExportSummaryData(Summary summary) : base(ActivityCategory.Summary, ActivityId.ExportSummary) => _summary = summary;

        /// <summary>
        /// Each counter uses ?., so a null summary yields empty fields but keeps all six separators
        /// and field positions.
        /// </summary>
        public override string Layout() { return $"{base.Layout()}|{_summary?.ProcessedPages}|{_summary?.ProcessedImages}|{_summary?.SavedPages}|{_summary?.ManuallyDeletedPages}|{_summary?.CreatedFiles}|{_summary?.TemporaryFiles}"; }
    }
}
