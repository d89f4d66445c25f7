namespace GartaTro.Resources {
    internal partial class ResTexts {
        
        internal static string EditDef {
            get {
                return ResourceManager.GetString("EditDef", resourceCulture);
            }
        }
        
        internal static string EditDocTypeDef {
            get {
                return ResourceManager.GetString("EditDocTypeDef", resourceCulture);
            }
        }
        
        internal static string EditDocumentPassword {
            get {
                return ResourceManager.GetString("EditDocumentPassword", resourceCulture);
            }
        }
        
        internal static string EditField {
            get {
                return ResourceManager.GetString("EditField", resourceCulture);
            }
        }
        
        internal static string EditFieldsQuestion {
            get {
                return ResourceManager.GetString("EditFieldsQuestion", resourceCulture);
            }
        }
        
        internal static string EditFormat {
            get {
                return ResourceManager.GetString("EditFormat", resourceCulture);
            }
        }
        
        internal static string EditFormatTip {
            get {
                return ResourceManager.GetString("EditFormatTip", resourceCulture);
            }
        }
        
        internal static string EditImage {
            get {
                return ResourceManager.GetString("EditImage", resourceCulture);
            }
        }
        
        internal static string EditImageProcessing {
            get {
                return ResourceManager.GetString("EditImageProcessing", resourceCulture);
            }
        }
        
        internal static string EditImageTip {
            get {
                return ResourceManager.GetString("EditImageTip", resourceCulture);
            }
        }
        
        internal static string EditInvoice {
            get {
                return ResourceManager.GetString("EditInvoice", resourceCulture);
            }
        }
        
        internal static string EditionMode {
            get {
                return ResourceManager.GetString("EditionMode", resourceCulture);
            }
        }
        
        internal static string EditLayer {
            get {
                return ResourceManager.GetString("EditLayer", resourceCulture);
            }
        }
        
        internal static string EditLinkedTip {
            get {
                return ResourceManager.GetString("EditLinkedTip", resourceCulture);
            }
        }
        
        internal static string EditMailServiceProvider {
            get {
                return ResourceManager.GetString("EditMailServiceProvider", resourceCulture);
            }
        }
        
        internal static string EditNaming {
            get {
                return ResourceManager.GetString("EditNaming", resourceCulture);
            }
        }
        
        internal static string EditNamingTip {
            get {
                return ResourceManager.GetString("EditNamingTip", resourceCulture);
            }
        }
        
        internal static string EditPermission {
            get {
                return ResourceManager.GetString("EditPermission", resourceCulture);
            }
        }
        
        internal static string EditPermissionNameDesc {
            get {
                return ResourceManager.GetString("EditPermissionNameDesc", resourceCulture);
            }
        }
        
        internal static string EditPermissions {
            get {
                return ResourceManager.GetString("EditPermissions", resourceCulture);
            }
        }
        
        internal static string EditProjDef {
            get {
                return ResourceManager.GetString("EditProjDef", resourceCulture);
            }
        }
        
        internal static string EditProject {
            get {
                return ResourceManager.GetString("EditProject", resourceCulture);
            }
        }
        
        internal static string EditProjectTip {
            get {
                return ResourceManager.GetString("EditProjectTip", resourceCulture);
            }
        }
        
        internal static string EditProvider {
            get {
                return ResourceManager.GetString("EditProvider", resourceCulture);
            }
        }
        
        internal static string EditProviderTip {
            get {
                return ResourceManager.GetString("EditProviderTip", resourceCulture);
            }
        }
        
        internal static string EditScript {
            get {
                return ResourceManager.GetString("EditScript", resourceCulture);
            }
        }
        
        internal static string EditScriptTip {
            get {
                return ResourceManager.GetString("EditScriptTip", resourceCulture);
            }
        }
        
        internal static string EditSelectedItem {
            get {
                return ResourceManager.GetString("EditSelectedItem", resourceCulture);
            }
        }
        
        internal static string EditServer {
            get {
                return ResourceManager.GetString("EditServer", resourceCulture);
            }
        }
        
        internal static string EditServerName {
            get {
                return ResourceManager.GetString("EditServerName", resourceCulture);
            }
        }
        
        internal static string EditSettings {
            get {
                return ResourceManager.GetString("EditSettings", resourceCulture);
            }
        }
        
        internal static string EditSettingsTip {
            get {
                return ResourceManager.GetString("EditSettingsTip", resourceCulture);
            }
        }
        
        internal static string EditShortcutTip {
            get {
                return ResourceManager.GetString("EditShortcutTip", resourceCulture);
            }
        }
        
        internal static string EditStack {
            get {
                return ResourceManager.GetString("EditStack", resourceCulture);
            }
        }
        
        internal static string EditSupplier {
            get {
                return ResourceManager.GetString("EditSupplier", resourceCulture);
            }
        }
        
        internal static string EditSupplierHints {
            get {
                return ResourceManager.GetString("EditSupplierHints", resourceCulture);
            }
        }
        
        internal static string EditSupplierTip {
            get {
                return ResourceManager.GetString("EditSupplierTip", resourceCulture);
            }
        }
        
        internal static string EditSupplierTitle {
            get {
                return ResourceManager.GetString("EditSupplierTitle", resourceCulture);
            }
        }
        
        internal static string EditTypesDef {
            get {
                return ResourceManager.GetString("EditTypesDef", resourceCulture);
            }
        }
        
        internal static string EditUp {
            get {
                return ResourceManager.GetString("EditUp", resourceCulture);
            }
        }
        
        internal static string EditZoneProperties {
            get {
                return ResourceManager.GetString("EditZoneProperties", resourceCulture);
            }
        }
        
        internal static string ElementStateNotSet {
            get {
                return ResourceManager.GetString("ElementStateNotSet", resourceCulture);
            }
        }
        
        internal static string EliminateCounterForSingeDocument {
            get {
                return ResourceManager.GetString("EliminateCounterForSingeDocument", resourceCulture);
            }
        }
        
        internal static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }
        
        internal static string EmailCC {
            get {
                return ResourceManager.GetString("EmailCC", resourceCulture);
            }
        }
        
        internal static string EmailCCSimple {
            get {
                return ResourceManager.GetString("EmailCCSimple", resourceCulture);
            }
        }
        
        internal static string EmailCCTip {
            get {
                return ResourceManager.GetString("EmailCCTip", resourceCulture);
            }
        }
        
        internal static string eMailDestination {
            get {
                return ResourceManager.GetString("eMailDestination", resourceCulture);
            }
        }
        
        internal static string eMailDestinationTip {
            get {
                return ResourceManager.GetString("eMailDestinationTip", resourceCulture);
            }
        }
        
        internal static string EmailOnBatchError {
            get {
                return ResourceManager.GetString("EmailOnBatchError", resourceCulture);
            }
        }
        
        internal static string EmailOnError {
            get {
                return ResourceManager.GetString("EmailOnError", resourceCulture);
            }
        }
        
        internal static string EmailProtocol {
            get {
                return ResourceManager.GetString("EmailProtocol", resourceCulture);
            }
        }
        
        internal static string EmailScanSummary {
            get {
                return ResourceManager.GetString("EmailScanSummary", resourceCulture);
            }
        }
        
        internal static string EmailSendTest {
            get {
                return ResourceManager.GetString("EmailSendTest", resourceCulture);
            }
        }
        
        internal static string EmailSentSuccessfully0 {
            get {
                return ResourceManager.GetString("EmailSentSuccessfully0", resourceCulture);
            }
        }
        
        internal static string EmailTo {
            get {
                return ResourceManager.GetString("EmailTo", resourceCulture);
            }
        }
        
        internal static string EmailToSimple {
            get {
                return ResourceManager.GetString("EmailToSimple", resourceCulture);
            }
        }
        
        internal static string EmailToTip {
            get {
                return ResourceManager.GetString("EmailToTip", resourceCulture);
            }
        }
        
        internal static string EmbedFonts {
            get {
                return ResourceManager.GetString("EmbedFonts", resourceCulture);
            }
        }
        
        internal static string EmptyBackDirError {
            get {
                return ResourceManager.GetString("EmptyBackDirError", resourceCulture);
            }
        }
        
        internal static string EnableCopy {
            get {
                return ResourceManager.GetString("EnableCopy", resourceCulture);
            }
        }
        
        internal static string Enabled {
            get {
                return ResourceManager.GetString("Enabled", resourceCulture);
            }
        }
        
        internal static string EnableFingerprint {
            get {
                return ResourceManager.GetString("EnableFingerprint", resourceCulture);
            }
        }
        
        internal static string EnablePassword {
            get {
                return ResourceManager.GetString("EnablePassword", resourceCulture);
            }
        }
        
        internal static string EnableText {
            get {
                return ResourceManager.GetString("EnableText", resourceCulture);
            }
        }
        
        internal static string EnableTray {
            get {
                return ResourceManager.GetString("EnableTray", resourceCulture);
            }
        }
        
        internal static string Encoding {
            get {
                return ResourceManager.GetString("Encoding", resourceCulture);
            }
        }
        
        internal static string EncounteredError {
            get {
                return ResourceManager.GetString("EncounteredError", resourceCulture);
            }
        }
        
        internal static string End {
            get {
                return ResourceManager.GetString("End", resourceCulture);
            }
        }
        
        internal static string Ended {
            get {
                return ResourceManager.GetString("Ended", resourceCulture);
            }
        }
        
        internal static string EndWith {
            get {
                return ResourceManager.GetString("EndWith", resourceCulture);
            }
        }
        
        internal static string EnhanceImage {
            get {
                return ResourceManager.GetString("EnhanceImage", resourceCulture);
            }
        }
        
        internal static string EnhanceImageTip {
            get {
                return ResourceManager.GetString("EnhanceImageTip", resourceCulture);
            }
        }
        
        internal static string EnterAnchorProp {
            get {
                return ResourceManager.GetString("EnterAnchorProp", resourceCulture);
            }
        }
        
        internal static string EnterCredentials {
            get {
                return ResourceManager.GetString("EnterCredentials", resourceCulture);
            }
        }
        
        internal static string EnterDescription {
            get {
                return ResourceManager.GetString("EnterDescription", resourceCulture);
            }
        }
        
        internal static string EnterDocTypeProp {
            get {
                return ResourceManager.GetString("EnterDocTypeProp", resourceCulture);
            }
        }
        
        internal static string EnterInvoiceProp {
            get {
                return ResourceManager.GetString("EnterInvoiceProp", resourceCulture);
            }
        }
        
        internal static string EnterName {
            get {
                return ResourceManager.GetString("EnterName", resourceCulture);
            }
        }
        
        internal static string EnterRefText {
            get {
                return ResourceManager.GetString("EnterRefText", resourceCulture);
            }
        }
        
        internal static string EnterTypeName {
            get {
                return ResourceManager.GetString("EnterTypeName", resourceCulture);
            }
        }
        
        internal static string EnterValidCredentials {
            get {
                return ResourceManager.GetString("EnterValidCredentials", resourceCulture);
            }
        }
        
        internal static string EnterValidUrlAndCredentials {
            get {
                return ResourceManager.GetString("EnterValidUrlAndCredentials", resourceCulture);
            }
        }
        
        internal static string EnterValueAbove {
            get {
                return ResourceManager.GetString("EnterValueAbove", resourceCulture);
            }
        }
        
        internal static string EnterValueRange {
            get {
                return ResourceManager.GetString("EnterValueRange", resourceCulture);
            }
        }
        
        internal static string Equals {
            get {
                return ResourceManager.GetString("Equals", resourceCulture);
            }
        }
        
        internal static string EqualsExpr {
            get {
                return ResourceManager.GetString("EqualsExpr", resourceCulture);
            }
        }
        
        internal static string ErrAttachments {
            get {
                return ResourceManager.GetString("ErrAttachments", resourceCulture);
            }
        }
        
        internal static string ErrCannotSaveShortcut {
            get {
                return ResourceManager.GetString("ErrCannotSaveShortcut", resourceCulture);
            }
        }
        
        internal static string ErrDocExists {
            get {
                return ResourceManager.GetString("ErrDocExists", resourceCulture);
            }
        }
        
        internal static string ErrEnding {
            get {
                return ResourceManager.GetString("ErrEnding", resourceCulture);
            }
        }
        
        internal static string ErrExtract {
            get {
                return ResourceManager.GetString("ErrExtract", resourceCulture);
            }
        }
        
        internal static string ErrExtractPDF {
            get {
                return ResourceManager.GetString("ErrExtractPDF", resourceCulture);
            }
        }
        
        internal static string ErrExtractTiff {
            get {
                return ResourceManager.GetString("ErrExtractTiff", resourceCulture);
            }
        }
        
        internal static string ErrInitializing {
            get {
                return ResourceManager.GetString("ErrInitializing", resourceCulture);
            }
        }
        
        internal static string ErrInvalidConnection {
            get {
                return ResourceManager.GetString("ErrInvalidConnection", resourceCulture);
            }
        }
        
        internal static string ErrInvalidCredentials {
            get {
                return ResourceManager.GetString("ErrInvalidCredentials", resourceCulture);
            }
        }
        
        internal static string ErrNameEmpty {
            get {
                return ResourceManager.GetString("ErrNameEmpty", resourceCulture);
            }
        }
        
        internal static string ErrNameExists {
            get {
                return ResourceManager.GetString("ErrNameExists", resourceCulture);
            }
        }
        
        internal static string ErrNameExistsCannotOverwrite {
            get {
                return ResourceManager.GetString("ErrNameExistsCannotOverwrite", resourceCulture);
            }
        }
        
        internal static string ErrNameInvalidCharacters {
            get {
                return ResourceManager.GetString("ErrNameInvalidCharacters", resourceCulture);
            }
        }
        
        internal static string ErrNameSpaces {
            get {
                return ResourceManager.GetString("ErrNameSpaces", resourceCulture);
            }
        }
        
        internal static string ErrNodeExists {
            get {
                return ResourceManager.GetString("ErrNodeExists", resourceCulture);
            }
        }
        
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        internal static string ErrorBatchIsLocked {
            get {
                return ResourceManager.GetString("ErrorBatchIsLocked", resourceCulture);
            }
        }
        
        internal static string ErrorCatched {
            get {
                return ResourceManager.GetString("ErrorCatched", resourceCulture);
            }
        }
        
        internal static string ErrorCopyContent {
            get {
                return ResourceManager.GetString("ErrorCopyContent", resourceCulture);
            }
        }
        
        internal static string ErrorExportingCache {
            get {
                return ResourceManager.GetString("ErrorExportingCache", resourceCulture);
            }
        }
        
        internal static string ErrorImageCache {
            get {
                return ResourceManager.GetString("ErrorImageCache", resourceCulture);
            }
        }
        
        internal static string ErrorImportingCache {
            get {
                return ResourceManager.GetString("ErrorImportingCache", resourceCulture);
            }
        }
        
        internal static string ErrorLoadingBooks {
            get {
                return ResourceManager.GetString("ErrorLoadingBooks", resourceCulture);
            }
        }
        
        internal static string ErrorMessageNotFound {
            get {
                return ResourceManager.GetString("ErrorMessageNotFound", resourceCulture);
            }
        }
        
        internal static string ErrorNoBooks {
            get {
                return ResourceManager.GetString("ErrorNoBooks", resourceCulture);
            }
        }
        
        internal static string ErrorNoInternetConnection {
            get {
                return ResourceManager.GetString("ErrorNoInternetConnection", resourceCulture);
            }
        }
        
        internal static string ErrorOptionValue {
            get {
                return ResourceManager.GetString("ErrorOptionValue", resourceCulture);
            }
        }
        
        internal static string ErrorOptionValuePlugin {
            get {
                return ResourceManager.GetString("ErrorOptionValuePlugin", resourceCulture);
            }
        }
        
        internal static string Errors {
            get {
                return ResourceManager.GetString("Errors", resourceCulture);
            }
        }
        
        internal static string ErrorSaveContent {
            get {
                return ResourceManager.GetString("ErrorSaveContent", resourceCulture);
            }
        }
        
        internal static string ErrorUniqueName {
            get {
                return ResourceManager.GetString("ErrorUniqueName", resourceCulture);
            }
        }
        
        internal static string ErrorWaitStream {
            get {
                return ResourceManager.GetString("ErrorWaitStream", resourceCulture);
            }
        }
        
        internal static string ErrorWhileDownloading {
            get {
                return ResourceManager.GetString("ErrorWhileDownloading", resourceCulture);
            }
        }
        
        internal static string ErrorWhileSending {
            get {
                return ResourceManager.GetString("ErrorWhileSending", resourceCulture);
            }
        }
        
        internal static string ErrorXFSNotFound {
            get {
                return ResourceManager.GetString("ErrorXFSNotFound", resourceCulture);
            }
        }
        
        internal static string ErrPaste {
            get {
                return ResourceManager.GetString("ErrPaste", resourceCulture);
            }
        }
        
        internal static string ErrRunning {
            get {
                return ResourceManager.GetString("ErrRunning", resourceCulture);
            }
        }
        
        internal static string eulaFormNoTexts {
            get {
                return ResourceManager.GetString("eulaFormNoTexts", resourceCulture);
            }
        }
        
        internal static string eulaFormYesTexts {
            get {
                return ResourceManager.GetString("eulaFormYesTexts", resourceCulture);
            }
        }
        
        internal static string Even {
            get {
                return ResourceManager.GetString("Even", resourceCulture);
            }
        }
        
        internal static string EventError {
            get {
                return ResourceManager.GetString("EventError", resourceCulture);
            }
        }
        
        internal static string EvernoteDestination {
            get {
                return ResourceManager.GetString("EvernoteDestination", resourceCulture);
            }
        }
        
        internal static string EveryBatch {
            get {
                return ResourceManager.GetString("EveryBatch", resourceCulture);
            }
        }
        
        internal static string EveryDay {
            get {
                return ResourceManager.GetString("EveryDay", resourceCulture);
            }
        }
        
        internal static string EveryDocument {
            get {
                return ResourceManager.GetString("EveryDocument", resourceCulture);
            }
        }
        
        internal static string EveryPage {
            get {
                return ResourceManager.GetString("EveryPage", resourceCulture);
            }
        }
        
        internal static string Exact {
            get {
                return ResourceManager.GetString("Exact", resourceCulture);
            }
        }
        
        internal static string ExcludeRegionTip {
            get {
                return ResourceManager.GetString("ExcludeRegionTip", resourceCulture);
            }
        }
        
        internal static string Execute {
            get {
                return ResourceManager.GetString("Execute", resourceCulture);
            }
        }
        
        internal static string Execution {
            get {
                return ResourceManager.GetString("Execution", resourceCulture);
            }
        }
        
        internal static string ExecutionMode {
            get {
                return ResourceManager.GetString("ExecutionMode", resourceCulture);
            }
        }
        
        internal static string ExecutionType {
            get {
                return ResourceManager.GetString("ExecutionType", resourceCulture);
            }
        }
        
        internal static string ExistingDirError {
            get {
                return ResourceManager.GetString("ExistingDirError", resourceCulture);
            }
        }
        
        internal static string ExistingFileError {
            get {
                return ResourceManager.GetString("ExistingFileError", resourceCulture);
            }
        }
        
        internal static string ExistingIconError {
            get {
                return ResourceManager.GetString("ExistingIconError", resourceCulture);
            }
        }
        
        internal static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }
        
        internal static string exitInstallTexts {
            get {
                return ResourceManager.GetString("exitInstallTexts", resourceCulture);
            }
        }
        
        internal static string exitTexts {
            get {
                return ResourceManager.GetString("exitTexts", resourceCulture);
            }
        }
        
        internal static string ExitTip {
            get {
                return ResourceManager.GetString("ExitTip", resourceCulture);
            }
        }
        
        internal static string Expand {
            get {
                return ResourceManager.GetString("Expand", resourceCulture);
            }
        }
        
        internal static string ExpandAll {
            get {
                return ResourceManager.GetString("ExpandAll", resourceCulture);
            }
        }
        
        internal static string ExpandDocumentTypes {
            get {
                return ResourceManager.GetString("ExpandDocumentTypes", resourceCulture);
            }
        }
        
        internal static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        internal static string ExportAdvanced {
            get {
                return ResourceManager.GetString("ExportAdvanced", resourceCulture);
            }
        }
        
        internal static string ExportationDate {
            get {
                return ResourceManager.GetString("ExportationDate", resourceCulture);
            }
        }
        
        internal static string ExportCache {
            get {
                return ResourceManager.GetString("ExportCache", resourceCulture);
            }
        }
        
        internal static string ExportDate {
            get {
                return ResourceManager.GetString("ExportDate", resourceCulture);
            }
        }
        
        internal static string ExportDesigner {
            get {
                return ResourceManager.GetString("ExportDesigner", resourceCulture);
            }
        }
        
        internal static string ExportDesignerTip {
            get {
                return ResourceManager.GetString("ExportDesignerTip", resourceCulture);
            }
        }
        
        internal static string ExportDiagData {
            get {
                return ResourceManager.GetString("ExportDiagData", resourceCulture);
            }
        }
        
        internal static string ExportDiagDataTip {
            get {
                return ResourceManager.GetString("ExportDiagDataTip", resourceCulture);
            }
        }
        
        internal static string ExportDirectory {
            get {
                return ResourceManager.GetString("ExportDirectory", resourceCulture);
            }
        }
        
        internal static string Exported {
            get {
                return ResourceManager.GetString("Exported", resourceCulture);
            }
        }
        
        internal static string ExportFormatString {
            get {
                return ResourceManager.GetString("ExportFormatString", resourceCulture);
            }
        }
        
        internal static string ExportImages {
            get {
                return ResourceManager.GetString("ExportImages", resourceCulture);
            }
        }
        
        internal static string Exporting {
            get {
                return ResourceManager.GetString("Exporting", resourceCulture);
            }
        }
        
        internal static string ExportingBatchError {
            get {
                return ResourceManager.GetString("ExportingBatchError", resourceCulture);
            }
        }
        
        internal static string ExportingLogs {
            get {
                return ResourceManager.GetString("ExportingLogs", resourceCulture);
            }
        }
        
        internal static string ExportingLogsQuestion {
            get {
                return ResourceManager.GetString("ExportingLogsQuestion", resourceCulture);
            }
        }
        
        internal static string ExportingPage {
            get {
                return ResourceManager.GetString("ExportingPage", resourceCulture);
            }
        }
        
        internal static string ExportingProjects {
            get {
                return ResourceManager.GetString("ExportingProjects", resourceCulture);
            }
        }
        
        internal static string ExportInvalidDocuments {
            get {
                return ResourceManager.GetString("ExportInvalidDocuments", resourceCulture);
            }
        }
        
        internal static string ExportInvalidDocumentsQuestion {
            get {
                return ResourceManager.GetString("ExportInvalidDocumentsQuestion", resourceCulture);
            }
        }
        
        internal static string ExportItems {
            get {
                return ResourceManager.GetString("ExportItems", resourceCulture);
            }
        }
        
        internal static string ExportOptions {
            get {
                return ResourceManager.GetString("ExportOptions", resourceCulture);
            }
        }
        
        internal static string ExportPageFields {
            get {
                return ResourceManager.GetString("ExportPageFields", resourceCulture);
            }
        }
        
        internal static string ExportPageLayout {
            get {
                return ResourceManager.GetString("ExportPageLayout", resourceCulture);
            }
        }
        
        internal static string ExportPageResults {
            get {
                return ResourceManager.GetString("ExportPageResults", resourceCulture);
            }
        }
        
        internal static string ExportProject {
            get {
                return ResourceManager.GetString("ExportProject", resourceCulture);
            }
        }
        
        internal static string ExportProjectAdvTip {
            get {
                return ResourceManager.GetString("ExportProjectAdvTip", resourceCulture);
            }
        }
        
        internal static string ExportProjectTip {
            get {
                return ResourceManager.GetString("ExportProjectTip", resourceCulture);
            }
        }
        
        internal static string ExportSettings {
            get {
                return ResourceManager.GetString("ExportSettings", resourceCulture);
            }
        }
        
        internal static string ExportSettingsTip {
            get {
                return ResourceManager.GetString("ExportSettingsTip", resourceCulture);
            }
        }
        
        internal static string ExportShapesXaml {
            get {
                return ResourceManager.GetString("ExportShapesXaml", resourceCulture);
            }
        }
        
        internal static string ExportSimple {
            get {
                return ResourceManager.GetString("ExportSimple", resourceCulture);
            }
        }
        
        internal static string ExportString {
            get {
                return ResourceManager.GetString("ExportString", resourceCulture);
            }
        }
        
        internal static string ExportSummaryTitle {
            get {
                return ResourceManager.GetString("ExportSummaryTitle", resourceCulture);
            }
        }
        
        internal static string ExportTip {
            get {
                return ResourceManager.GetString("ExportTip", resourceCulture);
            }
        }
        
        internal static string ExportUserField {
            get {
                return ResourceManager.GetString("ExportUserField", resourceCulture);
            }
        }
        
        internal static string Exposure {
            get {
                return ResourceManager.GetString("Exposure", resourceCulture);
            }
        }
        
        internal static string ExposureTitle {
            get {
                return ResourceManager.GetString("ExposureTitle", resourceCulture);
            }
        }
        
        internal static string ExposureValue {
            get {
                return ResourceManager.GetString("ExposureValue", resourceCulture);
            }
        }
        
        internal static string Expression {
            get {
                return ResourceManager.GetString("Expression", resourceCulture);
            }
        }
        
        internal static string ExpressionComputeTip {
            get {
                return ResourceManager.GetString("ExpressionComputeTip", resourceCulture);
            }
        }
        
        internal static string ExpressionEditor {
            get {
                return ResourceManager.GetString("ExpressionEditor", resourceCulture);
            }
        }
        
        internal static string ExpressionUpdateTip {
            get {
                return ResourceManager.GetString("ExpressionUpdateTip", resourceCulture);
            }
        }
        
        internal static string ExpressionValidateTip {
            get {
                return ResourceManager.GetString("ExpressionValidateTip", resourceCulture);
            }
        }
        
        internal static string ExtendedLogs {
            get {
                return ResourceManager.GetString("ExtendedLogs", resourceCulture);
            }
        }
        
        internal static string ExternalDestination {
            get {
                return ResourceManager.GetString("ExternalDestination", resourceCulture);
            }
        }
        
        internal static string ExternalDestinationTip {
            get {
                return ResourceManager.GetString("ExternalDestinationTip", resourceCulture);
            }
        }
        
        internal static string ExternalViewer {
            get {
                return ResourceManager.GetString("ExternalViewer", resourceCulture);
            }
        }
        
        internal static string ExtractBlank {
            get {
                return ResourceManager.GetString("ExtractBlank", resourceCulture);
            }
        }
        
        internal static string ExtractBlankTip {
            get {
                return ResourceManager.GetString("ExtractBlankTip", resourceCulture);
            }
        }
        
        internal static string ExtractColor {
            get {
                return ResourceManager.GetString("ExtractColor", resourceCulture);
            }
        }
        
        internal static string ExtractColorTip {
            get {
                return ResourceManager.GetString("ExtractColorTip", resourceCulture);
            }
        }
        
        internal static string ExtractData {
            get {
                return ResourceManager.GetString("ExtractData", resourceCulture);
            }
        }
        
        internal static string ExtractDataTip {
            get {
                return ResourceManager.GetString("ExtractDataTip", resourceCulture);
            }
        }
        
        internal static string ExtractFingerprint {
            get {
                return ResourceManager.GetString("ExtractFingerprint", resourceCulture);
            }
        }
        
        internal static string ExtractFingerprintTip {
            get {
                return ResourceManager.GetString("ExtractFingerprintTip", resourceCulture);
            }
        }
        
        internal static string ExtractLayout {
            get {
                return ResourceManager.GetString("ExtractLayout", resourceCulture);
            }
        }
        
        internal static string ExtraLarge {
            get {
                return ResourceManager.GetString("ExtraLarge", resourceCulture);
            }
        }
        
        internal static string ExtraLargeIcons {
            get {
                return ResourceManager.GetString("ExtraLargeIcons", resourceCulture);
            }
        }
        
        internal static string Factor {
            get {
                return ResourceManager.GetString("Factor", resourceCulture);
            }
        }
        
        internal static string FactoryNotFound {
            get {
                return ResourceManager.GetString("FactoryNotFound", resourceCulture);
            }
        }
        
        internal static string Fast {
            get {
                return ResourceManager.GetString("Fast", resourceCulture);
            }
        }
        
        internal static string fatalErrorBannerTexts {
            get {
                return ResourceManager.GetString("fatalErrorBannerTexts", resourceCulture);
            }
        }
        
        internal static string fatalErrorInstallTexts {
            get {
                return ResourceManager.GetString("fatalErrorInstallTexts", resourceCulture);
            }
        }
        
        internal static string fatalErrorRemoveTexts {
            get {
                return ResourceManager.GetString("fatalErrorRemoveTexts", resourceCulture);
            }
        }
        
        internal static string FavoritePluginsTip {
            get {
                return ResourceManager.GetString("FavoritePluginsTip", resourceCulture);
            }
        }
        
        internal static string FavorQualityOverSize {
            get {
                return ResourceManager.GetString("FavorQualityOverSize", resourceCulture);
            }
        }
        
        internal static string FavorSizeOverQuality {
            get {
                return ResourceManager.GetString("FavorSizeOverQuality", resourceCulture);
            }
        }
        
        internal static string Fax {
            get {
                return ResourceManager.GetString("Fax", resourceCulture);
            }
        }
        
        internal static string FeatureError {
            get {
                return ResourceManager.GetString("FeatureError", resourceCulture);
            }
        }
        
        internal static string Features {
            get {
                return ResourceManager.GetString("Features", resourceCulture);
            }
        }
        
        internal static string Field {
            get {
                return ResourceManager.GetString("Field", resourceCulture);
            }
        }
        
        internal static string FieldDefinition {
            get {
                return ResourceManager.GetString("FieldDefinition", resourceCulture);
            }
        }
        
        internal static string FieldDelimiter {
            get {
                return ResourceManager.GetString("FieldDelimiter", resourceCulture);
            }
        }
        
        internal static string FieldErrorTitle {
            get {
                return ResourceManager.GetString("FieldErrorTitle", resourceCulture);
            }
        }
        
        internal static string FieldNameEmptyError {
            get {
                return ResourceManager.GetString("FieldNameEmptyError", resourceCulture);
            }
        }
        
        internal static string FieldNameTip {
            get {
                return ResourceManager.GetString("FieldNameTip", resourceCulture);
            }
        }
        
        internal static string Fields {
            get {
                return ResourceManager.GetString("Fields", resourceCulture);
            }
        }
        
        internal static string FieldShortInfo {
            get {
                return ResourceManager.GetString("FieldShortInfo", resourceCulture);
            }
        }
        
        internal static string FieldToolTipTip {
            get {
                return ResourceManager.GetString("FieldToolTipTip", resourceCulture);
            }
        }
        
        internal static string FILE {
            get {
                return ResourceManager.GetString("FILE", resourceCulture);
            }
        }
        
        internal static string FileCorrupted {
            get {
                return ResourceManager.GetString("FileCorrupted", resourceCulture);
            }
        }
        
        internal static string FileExistError {
            get {
                return ResourceManager.GetString("FileExistError", resourceCulture);
            }
        }
        
        internal static string FileExists {
            get {
                return ResourceManager.GetString("FileExists", resourceCulture);
            }
        }
        
        internal static string FileFilterAny {
            get {
                return ResourceManager.GetString("FileFilterAny", resourceCulture);
            }
        }
        
        internal static string FileFilterBMP {
            get {
                return ResourceManager.GetString("FileFilterBMP", resourceCulture);
            }
        }
        
        internal static string FileFilterConfig {
            get {
                return ResourceManager.GetString("FileFilterConfig", resourceCulture);
            }
        }
        
        internal static string FileFilterDOC {
            get {
                return ResourceManager.GetString("FileFilterDOC", resourceCulture);
            }
        }
        
        internal static string FileFilterDOCX {
            get {
                return ResourceManager.GetString("FileFilterDOCX", resourceCulture);
            }
        }
        
        internal static string FileFilterEXCEL {
            get {
                return ResourceManager.GetString("FileFilterEXCEL", resourceCulture);
            }
        }
        
        internal static string FileFilterExternal {
            get {
                return ResourceManager.GetString("FileFilterExternal", resourceCulture);
            }
        }
        
        internal static string FileFilterJPEG {
            get {
                return ResourceManager.GetString("FileFilterJPEG", resourceCulture);
            }
        }
        
        internal static string FileFilterJPG {
            get {
                return ResourceManager.GetString("FileFilterJPG", resourceCulture);
            }
        }
        
        internal static string FileFilterModule {
            get {
                return ResourceManager.GetString("FileFilterModule", resourceCulture);
            }
        }
        
        internal static string FileFilterPDF {
            get {
                return ResourceManager.GetString("FileFilterPDF", resourceCulture);
            }
        }
    }
}
