namespace GartaTro.Resources {
    internal partial class ResTexts {
        
        internal static string CreateSupplierTitle {
            get {
                return ResourceManager.GetString("CreateSupplierTitle", resourceCulture);
            }
        }
        
        internal static string CreateTip {
            get {
                return ResourceManager.GetString("CreateTip", resourceCulture);
            }
        }
        
        internal static string CreateUniqueFilenames {
            get {
                return ResourceManager.GetString("CreateUniqueFilenames", resourceCulture);
            }
        }
        
        internal static string CreateWorksheet {
            get {
                return ResourceManager.GetString("CreateWorksheet", resourceCulture);
            }
        }
        
        internal static string CreateZone {
            get {
                return ResourceManager.GetString("CreateZone", resourceCulture);
            }
        }
        
        internal static string CreateZoneAnimTip {
            get {
                return ResourceManager.GetString("CreateZoneAnimTip", resourceCulture);
            }
        }
        
        internal static string CreationDate {
            get {
                return ResourceManager.GetString("CreationDate", resourceCulture);
            }
        }
        
        internal static string Credentials {
            get {
                return ResourceManager.GetString("Credentials", resourceCulture);
            }
        }
        
        internal static string Crimson {
            get {
                return ResourceManager.GetString("Crimson", resourceCulture);
            }
        }
        
        internal static string CriticalLevel {
            get {
                return ResourceManager.GetString("CriticalLevel", resourceCulture);
            }
        }
        
        internal static string Crop {
            get {
                return ResourceManager.GetString("Crop", resourceCulture);
            }
        }
        
        internal static string CropTip {
            get {
                return ResourceManager.GetString("CropTip", resourceCulture);
            }
        }
        
        internal static string Csv {
            get {
                return ResourceManager.GetString("Csv", resourceCulture);
            }
        }
        
        internal static string Currency {
            get {
                return ResourceManager.GetString("Currency", resourceCulture);
            }
        }
        
        internal static string CurrencySymbol {
            get {
                return ResourceManager.GetString("CurrencySymbol", resourceCulture);
            }
        }
        
        internal static string CurrentActivity {
            get {
                return ResourceManager.GetString("CurrentActivity", resourceCulture);
            }
        }
        
        internal static string CurrentDocument {
            get {
                return ResourceManager.GetString("CurrentDocument", resourceCulture);
            }
        }
        
        internal static string CurrentForm {
            get {
                return ResourceManager.GetString("CurrentForm", resourceCulture);
            }
        }
        
        internal static string CurrentManagedProjectError {
            get {
                return ResourceManager.GetString("CurrentManagedProjectError", resourceCulture);
            }
        }
        
        internal static string CurrentPosition {
            get {
                return ResourceManager.GetString("CurrentPosition", resourceCulture);
            }
        }
        
        internal static string CurrentProjectError {
            get {
                return ResourceManager.GetString("CurrentProjectError", resourceCulture);
            }
        }
        
        internal static string CurrentServiceError {
            get {
                return ResourceManager.GetString("CurrentServiceError", resourceCulture);
            }
        }
        
        internal static string CurrentUser {
            get {
                return ResourceManager.GetString("CurrentUser", resourceCulture);
            }
        }
        
        internal static string CurrentUserDeleteError {
            get {
                return ResourceManager.GetString("CurrentUserDeleteError", resourceCulture);
            }
        }
        
        internal static string CurrentWindowsUser {
            get {
                return ResourceManager.GetString("CurrentWindowsUser", resourceCulture);
            }
        }
        
        internal static string Custom {
            get {
                return ResourceManager.GetString("Custom", resourceCulture);
            }
        }
        
        internal static string Custom2 {
            get {
                return ResourceManager.GetString("Custom2", resourceCulture);
            }
        }
        
        internal static string CustomCharSet {
            get {
                return ResourceManager.GetString("CustomCharSet", resourceCulture);
            }
        }
        
        internal static string CustomDestination {
            get {
                return ResourceManager.GetString("CustomDestination", resourceCulture);
            }
        }
        
        internal static string CustomDestinationTip {
            get {
                return ResourceManager.GetString("CustomDestinationTip", resourceCulture);
            }
        }
        
