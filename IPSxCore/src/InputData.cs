/*
 * Logs the input source as a header entry, adding scanner name, code and serial number after the
 * base layout.
 */
namespace IPSxCore
{
    public sealed class InputData : HeaderLogData
    {
        #region Fields

        private readonly Settings _settings;

        #endregion

        #region Properties

        public InputData(Settings settings) : base(ActivityCategory.Input, ActivityId.InputScan) => _settings = settings;

        /// <summary>
        /// The cast yields null for any settings object that is not scan settings, and the three
        /// properties below test for that null.
        /// </summary>
        private InputScanSettings InputScanSettings => _settings as InputScanSettings;

        /// <summary>
        /// For non-scanner input the fixed placeholders "Files" and "NA" are logged instead, so the
        /// line still has three fields.
        /// </summary>
        private string ScannerName => InputScanSettings != null ? InputScanSettings.ScannerProductName : "Files";

        /// <summary>
        /// The extra ?. means scan settings with no Scanner produce an empty code field rather than
        /// an exception.
        /// </summary>
        private string ScannerCode => InputScanSettings != null ? InputScanSettings?.Scanner?.Code : "NA";

        private string ScannerSerialNumber => InputScanSettings != null ? InputScanSettings.ScannerSerialNumber : "NA";

        #endregion

        #region Methods

        public override string Layout() { return base.Layout() + "|" + ScannerName + "|" + ScannerCode + "|" + ScannerSerialNumber; }

        #endregion
    }
}
