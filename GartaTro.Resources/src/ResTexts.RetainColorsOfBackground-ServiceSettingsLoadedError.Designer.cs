namespace GartaTro.Resources {
    internal partial class ResTexts {

        internal static string RetainColorsOfBackground {
            get {
                return ResourceManager.GetString("RetainColorsOfBackground", resourceCulture);
            }
        }

        internal static string RetainColorsOfText {
            get {
                return ResourceManager.GetString("RetainColorsOfText", resourceCulture);
            }
        }

        internal static string RetainGraphics {
            get {
                return ResourceManager.GetString("RetainGraphics", resourceCulture);
            }
        }

        internal static string RetainLayout {
            get {
                return ResourceManager.GetString("RetainLayout", resourceCulture);
            }
        }

        internal static string RetainWordAndParagraphFormatting {
            get {
                return ResourceManager.GetString("RetainWordAndParagraphFormatting", resourceCulture);
            }
        }

        internal static string ReusableComponentsTip {
            get {
                return ResourceManager.GetString("ReusableComponentsTip", resourceCulture);
            }
        }

        internal static string Reverse {
            get {
                return ResourceManager.GetString("Reverse", resourceCulture);
            }
        }

        internal static string ReverseTip {
            get {
                return ResourceManager.GetString("ReverseTip", resourceCulture);
            }
        }

        internal static string Reverting {
            get {
                return ResourceManager.GetString("Reverting", resourceCulture);
            }
        }

        internal static string RichTextFormatRTF {
            get {
                return ResourceManager.GetString("RichTextFormatRTF", resourceCulture);
            }
        }

        internal static string Right {
            get {
                return ResourceManager.GetString("Right", resourceCulture);
            }
        }

        internal static string RightAligned {
            get {
                return ResourceManager.GetString("RightAligned", resourceCulture);
            }
        }

        internal static string Rights {
            get {
                return ResourceManager.GetString("Rights", resourceCulture);
            }
        }

        internal static string RightToLeft {
            get {
                return ResourceManager.GetString("RightToLeft", resourceCulture);
            }
        }

        internal static string RootDefined {
            get {
                return ResourceManager.GetString("RootDefined", resourceCulture);
            }
        }

        internal static string RootedDirectoryError {
            get {
                return ResourceManager.GetString("RootedDirectoryError", resourceCulture);
            }
        }

        internal static string RootedParametersError {
            get {
                return ResourceManager.GetString("RootedParametersError", resourceCulture);
            }
        }

        internal static string Rotate {
            get {
                return ResourceManager.GetString("Rotate", resourceCulture);
            }
        }

        internal static string Rotate180 {
            get {
                return ResourceManager.GetString("Rotate180", resourceCulture);
            }
        }

        internal static string Rotate270 {
            get {
                return ResourceManager.GetString("Rotate270", resourceCulture);
            }
        }

        internal static string Rotate90 {
            get {
                return ResourceManager.GetString("Rotate90", resourceCulture);
            }
        }

        internal static string RotatedPages {
            get {
                return ResourceManager.GetString("RotatedPages", resourceCulture);
            }
        }

        internal static string RotateLeft {
            get {
                return ResourceManager.GetString("RotateLeft", resourceCulture);
            }
        }

        internal static string RotateLeftTip {
            get {
                return ResourceManager.GetString("RotateLeftTip", resourceCulture);
            }
        }

        internal static string RotateRight {
            get {
                return ResourceManager.GetString("RotateRight", resourceCulture);
            }
        }

        internal static string RotateRightTip {
            get {
                return ResourceManager.GetString("RotateRightTip", resourceCulture);
            }
        }

        internal static string RowRetrieved {
            get {
                return ResourceManager.GetString("RowRetrieved", resourceCulture);
            }
        }

        internal static string Rows {
            get {
                return ResourceManager.GetString("Rows", resourceCulture);
            }
        }

        internal static string RowSpan {
            get {
                return ResourceManager.GetString("RowSpan", resourceCulture);
            }
        }

        internal static string RoyalBlue {
            get {
                return ResourceManager.GetString("RoyalBlue", resourceCulture);
            }
        }

        internal static string Rtf {
            get {
                return ResourceManager.GetString("Rtf", resourceCulture);
            }
        }

        internal static string RTFFileTypeSettings {
            get {
                return ResourceManager.GetString("RTFFileTypeSettings", resourceCulture);
            }
        }

        internal static string RTFSettings {
            get {
                return ResourceManager.GetString("RTFSettings", resourceCulture);
            }
        }

        internal static string Ruler {
            get {
                return ResourceManager.GetString("Ruler", resourceCulture);
            }
        }

        internal static string RulerTip {
            get {
                return ResourceManager.GetString("RulerTip", resourceCulture);
            }
        }

        internal static string RunAutoActivation {
            get {
                return ResourceManager.GetString("RunAutoActivation", resourceCulture);
            }
        }

        internal static string RunWith {
            get {
                return ResourceManager.GetString("RunWith", resourceCulture);
            }
        }

        internal static string SameHeight {
            get {
                return ResourceManager.GetString("SameHeight", resourceCulture);
            }
        }

        internal static string SameHeightTip {
            get {
                return ResourceManager.GetString("SameHeightTip", resourceCulture);
            }
        }

        internal static string SameWidth {
            get {
                return ResourceManager.GetString("SameWidth", resourceCulture);
            }
        }

        internal static string SameWidthTip {
            get {
                return ResourceManager.GetString("SameWidthTip", resourceCulture);
            }
        }

        internal static string Sample {
            get {
                return ResourceManager.GetString("Sample", resourceCulture);
            }
        }

        internal static string SampleDefine {
            get {
                return ResourceManager.GetString("SampleDefine", resourceCulture);
            }
        }

        internal static string SampleImageExist {
            get {
                return ResourceManager.GetString("SampleImageExist", resourceCulture);
            }
        }

        internal static string SampleImageNotExist {
            get {
                return ResourceManager.GetString("SampleImageNotExist", resourceCulture);
            }
        }

        internal static string SampleMultipleDelete {
            get {
                return ResourceManager.GetString("SampleMultipleDelete", resourceCulture);
            }
        }

        internal static string Samples {
            get {
                return ResourceManager.GetString("Samples", resourceCulture);
            }
        }

        internal static string SamplesCollection {
            get {
                return ResourceManager.GetString("SamplesCollection", resourceCulture);
            }
        }

        internal static string SartStopServices {
            get {
                return ResourceManager.GetString("SartStopServices", resourceCulture);
            }
        }

        internal static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }

        internal static string SaveAs {
            get {
                return ResourceManager.GetString("SaveAs", resourceCulture);
            }
        }

        internal static string SaveChanges {
            get {
                return ResourceManager.GetString("SaveChanges", resourceCulture);
            }
        }

        internal static string SaveChangesTitle {
            get {
                return ResourceManager.GetString("SaveChangesTitle", resourceCulture);
            }
        }

        internal static string SaveConfig {
            get {
                return ResourceManager.GetString("SaveConfig", resourceCulture);
            }
        }

        internal static string SaveContactsProvider {
            get {
                return ResourceManager.GetString("SaveContactsProvider", resourceCulture);
            }
        }

        internal static string SaveEntryReuseTip {
            get {
                return ResourceManager.GetString("SaveEntryReuseTip", resourceCulture);
            }
        }

        internal static string SaveError {
            get {
                return ResourceManager.GetString("SaveError", resourceCulture);
            }
        }

        internal static string SaveFileAs {
            get {
                return ResourceManager.GetString("SaveFileAs", resourceCulture);
            }
        }

        internal static string SaveForm {
            get {
                return ResourceManager.GetString("SaveForm", resourceCulture);
            }
        }

        internal static string SaveImage {
            get {
                return ResourceManager.GetString("SaveImage", resourceCulture);
            }
        }

        internal static string SaveIndexingTemplate {
            get {
                return ResourceManager.GetString("SaveIndexingTemplate", resourceCulture);
            }
        }

        internal static string SaveLog {
            get {
                return ResourceManager.GetString("SaveLog", resourceCulture);
            }
        }

        internal static string SavePageChanges {
            get {
                return ResourceManager.GetString("SavePageChanges", resourceCulture);
            }
        }

        internal static string SaveProjectChanges {
            get {
                return ResourceManager.GetString("SaveProjectChanges", resourceCulture);
            }
        }

        internal static string SaveProjectError {
            get {
                return ResourceManager.GetString("SaveProjectError", resourceCulture);
            }
        }

        internal static string SaveProjectErrorTitle {
            get {
                return ResourceManager.GetString("SaveProjectErrorTitle", resourceCulture);
            }
        }

        internal static string SaveProjectTitle {
            get {
                return ResourceManager.GetString("SaveProjectTitle", resourceCulture);
            }
        }

        internal static string SaveScanProfile {
            get {
                return ResourceManager.GetString("SaveScanProfile", resourceCulture);
            }
        }

        internal static string SaveServicesProvider {
            get {
                return ResourceManager.GetString("SaveServicesProvider", resourceCulture);
            }
        }

        internal static string SaveTemplate {
            get {
                return ResourceManager.GetString("SaveTemplate", resourceCulture);
            }
        }

        internal static string SaveTemplateTip {
            get {
                return ResourceManager.GetString("SaveTemplateTip", resourceCulture);
            }
        }

        internal static string SaveTip {
            get {
                return ResourceManager.GetString("SaveTip", resourceCulture);
            }
        }

        internal static string SaveWorkInstall {
            get {
                return ResourceManager.GetString("SaveWorkInstall", resourceCulture);
            }
        }

        internal static string SaveXml {
            get {
                return ResourceManager.GetString("SaveXml", resourceCulture);
            }
        }

        internal static string SaveZones {
            get {
                return ResourceManager.GetString("SaveZones", resourceCulture);
            }
        }

        internal static string Saving {
            get {
                return ResourceManager.GetString("Saving", resourceCulture);
            }
        }

        internal static string Scan {
            get {
                return ResourceManager.GetString("Scan", resourceCulture);
            }
        }

        internal static string ScanAdditionalPages {
            get {
                return ResourceManager.GetString("ScanAdditionalPages", resourceCulture);
            }
        }

        internal static string ScanBothSides {
            get {
                return ResourceManager.GetString("ScanBothSides", resourceCulture);
            }
        }

        internal static string ScanButton {
            get {
                return ResourceManager.GetString("ScanButton", resourceCulture);
            }
        }

        internal static string ScanDate {
            get {
                return ResourceManager.GetString("ScanDate", resourceCulture);
            }
        }

        internal static string ScanFile {
            get {
                return ResourceManager.GetString("ScanFile", resourceCulture);
            }
        }

        internal static string ScanFromFolder {
            get {
                return ResourceManager.GetString("ScanFromFolder", resourceCulture);
            }
        }

        internal static string ScanFromWatchedFolder {
            get {
                return ResourceManager.GetString("ScanFromWatchedFolder", resourceCulture);
            }
        }

        internal static string ScanMore {
            get {
                return ResourceManager.GetString("ScanMore", resourceCulture);
            }
        }

        internal static string ScanMoreTip {
            get {
                return ResourceManager.GetString("ScanMoreTip", resourceCulture);
            }
        }

        internal static string Scanner {
            get {
                return ResourceManager.GetString("Scanner", resourceCulture);
            }
        }

        internal static string ScannerButtonSettings {
            get {
                return ResourceManager.GetString("ScannerButtonSettings", resourceCulture);
            }
        }

        internal static string ScannerButtonSettings0 {
            get {
                return ResourceManager.GetString("ScannerButtonSettings0", resourceCulture);
            }
        }

        internal static string ScannerButtonSettingsDesc {
            get {
                return ResourceManager.GetString("ScannerButtonSettingsDesc", resourceCulture);
            }
        }

        internal static string ScannerButtonSettingsTitle {
            get {
                return ResourceManager.GetString("ScannerButtonSettingsTitle", resourceCulture);
            }
        }

        internal static string ScannerError {
            get {
                return ResourceManager.GetString("ScannerError", resourceCulture);
            }
        }

        internal static string ScannerName {
            get {
                return ResourceManager.GetString("ScannerName", resourceCulture);
            }
        }

        internal static string ScannerNameSimple {
            get {
                return ResourceManager.GetString("ScannerNameSimple", resourceCulture);
            }
        }

        internal static string ScannerNotConnected {
            get {
                return ResourceManager.GetString("ScannerNotConnected", resourceCulture);
            }
        }

        internal static string ScannerNotInitialized {
            get {
                return ResourceManager.GetString("ScannerNotInitialized", resourceCulture);
            }
        }

        internal static string ScannerPausing {
            get {
                return ResourceManager.GetString("ScannerPausing", resourceCulture);
            }
        }

        internal static string ScannerPlugin {
            get {
                return ResourceManager.GetString("ScannerPlugin", resourceCulture);
            }
        }

        internal static string ScannerSelection {
            get {
                return ResourceManager.GetString("ScannerSelection", resourceCulture);
            }
        }

        internal static string ScannerSelectionDesc {
            get {
                return ResourceManager.GetString("ScannerSelectionDesc", resourceCulture);
            }
        }

        internal static string ScannerSettings {
            get {
                return ResourceManager.GetString("ScannerSettings", resourceCulture);
            }
        }

        internal static string ScannerSettings0 {
            get {
                return ResourceManager.GetString("ScannerSettings0", resourceCulture);
            }
        }

        internal static string ScannerSettingsTip {
            get {
                return ResourceManager.GetString("ScannerSettingsTip", resourceCulture);
            }
        }

        internal static string ScannerSettingsTipTitle {
            get {
                return ResourceManager.GetString("ScannerSettingsTipTitle", resourceCulture);
            }
        }

        internal static string ScannerSimulation {
            get {
                return ResourceManager.GetString("ScannerSimulation", resourceCulture);
            }
        }

        internal static string Scanning {
            get {
                return ResourceManager.GetString("Scanning", resourceCulture);
            }
        }

        internal static string ScanningSide {
            get {
                return ResourceManager.GetString("ScanningSide", resourceCulture);
            }
        }

        internal static string ScanningSimple {
            get {
                return ResourceManager.GetString("ScanningSimple", resourceCulture);
            }
        }

        internal static string ScanningSummary {
            get {
                return ResourceManager.GetString("ScanningSummary", resourceCulture);
            }
        }

        internal static string ScanningWith {
            get {
                return ResourceManager.GetString("ScanningWith", resourceCulture);
            }
        }

        internal static string ScanOneSide {
            get {
                return ResourceManager.GetString("ScanOneSide", resourceCulture);
            }
        }

        internal static string ScanPageSide {
            get {
                return ResourceManager.GetString("ScanPageSide", resourceCulture);
            }
        }

        internal static string ScanSearchResults {
            get {
                return ResourceManager.GetString("ScanSearchResults", resourceCulture);
            }
        }

        internal static string ScanSession {
            get {
                return ResourceManager.GetString("ScanSession", resourceCulture);
            }
        }

        internal static string ScanSettings {
            get {
                return ResourceManager.GetString("ScanSettings", resourceCulture);
            }
        }

        internal static string ScanShortcut {
            get {
                return ResourceManager.GetString("ScanShortcut", resourceCulture);
            }
        }

        internal static string ScanShortcuts {
            get {
                return ResourceManager.GetString("ScanShortcuts", resourceCulture);
            }
        }

        internal static string ScanShortcutSettings {
            get {
                return ResourceManager.GetString("ScanShortcutSettings", resourceCulture);
            }
        }

        internal static string ScanShortcutsTip {
            get {
                return ResourceManager.GetString("ScanShortcutsTip", resourceCulture);
            }
        }

        internal static string ScanShortcutsTipTitle {
            get {
                return ResourceManager.GetString("ScanShortcutsTipTitle", resourceCulture);
            }
        }

        internal static string ScanShortcutTitle {
            get {
                return ResourceManager.GetString("ScanShortcutTitle", resourceCulture);
            }
        }

        internal static string ScanSummaryTitle {
            get {
                return ResourceManager.GetString("ScanSummaryTitle", resourceCulture);
            }
        }

        internal static string ScanTip {
            get {
                return ResourceManager.GetString("ScanTip", resourceCulture);
            }
        }

        internal static string ScanTipTitle {
            get {
                return ResourceManager.GetString("ScanTipTitle", resourceCulture);
            }
        }

        internal static string ScanTo {
            get {
                return ResourceManager.GetString("ScanTo", resourceCulture);
            }
        }

        internal static string ScanType {
            get {
                return ResourceManager.GetString("ScanType", resourceCulture);
            }
        }

        internal static string ScoreFract {
            get {
                return ResourceManager.GetString("ScoreFract", resourceCulture);
            }
        }

        internal static string Screen {
            get {
                return ResourceManager.GetString("Screen", resourceCulture);
            }
        }

        internal static string Script {
            get {
                return ResourceManager.GetString("Script", resourceCulture);
            }
        }

        internal static string ScriptFiles {
            get {
                return ResourceManager.GetString("ScriptFiles", resourceCulture);
            }
        }

        internal static string Scripts {
            get {
                return ResourceManager.GetString("Scripts", resourceCulture);
            }
        }

        internal static string ScriptTypeTypeError {
            get {
                return ResourceManager.GetString("ScriptTypeTypeError", resourceCulture);
            }
        }

        internal static string ScrollBars {
            get {
                return ResourceManager.GetString("ScrollBars", resourceCulture);
            }
        }

        internal static string Sealed {
            get {
                return ResourceManager.GetString("Sealed", resourceCulture);
            }
        }

        internal static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }

        internal static string SearchablePDFToFolder {
            get {
                return ResourceManager.GetString("SearchablePDFToFolder", resourceCulture);
            }
        }

        internal static string SearchablePDFToFolderDescription {
            get {
                return ResourceManager.GetString("SearchablePDFToFolderDescription", resourceCulture);
            }
        }

        internal static string SearchablePDFToGoogleDrive {
            get {
                return ResourceManager.GetString("SearchablePDFToGoogleDrive", resourceCulture);
            }
        }

        internal static string SearchablePDFToGoogleDriveDescription {
            get {
                return ResourceManager.GetString("SearchablePDFToGoogleDriveDescription", resourceCulture);
            }
        }

        internal static string SearchArea {
            get {
                return ResourceManager.GetString("SearchArea", resourceCulture);
            }
        }

        internal static string SearchAreaDefined {
            get {
                return ResourceManager.GetString("SearchAreaDefined", resourceCulture);
            }
        }

        internal static string SearchAreaHintDescr {
            get {
                return ResourceManager.GetString("SearchAreaHintDescr", resourceCulture);
            }
        }

        internal static string SearchCriteria {
            get {
                return ResourceManager.GetString("SearchCriteria", resourceCulture);
            }
        }

        internal static string SearchFxFormTip {
            get {
                return ResourceManager.GetString("SearchFxFormTip", resourceCulture);
            }
        }

        internal static string SearchOnPage {
            get {
                return ResourceManager.GetString("SearchOnPage", resourceCulture);
            }
        }

        internal static string SearchResultsCount {
            get {
                return ResourceManager.GetString("SearchResultsCount", resourceCulture);
            }
        }

        internal static string SearchResultsListTip {
            get {
                return ResourceManager.GetString("SearchResultsListTip", resourceCulture);
            }
        }

        internal static string SearchText {
            get {
                return ResourceManager.GetString("SearchText", resourceCulture);
            }
        }

        internal static string SearchTip {
            get {
                return ResourceManager.GetString("SearchTip", resourceCulture);
            }
        }

        internal static string SecondsAgo {
            get {
                return ResourceManager.GetString("SecondsAgo", resourceCulture);
            }
        }

        internal static string Security {
            get {
                return ResourceManager.GetString("Security", resourceCulture);
            }
        }

        internal static string SegmentationMode {
            get {
                return ResourceManager.GetString("SegmentationMode", resourceCulture);
            }
        }

        internal static string Select {
            get {
                return ResourceManager.GetString("Select", resourceCulture);
            }
        }

        internal static string SelectAGroup {
            get {
                return ResourceManager.GetString("SelectAGroup", resourceCulture);
            }
        }

        internal static string SelectAll {
            get {
                return ResourceManager.GetString("SelectAll", resourceCulture);
            }
        }

        internal static string SelectAllMenu {
            get {
                return ResourceManager.GetString("SelectAllMenu", resourceCulture);
            }
        }

        internal static string SelectAllTip {
            get {
                return ResourceManager.GetString("SelectAllTip", resourceCulture);
            }
        }

        internal static string SelectArea {
            get {
                return ResourceManager.GetString("SelectArea", resourceCulture);
            }
        }

        internal static string SelectAreaTip {
            get {
                return ResourceManager.GetString("SelectAreaTip", resourceCulture);
            }
        }

        internal static string SelectAuthGroup {
            get {
                return ResourceManager.GetString("SelectAuthGroup", resourceCulture);
            }
        }

        internal static string SelectBackupFolder {
            get {
                return ResourceManager.GetString("SelectBackupFolder", resourceCulture);
            }
        }

        internal static string SelectBcrTypes {
            get {
                return ResourceManager.GetString("SelectBcrTypes", resourceCulture);
            }
        }

        internal static string SelectConfig {
            get {
                return ResourceManager.GetString("SelectConfig", resourceCulture);
            }
        }

        internal static string SelectDatabase {
            get {
                return ResourceManager.GetString("SelectDatabase", resourceCulture);
            }
        }

        internal static string SelectDataSource {
            get {
                return ResourceManager.GetString("SelectDataSource", resourceCulture);
            }
        }

        internal static string SelectDestination {
            get {
                return ResourceManager.GetString("SelectDestination", resourceCulture);
            }
        }

        internal static string SelectDocument {
            get {
                return ResourceManager.GetString("SelectDocument", resourceCulture);
            }
        }

        internal static string SelectDocumentTypes {
            get {
                return ResourceManager.GetString("SelectDocumentTypes", resourceCulture);
            }
        }

        internal static string SelectedItemCount {
            get {
                return ResourceManager.GetString("SelectedItemCount", resourceCulture);
            }
        }

        internal static string SelectedPermissions {
            get {
                return ResourceManager.GetString("SelectedPermissions", resourceCulture);
            }
        }

        internal static string SelectExportDirectory {
            get {
                return ResourceManager.GetString("SelectExportDirectory", resourceCulture);
            }
        }

        internal static string SelectExportFolder {
            get {
                return ResourceManager.GetString("SelectExportFolder", resourceCulture);
            }
        }

        internal static string SelectExternal {
            get {
                return ResourceManager.GetString("SelectExternal", resourceCulture);
            }
        }

        internal static string SelectField {
            get {
                return ResourceManager.GetString("SelectField", resourceCulture);
            }
        }

        internal static string SelectFile {
            get {
                return ResourceManager.GetString("SelectFile", resourceCulture);
            }
        }

        internal static string SelectFilter {
            get {
                return ResourceManager.GetString("SelectFilter", resourceCulture);
            }
        }

        internal static string SelectFilterSimple {
            get {
                return ResourceManager.GetString("SelectFilterSimple", resourceCulture);
            }
        }

        internal static string SelectFolder {
            get {
                return ResourceManager.GetString("SelectFolder", resourceCulture);
            }
        }

        internal static string SelectGroup {
            get {
                return ResourceManager.GetString("SelectGroup", resourceCulture);
            }
        }

        internal static string SelectGroupSimple {
            get {
                return ResourceManager.GetString("SelectGroupSimple", resourceCulture);
            }
        }

        internal static string SelectHintPageLocation {
            get {
                return ResourceManager.GetString("SelectHintPageLocation", resourceCulture);
            }
        }

        internal static string SelectIcon {
            get {
                return ResourceManager.GetString("SelectIcon", resourceCulture);
            }
        }

        internal static string SelectIconTip {
            get {
                return ResourceManager.GetString("SelectIconTip", resourceCulture);
            }
        }

        internal static string SelectImages {
            get {
                return ResourceManager.GetString("SelectImages", resourceCulture);
            }
        }

        internal static string SelectInput {
            get {
                return ResourceManager.GetString("SelectInput", resourceCulture);
            }
        }

        internal static string SelectInputFiles {
            get {
                return ResourceManager.GetString("SelectInputFiles", resourceCulture);
            }
        }

        internal static string SelectInputFolder {
            get {
                return ResourceManager.GetString("SelectInputFolder", resourceCulture);
            }
        }

        internal static string selectInstallFolderTexts {
            get {
                return ResourceManager.GetString("selectInstallFolderTexts", resourceCulture);
            }
        }

        internal static string Selection {
            get {
                return ResourceManager.GetString("Selection", resourceCulture);
            }
        }

        internal static string SelectItem {
            get {
                return ResourceManager.GetString("SelectItem", resourceCulture);
            }
        }

        internal static string SelectLibrary {
            get {
                return ResourceManager.GetString("SelectLibrary", resourceCulture);
            }
        }

        internal static string SelectLocation {
            get {
                return ResourceManager.GetString("SelectLocation", resourceCulture);
            }
        }

        internal static string SelectModule {
            get {
                return ResourceManager.GetString("SelectModule", resourceCulture);
            }
        }

        internal static string SelectNewFilename {
            get {
                return ResourceManager.GetString("SelectNewFilename", resourceCulture);
            }
        }

        internal static string SelectObjectClass {
            get {
                return ResourceManager.GetString("SelectObjectClass", resourceCulture);
            }
        }

        internal static string SelectObjectType {
            get {
                return ResourceManager.GetString("SelectObjectType", resourceCulture);
            }
        }

        internal static string SelectOcrLanguage {
            get {
                return ResourceManager.GetString("SelectOcrLanguage", resourceCulture);
            }
        }

        internal static string SelectOperator {
            get {
                return ResourceManager.GetString("SelectOperator", resourceCulture);
            }
        }

        internal static string SelectParagraph {
            get {
                return ResourceManager.GetString("SelectParagraph", resourceCulture);
            }
        }

        internal static string SelectParagraphTip {
            get {
                return ResourceManager.GetString("SelectParagraphTip", resourceCulture);
            }
        }

        internal static string SelectPatchCodeType {
            get {
                return ResourceManager.GetString("SelectPatchCodeType", resourceCulture);
            }
        }

        internal static string SelectRecipient {
            get {
                return ResourceManager.GetString("SelectRecipient", resourceCulture);
            }
        }

        internal static string SelectSampleImage {
            get {
                return ResourceManager.GetString("SelectSampleImage", resourceCulture);
            }
        }

        internal static string SelectScanner {
            get {
                return ResourceManager.GetString("SelectScanner", resourceCulture);
            }
        }

        internal static string SelectScript {
            get {
                return ResourceManager.GetString("SelectScript", resourceCulture);
            }
        }

        internal static string SelectSupplier {
            get {
                return ResourceManager.GetString("SelectSupplier", resourceCulture);
            }
        }

        internal static string SelectSupplierTip {
            get {
                return ResourceManager.GetString("SelectSupplierTip", resourceCulture);
            }
        }

        internal static string SelectTextFile {
            get {
                return ResourceManager.GetString("SelectTextFile", resourceCulture);
            }
        }

        internal static string SelectTreeItem {
            get {
                return ResourceManager.GetString("SelectTreeItem", resourceCulture);
            }
        }

        internal static string SelectTreeToAdd {
            get {
                return ResourceManager.GetString("SelectTreeToAdd", resourceCulture);
            }
        }

        internal static string SelectUser {
            get {
                return ResourceManager.GetString("SelectUser", resourceCulture);
            }
        }

        internal static string SelectValue {
            get {
                return ResourceManager.GetString("SelectValue", resourceCulture);
            }
        }

        internal static string SelectValueSimple {
            get {
                return ResourceManager.GetString("SelectValueSimple", resourceCulture);
            }
        }

        internal static string SelectVar {
            get {
                return ResourceManager.GetString("SelectVar", resourceCulture);
            }
        }

        internal static string SelectVarParam {
            get {
                return ResourceManager.GetString("SelectVarParam", resourceCulture);
            }
        }

        internal static string SelectVault {
            get {
                return ResourceManager.GetString("SelectVault", resourceCulture);
            }
        }

        internal static string SelectZoneType {
            get {
                return ResourceManager.GetString("SelectZoneType", resourceCulture);
            }
        }

        internal static string SendBackward {
            get {
                return ResourceManager.GetString("SendBackward", resourceCulture);
            }
        }

        internal static string SendBackwardTip {
            get {
                return ResourceManager.GetString("SendBackwardTip", resourceCulture);
            }
        }

        internal static string SendingPage {
            get {
                return ResourceManager.GetString("SendingPage", resourceCulture);
            }
        }

        internal static string SendingPagesToDestinations {
            get {
                return ResourceManager.GetString("SendingPagesToDestinations", resourceCulture);
            }
        }

        internal static string SendMessage {
            get {
                return ResourceManager.GetString("SendMessage", resourceCulture);
            }
        }

        internal static string SendTo {
            get {
                return ResourceManager.GetString("SendTo", resourceCulture);
            }
        }

        internal static string SendToBack {
            get {
                return ResourceManager.GetString("SendToBack", resourceCulture);
            }
        }

        internal static string SendToBackTip {
            get {
                return ResourceManager.GetString("SendToBackTip", resourceCulture);
            }
        }

        internal static string SendToNotepad {
            get {
                return ResourceManager.GetString("SendToNotepad", resourceCulture);
            }
        }

        internal static string SendToTip {
            get {
                return ResourceManager.GetString("SendToTip", resourceCulture);
            }
        }

        internal static string SendToViewerTip {
            get {
                return ResourceManager.GetString("SendToViewerTip", resourceCulture);
            }
        }

        internal static string Sensibility {
            get {
                return ResourceManager.GetString("Sensibility", resourceCulture);
            }
        }

        internal static string Separate {
            get {
                return ResourceManager.GetString("Separate", resourceCulture);
            }
        }

        internal static string SeparateTip {
            get {
                return ResourceManager.GetString("SeparateTip", resourceCulture);
            }
        }

        internal static string Separation {
            get {
                return ResourceManager.GetString("Separation", resourceCulture);
            }
        }

        internal static string Separator {
            get {
                return ResourceManager.GetString("Separator", resourceCulture);
            }
        }

        internal static string SerialNumber {
            get {
                return ResourceManager.GetString("SerialNumber", resourceCulture);
            }
        }

        internal static string Server {
            get {
                return ResourceManager.GetString("Server", resourceCulture);
            }
        }

        internal static string ServerExistError {
            get {
                return ResourceManager.GetString("ServerExistError", resourceCulture);
            }
        }

        internal static string ServerNameExistError {
            get {
                return ResourceManager.GetString("ServerNameExistError", resourceCulture);
            }
        }

        internal static string ServerNullError {
            get {
                return ResourceManager.GetString("ServerNullError", resourceCulture);
            }
        }

        internal static string ServerSimple {
            get {
                return ResourceManager.GetString("ServerSimple", resourceCulture);
            }
        }

        internal static string Service {
            get {
                return ResourceManager.GetString("Service", resourceCulture);
            }
        }

        internal static string ServiceLogging {
            get {
                return ResourceManager.GetString("ServiceLogging", resourceCulture);
            }
        }

        internal static string ServiceNotFoundError {
            get {
                return ResourceManager.GetString("ServiceNotFoundError", resourceCulture);
            }
        }

        internal static string ServiceNotFoundManagedProjectError {
            get {
                return ResourceManager.GetString("ServiceNotFoundManagedProjectError", resourceCulture);
            }
        }

        internal static string ServiceRunningError {
            get {
                return ResourceManager.GetString("ServiceRunningError", resourceCulture);
            }
        }

        internal static string Services {
            get {
                return ResourceManager.GetString("Services", resourceCulture);
            }
        }

        internal static string ServiceSettingsFileError {
            get {
                return ResourceManager.GetString("ServiceSettingsFileError", resourceCulture);
            }
        }

        internal static string ServiceSettingsLoadedError {
            get {
                return ResourceManager.GetString("ServiceSettingsLoadedError", resourceCulture);
            }
        }
    }
}