        internal static string CustomEnvironment {
            get {
                return ResourceManager.GetString("CustomEnvironment", resourceCulture);
            }
        }
        
        internal static string CustomExposure {
            get {
                return ResourceManager.GetString("CustomExposure", resourceCulture);
            }
        }
        
        internal static string Customize {
            get {
                return ResourceManager.GetString("Customize", resourceCulture);
            }
        }
        
        internal static string CustomScannerSettings {
            get {
                return ResourceManager.GetString("CustomScannerSettings", resourceCulture);
            }
        }
        
        internal static string Cut {
            get {
                return ResourceManager.GetString("Cut", resourceCulture);
            }
        }
        
        internal static string CutTip {
            get {
                return ResourceManager.GetString("CutTip", resourceCulture);
            }
        }
        
        internal static string CutTipTitle {
            get {
                return ResourceManager.GetString("CutTipTitle", resourceCulture);
            }
        }
        
        internal static string DarkMagenta {
            get {
                return ResourceManager.GetString("DarkMagenta", resourceCulture);
            }
        }
        
        internal static string DarkOrange {
            get {
                return ResourceManager.GetString("DarkOrange", resourceCulture);
            }
        }
        
        internal static string Dashboard {
            get {
                return ResourceManager.GetString("Dashboard", resourceCulture);
            }
        }
        
        internal static string Database {
            get {
                return ResourceManager.GetString("Database", resourceCulture);
            }
        }
        
        internal static string Dataflow {
            get {
                return ResourceManager.GetString("Dataflow", resourceCulture);
            }
        }
        
        internal static string DataParentError {
            get {
                return ResourceManager.GetString("DataParentError", resourceCulture);
            }
        }
        
        internal static string DataSource {
            get {
                return ResourceManager.GetString("DataSource", resourceCulture);
            }
        }
        
        internal static string DataSourceCounter {
            get {
                return ResourceManager.GetString("DataSourceCounter", resourceCulture);
            }
        }
        
        internal static string Datasources {
            get {
                return ResourceManager.GetString("Datasources", resourceCulture);
            }
        }
        
        internal static string DataSourceTypeError {
            get {
                return ResourceManager.GetString("DataSourceTypeError", resourceCulture);
            }
        }
        
        internal static string DataStreamError {
            get {
                return ResourceManager.GetString("DataStreamError", resourceCulture);
            }
        }
        
        internal static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }
        
        internal static string DateCreated {
            get {
                return ResourceManager.GetString("DateCreated", resourceCulture);
            }
        }
        
        internal static string DateCreatedSimple {
            get {
                return ResourceManager.GetString("DateCreatedSimple", resourceCulture);
            }
        }
        
        internal static string DateExported {
            get {
                return ResourceManager.GetString("DateExported", resourceCulture);
            }
        }
        
        internal static string DateModif {
            get {
                return ResourceManager.GetString("DateModif", resourceCulture);
            }
        }
        
        internal static string DateModifDot {
            get {
                return ResourceManager.GetString("DateModifDot", resourceCulture);
            }
        }
        
        internal static string DateOfScan {
            get {
                return ResourceManager.GetString("DateOfScan", resourceCulture);
            }
        }
        
        internal static string DatePicker {
            get {
                return ResourceManager.GetString("DatePicker", resourceCulture);
            }
        }
        
        internal static string DatePickerTip {
            get {
                return ResourceManager.GetString("DatePickerTip", resourceCulture);
            }
        }
        
        internal static string Days {
            get {
                return ResourceManager.GetString("Days", resourceCulture);
            }
        }
        
        internal static string DaysAgo {
            get {
                return ResourceManager.GetString("DaysAgo", resourceCulture);
            }
        }
        
        internal static string DebugLevel {
            get {
                return ResourceManager.GetString("DebugLevel", resourceCulture);
            }
        }
        
        internal static string DecimalPlaces {
            get {
                return ResourceManager.GetString("DecimalPlaces", resourceCulture);
            }
        }
        
        internal static string DecimalSeparator {
            get {
                return ResourceManager.GetString("DecimalSeparator", resourceCulture);
            }
        }
        
        internal static string DecompressingFiles {
            get {
                return ResourceManager.GetString("DecompressingFiles", resourceCulture);
            }
        }
        
