/*
 * Logs end-of-scan counters (scanned pages and images, saved pages, automatic and manual
 * deletions) as five pipe-separated fields.
 */
namespace IPSxCore
{
    public sealed class InputSummaryData : SummaryLogData
    {
        #region Fields

        private readonly Summary _summary;

        #endregion

        #region Constructors

        public InputSummaryData(Summary summary) : base(ActivityCategory.Input, ActivityId.ScanSummary) { _summary = summary; }

        #endregion

        #region Methods

        /// <summary>
        /// Unlike the export summary, _summary is read directly here, so a null summary throws when
        /// the line is laid out.
        /// </summary>
        public override string Layout() { return $"{base.Layout()}|{_summary.ScannedPages}|{_summary.ScannedImages}|{_summary.SavedPages}|{_summary.AutomaticallyDeletedPages}|{_summary.ManuallyDeletedPages}"; }

        #endregion
    }
}