        internal static string DecreaseArea {
            get {
                return ResourceManager.GetString("DecreaseArea", resourceCulture);
            }
        }
        
        internal static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }
        
        internal static string DefaultBatchType {
            get {
                return ResourceManager.GetString("DefaultBatchType", resourceCulture);
            }
        }
        
        internal static string DefaultDataError {
            get {
                return ResourceManager.GetString("DefaultDataError", resourceCulture);
            }
        }
        
        internal static string DefaultDocumentType {
            get {
                return ResourceManager.GetString("DefaultDocumentType", resourceCulture);
            }
        }
        
        internal static string DefaultExposure {
            get {
                return ResourceManager.GetString("DefaultExposure", resourceCulture);
            }
        }
        
        internal static string DefaultFileNaming {
            get {
                return ResourceManager.GetString("DefaultFileNaming", resourceCulture);
            }
        }
        
        internal static string DefaultFolder {
            get {
                return ResourceManager.GetString("DefaultFolder", resourceCulture);
            }
        }
        
        internal static string DefaultInput {
            get {
                return ResourceManager.GetString("DefaultInput", resourceCulture);
            }
        }
        
        internal static string DefaultThreshold {
            get {
                return ResourceManager.GetString("DefaultThreshold", resourceCulture);
            }
        }
        
        internal static string DefineFieldMapping {
            get {
                return ResourceManager.GetString("DefineFieldMapping", resourceCulture);
            }
        }
        
        internal static string DefinitionPathError {
            get {
                return ResourceManager.GetString("DefinitionPathError", resourceCulture);
            }
        }
        
        internal static string Degree {
            get {
                return ResourceManager.GetString("Degree", resourceCulture);
            }
        }
        
        internal static string DelayInSec {
            get {
                return ResourceManager.GetString("DelayInSec", resourceCulture);
            }
        }
        
        internal static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        internal static string DeleteAfter {
            get {
                return ResourceManager.GetString("DeleteAfter", resourceCulture);
            }
        }
        
        internal static string DeleteAllDocTypes {
            get {
                return ResourceManager.GetString("DeleteAllDocTypes", resourceCulture);
            }
        }
        
        internal static string DeleteAllSettings {
            get {
                return ResourceManager.GetString("DeleteAllSettings", resourceCulture);
            }
        }
        
        internal static string DeleteAllUserShortcuts {
            get {
                return ResourceManager.GetString("DeleteAllUserShortcuts", resourceCulture);
            }
        }
        
        internal static string DeleteBatchOnExport {
            get {
                return ResourceManager.GetString("DeleteBatchOnExport", resourceCulture);
            }
        }
        
        internal static string DeleteBatchType {
            get {
                return ResourceManager.GetString("DeleteBatchType", resourceCulture);
            }
        }
        
        internal static string DeleteBatchTypeTip {
            get {
                return ResourceManager.GetString("DeleteBatchTypeTip", resourceCulture);
            }
        }
        
        internal static string DeleteBlankPages {
            get {
                return ResourceManager.GetString("DeleteBlankPages", resourceCulture);
            }
        }
        
        internal static string DeleteCondition {
            get {
                return ResourceManager.GetString("DeleteCondition", resourceCulture);
            }
        }
        
        internal static string DeleteConditionTip {
            get {
                return ResourceManager.GetString("DeleteConditionTip", resourceCulture);
            }
        }
        
        internal static string Deleted {
            get {
                return ResourceManager.GetString("Deleted", resourceCulture);
            }
        }
        
        internal static string DeleteDataFlow {
            get {
                return ResourceManager.GetString("DeleteDataFlow", resourceCulture);
            }
        }
        
        internal static string DeleteDataSource {
            get {
                return ResourceManager.GetString("DeleteDataSource", resourceCulture);
            }
        }
        
        internal static string DeleteDataSourceTip {
            get {
                return ResourceManager.GetString("DeleteDataSourceTip", resourceCulture);
            }
        }
        
        internal static string DeleteDesignerField {
            get {
                return ResourceManager.GetString("DeleteDesignerField", resourceCulture);
            }
        }
        
        internal static string DeleteDesignerFieldTip {
            get {
                return ResourceManager.GetString("DeleteDesignerFieldTip", resourceCulture);
            }
        }
        
        internal static string DeleteDesignerHint {
            get {
                return ResourceManager.GetString("DeleteDesignerHint", resourceCulture);
            }
        }
        
        internal static string DeleteDesignerHintTip {
            get {
                return ResourceManager.GetString("DeleteDesignerHintTip", resourceCulture);
            }
        }
        
        internal static string DeleteDirError {
            get {
                return ResourceManager.GetString("DeleteDirError", resourceCulture);
            }
        }
        
        internal static string DeleteDocumentType {
            get {
                return ResourceManager.GetString("DeleteDocumentType", resourceCulture);
            }
        }
        
        internal static string DeleteDocumentTypeTip {
            get {
                return ResourceManager.GetString("DeleteDocumentTypeTip", resourceCulture);
            }
        }
        
        internal static string DeleteDot {
            get {
                return ResourceManager.GetString("DeleteDot", resourceCulture);
            }
        }
        
        internal static string DeleteField {
            get {
                return ResourceManager.GetString("DeleteField", resourceCulture);
            }
        }
        
        internal static string DeleteFieldQuestion {
            get {
                return ResourceManager.GetString("DeleteFieldQuestion", resourceCulture);
            }
        }
        
        internal static string DeleteFieldTip {
            get {
                return ResourceManager.GetString("DeleteFieldTip", resourceCulture);
            }
        }
        
        internal static string DeleteFileError {
            get {
                return ResourceManager.GetString("DeleteFileError", resourceCulture);
            }
        }
        
        internal static string DeleteFirstPage {
            get {
                return ResourceManager.GetString("DeleteFirstPage", resourceCulture);
            }
        }
        
        internal static string DeleteFormatString {
            get {
                return ResourceManager.GetString("DeleteFormatString", resourceCulture);
            }
        }
        
        internal static string DeleteLineItem {
            get {
                return ResourceManager.GetString("DeleteLineItem", resourceCulture);
            }
        }
        
        internal static string DeleteLineItemTip {
            get {
                return ResourceManager.GetString("DeleteLineItemTip", resourceCulture);
            }
        }
        
        internal static string DeleteOutput {
            get {
                return ResourceManager.GetString("DeleteOutput", resourceCulture);
            }
        }
        
        internal static string DeleteOutputTip {
            get {
                return ResourceManager.GetString("DeleteOutputTip", resourceCulture);
            }
        }
        
        internal static string DeletePage {
            get {
                return ResourceManager.GetString("DeletePage", resourceCulture);
            }
        }
        
        internal static string DeletePageType {
            get {
                return ResourceManager.GetString("DeletePageType", resourceCulture);
            }
        }
        
        internal static string DeletePageTypeTip {
            get {
                return ResourceManager.GetString("DeletePageTypeTip", resourceCulture);
            }
        }
        
        internal static string DeleteProject {
            get {
                return ResourceManager.GetString("DeleteProject", resourceCulture);
            }
        }
        
        internal static string DeleteProjectTip {
            get {
                return ResourceManager.GetString("DeleteProjectTip", resourceCulture);
            }
        }
        
        internal static string DeleteProvider {
            get {
                return ResourceManager.GetString("DeleteProvider", resourceCulture);
            }
        }
        
        internal static string DeleteProviderTip {
            get {
                return ResourceManager.GetString("DeleteProviderTip", resourceCulture);
            }
        }
        
        internal static string DeleteRecycleBin {
            get {
                return ResourceManager.GetString("DeleteRecycleBin", resourceCulture);
            }
        }
        
        internal static string DeleteSample {
            get {
                return ResourceManager.GetString("DeleteSample", resourceCulture);
            }
        }
        
        internal static string DeleteSampleTip {
            get {
                return ResourceManager.GetString("DeleteSampleTip", resourceCulture);
            }
        }
        
        internal static string DeleteScript {
            get {
                return ResourceManager.GetString("DeleteScript", resourceCulture);
            }
        }
        
        internal static string DeleteScriptTip {
            get {
                return ResourceManager.GetString("DeleteScriptTip", resourceCulture);
            }
        }
        
        internal static string DeleteSelectedEntryTip {
            get {
                return ResourceManager.GetString("DeleteSelectedEntryTip", resourceCulture);
            }
        }
        
        internal static string DeleteSelectedProject {
            get {
                return ResourceManager.GetString("DeleteSelectedProject", resourceCulture);
            }
        }
        
        internal static string DeleteSeparator {
            get {
                return ResourceManager.GetString("DeleteSeparator", resourceCulture);
            }
        }
        
        internal static string DeleteSupplier {
            get {
                return ResourceManager.GetString("DeleteSupplier", resourceCulture);
            }
        }
        
        internal static string DeleteSupplierTip {
            get {
                return ResourceManager.GetString("DeleteSupplierTip", resourceCulture);
            }
        }
        
        internal static string DeleteTip {
            get {
                return ResourceManager.GetString("DeleteTip", resourceCulture);
            }
        }
        
        internal static string DeletingDot {
            get {
                return ResourceManager.GetString("DeletingDot", resourceCulture);
            }
        }
        
        internal static string Delimiter {
            get {
                return ResourceManager.GetString("Delimiter", resourceCulture);
            }
        }
        
        internal static string DelimiterSimple {
            get {
                return ResourceManager.GetString("DelimiterSimple", resourceCulture);
            }
        }
        
        internal static string Delta {
            get {
                return ResourceManager.GetString("Delta", resourceCulture);
            }
        }
        
        internal static string Descending {
            get {
                return ResourceManager.GetString("Descending", resourceCulture);
            }
        }
        
        internal static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        internal static string DescriptionSimple {
            get {
                return ResourceManager.GetString("DescriptionSimple", resourceCulture);
            }
        }
        
        internal static string Designer {
            get {
                return ResourceManager.GetString("Designer", resourceCulture);
            }
        }
        
        internal static string DesignerImportControlError {
            get {
                return ResourceManager.GetString("DesignerImportControlError", resourceCulture);
            }
        }
        
        internal static string DesignerImportError {
            get {
                return ResourceManager.GetString("DesignerImportError", resourceCulture);
            }
        }
        
        internal static string DesignerImportExtractError {
            get {
                return ResourceManager.GetString("DesignerImportExtractError", resourceCulture);
            }
        }
        
        internal static string DesignerTitle {
            get {
                return ResourceManager.GetString("DesignerTitle", resourceCulture);
            }
        }
        
        internal static string Deskew {
            get {
                return ResourceManager.GetString("Deskew", resourceCulture);
            }
        }
        
        internal static string DesktopIcon {
            get {
                return ResourceManager.GetString("DesktopIcon", resourceCulture);
            }
        }
        
        internal static string Despeckle {
            get {
                return ResourceManager.GetString("Despeckle", resourceCulture);
            }
        }
        
        internal static string DestinationDiagnostic {
            get {
                return ResourceManager.GetString("DestinationDiagnostic", resourceCulture);
            }
        }
        
        internal static string Destinations {
            get {
                return ResourceManager.GetString("Destinations", resourceCulture);
            }
        }
        
        internal static string DestinationSettingsMissing {
            get {
                return ResourceManager.GetString("DestinationSettingsMissing", resourceCulture);
            }
        }
        
        internal static string DestinationSimple {
            get {
                return ResourceManager.GetString("DestinationSimple", resourceCulture);
            }
        }
        
        internal static string Detach {
            get {
                return ResourceManager.GetString("Detach", resourceCulture);
            }
        }
        
        internal static string DetachPageMenu {
            get {
                return ResourceManager.GetString("DetachPageMenu", resourceCulture);
            }
        }
        
        internal static string DetachTip {
            get {
                return ResourceManager.GetString("DetachTip", resourceCulture);
            }
        }
        
        internal static string Details {
            get {
                return ResourceManager.GetString("Details", resourceCulture);
            }
        }
        
        internal static string DetailsThumbnail {
            get {
                return ResourceManager.GetString("DetailsThumbnail", resourceCulture);
            }
        }
        
        internal static string DetailsTip {
            get {
                return ResourceManager.GetString("DetailsTip", resourceCulture);
            }
        }
        
        internal static string DetailsView {
            get {
                return ResourceManager.GetString("DetailsView", resourceCulture);
            }
        }
        
        internal static string Detected {
            get {
                return ResourceManager.GetString("Detected", resourceCulture);
            }
        }
        
        internal static string DetectedOffset {
            get {
                return ResourceManager.GetString("DetectedOffset", resourceCulture);
            }
        }
        
        internal static string Detection {
            get {
                return ResourceManager.GetString("Detection", resourceCulture);
            }
        }
        
        internal static string DetectOrientation {
            get {
                return ResourceManager.GetString("DetectOrientation", resourceCulture);
            }
        }
        
        internal static string DigitalScan {
            get {
                return ResourceManager.GetString("DigitalScan", resourceCulture);
            }
        }
        
        internal static string DigitalScanTip {
            get {
                return ResourceManager.GetString("DigitalScanTip", resourceCulture);
            }
        }
        
        internal static string DigitalScanTipTitle {
            get {
                return ResourceManager.GetString("DigitalScanTipTitle", resourceCulture);
            }
        }
        
        internal static string Dilatation {
            get {
                return ResourceManager.GetString("Dilatation", resourceCulture);
            }
        }
        
        internal static string Dilate {
            get {
                return ResourceManager.GetString("Dilate", resourceCulture);
            }
        }
        
        internal static string Dimension {
            get {
                return ResourceManager.GetString("Dimension", resourceCulture);
            }
        }
        
        internal static string Direction {
            get {
                return ResourceManager.GetString("Direction", resourceCulture);
            }
        }
        
        internal static string DisableAchievementsNotifications {
            get {
                return ResourceManager.GetString("DisableAchievementsNotifications", resourceCulture);
            }
        }
        
        internal static string Disabled {
            get {
                return ResourceManager.GetString("Disabled", resourceCulture);
            }
        }
        
        internal static string DisableFrontPanelButtons {
            get {
                return ResourceManager.GetString("DisableFrontPanelButtons", resourceCulture);
            }
        }
        
        internal static string DisableTipsAndTricks {
            get {
                return ResourceManager.GetString("DisableTipsAndTricks", resourceCulture);
            }
        }
        
        internal static string DiscardGraphics {
            get {
                return ResourceManager.GetString("DiscardGraphics", resourceCulture);
            }
        }
        
        internal static string Disconnect {
            get {
                return ResourceManager.GetString("Disconnect", resourceCulture);
            }
        }
        
        internal static string diskCostTexts {
            get {
                return ResourceManager.GetString("diskCostTexts", resourceCulture);
            }
        }
        
        internal static string DiskFull {
            get {
                return ResourceManager.GetString("DiskFull", resourceCulture);
            }
        }
        
        internal static string DiskSpace {
            get {
                return ResourceManager.GetString("DiskSpace", resourceCulture);
            }
        }
        
        internal static string DismissScanningSummaryAfter {
            get {
                return ResourceManager.GetString("DismissScanningSummaryAfter", resourceCulture);
            }
        }
        
        internal static string DismissScanningSummaryAfterSeconds {
            get {
                return ResourceManager.GetString("DismissScanningSummaryAfterSeconds", resourceCulture);
            }
        }
        
        internal static string Display {
            get {
                return ResourceManager.GetString("Display", resourceCulture);
            }
        }
        
        internal static string Displayed {
            get {
                return ResourceManager.GetString("Displayed", resourceCulture);
            }
        }
        
        internal static string DisplayImageViewer {
            get {
                return ResourceManager.GetString("DisplayImageViewer", resourceCulture);
            }
        }
        
        internal static string DisplayPropertiesTip {
            get {
                return ResourceManager.GetString("DisplayPropertiesTip", resourceCulture);
            }
        }
        
        internal static string DisplayScanSummary {
            get {
                return ResourceManager.GetString("DisplayScanSummary", resourceCulture);
            }
        }
        
        internal static string Distance {
            get {
                return ResourceManager.GetString("Distance", resourceCulture);
            }
        }
        
        internal static string DistanceTip {
            get {
                return ResourceManager.GetString("DistanceTip", resourceCulture);
            }
        }
        
        internal static string DistributeHorizontally {
            get {
                return ResourceManager.GetString("DistributeHorizontally", resourceCulture);
            }
        }
        
        internal static string DistributeHorizontallyTip {
            get {
                return ResourceManager.GetString("DistributeHorizontallyTip", resourceCulture);
            }
        }
        
        internal static string DistributeVertically {
            get {
                return ResourceManager.GetString("DistributeVertically", resourceCulture);
            }
        }
        
        internal static string DistributeVerticallyTip {
            get {
                return ResourceManager.GetString("DistributeVerticallyTip", resourceCulture);
            }
        }
        
        internal static string Distribution {
            get {
                return ResourceManager.GetString("Distribution", resourceCulture);
            }
        }
        
        internal static string DistributionTip {
            get {
                return ResourceManager.GetString("DistributionTip", resourceCulture);
            }
        }
        
        internal static string DitherPattern {
            get {
                return ResourceManager.GetString("DitherPattern", resourceCulture);
            }
        }
        
        internal static string DitherRemoval {
            get {
                return ResourceManager.GetString("DitherRemoval", resourceCulture);
            }
        }
        
        internal static string DivideExpr {
            get {
                return ResourceManager.GetString("DivideExpr", resourceCulture);
            }
        }
        
        internal static string DocControlTypeError {
            get {
                return ResourceManager.GetString("DocControlTypeError", resourceCulture);
            }
        }
        
        internal static string DOCFileTypeSettings {
            get {
                return ResourceManager.GetString("DOCFileTypeSettings", resourceCulture);
            }
        }
        
        internal static string DocTypeAssoc {
            get {
                return ResourceManager.GetString("DocTypeAssoc", resourceCulture);
            }
        }
        
        internal static string DocTypesLower {
            get {
                return ResourceManager.GetString("DocTypesLower", resourceCulture);
            }
        }
        
        internal static string Document {
            get {
                return ResourceManager.GetString("Document", resourceCulture);
            }
        }
        
        internal static string document_s_ {
            get {
                return ResourceManager.GetString("document(s)", resourceCulture);
            }
        }
        
        internal static string Documentation {
            get {
                return ResourceManager.GetString("Documentation", resourceCulture);
            }
        }
        
        internal static string DocumentCounter {
            get {
                return ResourceManager.GetString("DocumentCounter", resourceCulture);
            }
        }
        
        internal static string DocumentDefinitionTypeError {
            get {
                return ResourceManager.GetString("DocumentDefinitionTypeError", resourceCulture);
            }
        }
        
        internal static string DocumentExported {
            get {
                return ResourceManager.GetString("DocumentExported", resourceCulture);
            }
        }
        
        internal static string DocumentIdentification {
            get {
                return ResourceManager.GetString("DocumentIdentification", resourceCulture);
            }
        }
        
        internal static string DocumentIndexes {
            get {
                return ResourceManager.GetString("DocumentIndexes", resourceCulture);
            }
        }
        
        internal static string DocumentMenu {
            get {
                return ResourceManager.GetString("DocumentMenu", resourceCulture);
            }
        }
        
        internal static string DocumentMenuTip {
            get {
                return ResourceManager.GetString("DocumentMenuTip", resourceCulture);
            }
        }
        
        internal static string Documents {
            get {
                return ResourceManager.GetString("Documents", resourceCulture);
            }
        }
        
        internal static string DocumentsDot {
            get {
                return ResourceManager.GetString("DocumentsDot", resourceCulture);
            }
        }
        
        internal static string DocumentShortInfo {
            get {
                return ResourceManager.GetString("DocumentShortInfo", resourceCulture);
            }
        }
        
        internal static string DocumentTypeCounter {
            get {
                return ResourceManager.GetString("DocumentTypeCounter", resourceCulture);
            }
        }
        
        internal static string DocumentTypes {
            get {
                return ResourceManager.GetString("DocumentTypes", resourceCulture);
            }
        }
        
        internal static string DocumentView {
            get {
                return ResourceManager.GetString("DocumentView", resourceCulture);
            }
        }
        
        internal static string DocumentViewInsertDividerTip {
            get {
                return ResourceManager.GetString("DocumentViewInsertDividerTip", resourceCulture);
            }
        }
        
        internal static string DocumentViewTip {
            get {
                return ResourceManager.GetString("DocumentViewTip", resourceCulture);
            }
        }
        
        internal static string Domain {
            get {
                return ResourceManager.GetString("Domain", resourceCulture);
            }
        }
        
        internal static string DomainSimple {
            get {
                return ResourceManager.GetString("DomainSimple", resourceCulture);
            }
        }
        
        internal static string Done {
            get {
                return ResourceManager.GetString("Done", resourceCulture);
            }
        }
        
        internal static string DotMatrix {
            get {
                return ResourceManager.GetString("DotMatrix", resourceCulture);
            }
        }
        
        internal static string DotPerInch {
            get {
                return ResourceManager.GetString("DotPerInch", resourceCulture);
            }
        }
        
        internal static string DoubleExpected {
            get {
                return ResourceManager.GetString("DoubleExpected", resourceCulture);
            }
        }
        
        internal static string DoubleExpressionError {
            get {
                return ResourceManager.GetString("DoubleExpressionError", resourceCulture);
            }
        }
        
        internal static string DoubleQuoteError {
            get {
                return ResourceManager.GetString("DoubleQuoteError", resourceCulture);
            }
        }
        
        internal static string Download {
            get {
                return ResourceManager.GetString("Download", resourceCulture);
            }
        }
        
        internal static string DownloadCanceled {
            get {
                return ResourceManager.GetString("DownloadCanceled", resourceCulture);
            }
        }
        
        internal static string Downloading {
            get {
                return ResourceManager.GetString("Downloading", resourceCulture);
            }
        }
        
        internal static string Downscale {
            get {
                return ResourceManager.GetString("Downscale", resourceCulture);
            }
        }
        
        internal static string DoYouWantToSaveChanges {
            get {
                return ResourceManager.GetString("DoYouWantToSaveChanges", resourceCulture);
            }
        }
        
        internal static string DragZone {
            get {
                return ResourceManager.GetString("DragZone", resourceCulture);
            }
        }
        
        internal static string DriverProfile {
            get {
                return ResourceManager.GetString("DriverProfile", resourceCulture);
            }
        }
        
        internal static string DropboxDestination {
            get {
                return ResourceManager.GetString("DropboxDestination", resourceCulture);
            }
        }
        
        internal static string DropShadow {
            get {
                return ResourceManager.GetString("DropShadow", resourceCulture);
            }
        }
        
        internal static string DualScreen {
            get {
                return ResourceManager.GetString("DualScreen", resourceCulture);
            }
        }
        
        internal static string Dummy {
            get {
                return ResourceManager.GetString("Dummy", resourceCulture);
            }
        }
        
        internal static string DummyTip {
            get {
                return ResourceManager.GetString("DummyTip", resourceCulture);
            }
        }
        
        internal static string Duplex {
            get {
                return ResourceManager.GetString("Duplex", resourceCulture);
            }
        }
        
        internal static string DuplexBook {
            get {
                return ResourceManager.GetString("DuplexBook", resourceCulture);
            }
        }
        
        internal static string DuplexTablet {
            get {
                return ResourceManager.GetString("DuplexTablet", resourceCulture);
            }
        }
        
        internal static string DuplicateSelectedTip {
            get {
                return ResourceManager.GetString("DuplicateSelectedTip", resourceCulture);
            }
        }
        
        internal static string E13B {
            get {
                return ResourceManager.GetString("E13B", resourceCulture);
            }
        }
        
        internal static string EarlierMonth {
            get {
                return ResourceManager.GetString("EarlierMonth", resourceCulture);
            }
        }
        
        internal static string EarlierWeek {
            get {
                return ResourceManager.GetString("EarlierWeek", resourceCulture);
            }
        }
        
        internal static string EarlierYear {
            get {
                return ResourceManager.GetString("EarlierYear", resourceCulture);
            }
        }
        
        internal static string EasyDocumentsDestination {
            get {
                return ResourceManager.GetString("EasyDocumentsDestination", resourceCulture);
            }
        }
        
        internal static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        internal static string EditAnchor {
            get {
                return ResourceManager.GetString("EditAnchor", resourceCulture);
            }
        }
        
        internal static string EditCondition {
            get {
                return ResourceManager.GetString("EditCondition", resourceCulture);
            }
        }
        
        internal static string EditConditionTip {
            get {
                return ResourceManager.GetString("EditConditionTip", resourceCulture);
            }
        }
        
        internal static string EditContactProvider {
            get {
                return ResourceManager.GetString("EditContactProvider", resourceCulture);
            }
        }
    }
}
