namespace GartaTro.Resources {
    internal partial class ResTexts {
        
        internal static string InvalidFormatString {
            get {
                return ResourceManager.GetString("InvalidFormatString", resourceCulture);
            }
        }
        
        internal static string InvalidFunctionError {
            get {
                return ResourceManager.GetString("InvalidFunctionError", resourceCulture);
            }
        }
        
        internal static string InvalidGuidDataFlowError {
            get {
                return ResourceManager.GetString("InvalidGuidDataFlowError", resourceCulture);
            }
        }
        
        internal static string InvalidGuidError {
            get {
                return ResourceManager.GetString("InvalidGuidError", resourceCulture);
            }
        }
        
        internal static string InvalidGuidPluginError {
            get {
                return ResourceManager.GetString("InvalidGuidPluginError", resourceCulture);
            }
        }
        
        internal static string InvalidHintsFileError {
            get {
                return ResourceManager.GetString("InvalidHintsFileError", resourceCulture);
            }
        }
        
        internal static string InvalidHostNameError {
            get {
                return ResourceManager.GetString("InvalidHostNameError", resourceCulture);
            }
        }
        
        internal static string InvalidImage {
            get {
                return ResourceManager.GetString("InvalidImage", resourceCulture);
            }
        }
        
        internal static string InvalidIntExpression {
            get {
                return ResourceManager.GetString("InvalidIntExpression", resourceCulture);
            }
        }
        
        internal static string InvalidIntParamError {
            get {
                return ResourceManager.GetString("InvalidIntParamError", resourceCulture);
            }
        }
        
        internal static string InvalidLiteralError {
            get {
                return ResourceManager.GetString("InvalidLiteralError", resourceCulture);
            }
        }
        
        internal static string InvalidMailServiceProviderSettings {
            get {
                return ResourceManager.GetString("InvalidMailServiceProviderSettings", resourceCulture);
            }
        }
        
        internal static string InvalidMapi {
            get {
                return ResourceManager.GetString("InvalidMapi", resourceCulture);
            }
        }
        
        internal static string InvalidName {
            get {
                return ResourceManager.GetString("InvalidName", resourceCulture);
            }
        }
        
        internal static string InvalidName0 {
            get {
                return ResourceManager.GetString("InvalidName0", resourceCulture);
            }
        }
        
        internal static string InvalidNext {
            get {
                return ResourceManager.GetString("InvalidNext", resourceCulture);
            }
        }
        
        internal static string InvalidNextTip {
            get {
                return ResourceManager.GetString("InvalidNextTip", resourceCulture);
            }
        }
        
        internal static string InvalidNumberExpression {
            get {
                return ResourceManager.GetString("InvalidNumberExpression", resourceCulture);
            }
        }
        
        internal static string InvalidOperatorError {
            get {
                return ResourceManager.GetString("InvalidOperatorError", resourceCulture);
            }
        }
        
        internal static string InvalidPath {
            get {
                return ResourceManager.GetString("InvalidPath", resourceCulture);
            }
        }
        
        internal static string InvalidPath0 {
            get {
                return ResourceManager.GetString("InvalidPath0", resourceCulture);
            }
        }
        
        internal static string InvalidPathWithDetail {
            get {
                return ResourceManager.GetString("InvalidPathWithDetail", resourceCulture);
            }
        }
        
        internal static string InvalidPercentExpression {
            get {
                return ResourceManager.GetString("InvalidPercentExpression", resourceCulture);
            }
        }
        
        internal static string InvalidPrev {
            get {
                return ResourceManager.GetString("InvalidPrev", resourceCulture);
            }
        }
        
        internal static string InvalidPrevTip {
            get {
                return ResourceManager.GetString("InvalidPrevTip", resourceCulture);
            }
        }
        
        internal static string InvalidProviderSettings {
            get {
                return ResourceManager.GetString("InvalidProviderSettings", resourceCulture);
            }
        }
        
        internal static string InvalidProviderSettings0 {
            get {
                return ResourceManager.GetString("InvalidProviderSettings0", resourceCulture);
            }
        }
        
        internal static string InvalidRecipients {
            get {
                return ResourceManager.GetString("InvalidRecipients", resourceCulture);
            }
        }
        
        internal static string InvalidResolutionError {
            get {
                return ResourceManager.GetString("InvalidResolutionError", resourceCulture);
            }
        }
        
        internal static string InvalidServerNameError {
            get {
                return ResourceManager.GetString("InvalidServerNameError", resourceCulture);
            }
        }
        
        internal static string InvalidSmtp {
            get {
                return ResourceManager.GetString("InvalidSmtp", resourceCulture);
            }
        }
        
        internal static string InvalidStateError {
            get {
                return ResourceManager.GetString("InvalidStateError", resourceCulture);
            }
        }
        
        internal static string InvalidStringExpression {
            get {
                return ResourceManager.GetString("InvalidStringExpression", resourceCulture);
            }
        }
        
        internal static string InvalidStringParamError {
            get {
                return ResourceManager.GetString("InvalidStringParamError", resourceCulture);
            }
        }
        
        internal static string InvalidURL {
            get {
                return ResourceManager.GetString("InvalidURL", resourceCulture);
            }
        }
        
        internal static string InvalidValueError {
            get {
                return ResourceManager.GetString("InvalidValueError", resourceCulture);
            }
        }
        
        internal static string InvalidVariableError {
            get {
                return ResourceManager.GetString("InvalidVariableError", resourceCulture);
            }
        }
        
        internal static string InvalidVersionError {
            get {
                return ResourceManager.GetString("InvalidVersionError", resourceCulture);
            }
        }
        
        internal static string InvalidZone {
            get {
                return ResourceManager.GetString("InvalidZone", resourceCulture);
            }
        }
        
        internal static string InvoiceRecognition {
            get {
                return ResourceManager.GetString("InvoiceRecognition", resourceCulture);
            }
        }
        
        internal static string InvoiceRecognitionTip {
            get {
                return ResourceManager.GetString("InvoiceRecognitionTip", resourceCulture);
            }
        }
        
        internal static string InvoiceService {
            get {
                return ResourceManager.GetString("InvoiceService", resourceCulture);
            }
        }
        
        internal static string InvoicesTabTitle {
            get {
                return ResourceManager.GetString("InvoicesTabTitle", resourceCulture);
            }
        }
        
        internal static string IPS_10X_100KPDF {
            get {
                return ResourceManager.GetString("IPS_10X_100KPDF", resourceCulture);
            }
        }
        
        internal static string IPS_10X_120PPM {
            get {
                return ResourceManager.GetString("IPS_10X_120PPM", resourceCulture);
            }
        }
        
        internal static string IPS_10X_130PPM {
            get {
                return ResourceManager.GetString("IPS_10X_130PPM", resourceCulture);
            }
        }
        
        internal static string IPS_10X_1MPDF {
            get {
                return ResourceManager.GetString("IPS_10X_1MPDF", resourceCulture);
            }
        }
        
        internal static string IPS_10X_25KPDF {
            get {
                return ResourceManager.GetString("IPS_10X_25KPDF", resourceCulture);
            }
        }
        
        internal static string IPS_10X_30PPM {
            get {
                return ResourceManager.GetString("IPS_10X_30PPM", resourceCulture);
            }
        }
        
        internal static string IPS_10X_500KPDF {
            get {
                return ResourceManager.GetString("IPS_10X_500KPDF", resourceCulture);
            }
        }
        
        internal static string IPS_10X_60PPM {
            get {
                return ResourceManager.GetString("IPS_10X_60PPM", resourceCulture);
            }
        }
        
        internal static string IPS_10X_Arabic {
            get {
                return ResourceManager.GetString("IPS_10X_Arabic", resourceCulture);
            }
        }
        
        internal static string IPS_10X_Asian {
            get {
                return ResourceManager.GetString("IPS_10X_Asian", resourceCulture);
            }
        }
        
        internal static string IPS_10X_Background {
            get {
                return ResourceManager.GetString("IPS_10X_Background", resourceCulture);
            }
        }
        
        internal static string IPS_10X_Barcode {
            get {
                return ResourceManager.GetString("IPS_10X_Barcode", resourceCulture);
            }
        }
        
        internal static string IPS_10X_Cloud {
            get {
                return ResourceManager.GetString("IPS_10X_Cloud", resourceCulture);
            }
        }
        
        internal static string IPS_10X_CMIS {
            get {
                return ResourceManager.GetString("IPS_10X_CMIS", resourceCulture);
            }
        }
        
        internal static string IPS_10X_FileNet {
            get {
                return ResourceManager.GetString("IPS_10X_FileNet", resourceCulture);
            }
        }
        
        internal static string IPS_10X_Finger {
            get {
                return ResourceManager.GetString("IPS_10X_Finger", resourceCulture);
            }
        }
        
        internal static string IPS_10X_Forms {
            get {
                return ResourceManager.GetString("IPS_10X_Forms", resourceCulture);
            }
        }
        
        internal static string IPS_10X_Hebrew {
            get {
                return ResourceManager.GetString("IPS_10X_Hebrew", resourceCulture);
            }
        }
        
        internal static string IPS_10X_IC_SO {
            get {
                return ResourceManager.GetString("IPS_10X_IC_SO", resourceCulture);
            }
        }
        
        internal static string IPS_10X_ICR {
            get {
                return ResourceManager.GetString("IPS_10X_ICR", resourceCulture);
            }
        }
        
        internal static string IPS_10X_IHQC1 {
            get {
                return ResourceManager.GetString("IPS_10X_IHQC1", resourceCulture);
            }
        }
        
        internal static string IPS_10X_IHQC2 {
            get {
                return ResourceManager.GetString("IPS_10X_IHQC2", resourceCulture);
            }
        }
        
        internal static string IPS_10X_IHQC3 {
            get {
                return ResourceManager.GetString("IPS_10X_IHQC3", resourceCulture);
            }
        }
        
        internal static string IPS_10X_Invoice {
            get {
                return ResourceManager.GetString("IPS_10X_Invoice", resourceCulture);
            }
        }
        
        internal static string IPS_10X_Invoice_ {
            get {
                return ResourceManager.GetString("IPS_10X_Invoice+", resourceCulture);
            }
        }
        
        internal static string IPS_10X_ISIS {
            get {
                return ResourceManager.GetString("IPS_10X_ISIS", resourceCulture);
            }
        }
        
        internal static string IPS_10X_ODBC {
            get {
                return ResourceManager.GetString("IPS_10X_ODBC", resourceCulture);
            }
        }
        
        internal static string IPS_10X_OpenText {
            get {
                return ResourceManager.GetString("IPS_10X_OpenText", resourceCulture);
            }
        }
        
        internal static string IPS_10X_PDF {
            get {
                return ResourceManager.GetString("IPS_10X_PDF", resourceCulture);
            }
        }
        
        internal static string IPS_10X_PPM_ {
            get {
                return ResourceManager.GetString("IPS_10X_PPM+", resourceCulture);
            }
        }
        
        internal static string IPS_10X_Share {
            get {
                return ResourceManager.GetString("IPS_10X_Share", resourceCulture);
            }
        }
        
        internal static string IPS_10X_SharePoint {
            get {
                return ResourceManager.GetString("IPS_10X_SharePoint", resourceCulture);
            }
        }
        
        internal static string IPS_10X_Therefore {
            get {
                return ResourceManager.GetString("IPS_10X_Therefore", resourceCulture);
            }
        }
        
        internal static string IPS_10X_Toolbox {
            get {
                return ResourceManager.GetString("IPS_10X_Toolbox", resourceCulture);
            }
        }
        
        internal static string IPS_10X_Worksite {
            get {
                return ResourceManager.GetString("IPS_10X_Worksite", resourceCulture);
            }
        }
        
        internal static string DrareNoDestination {
            get {
                return ResourceManager.GetString("DrareNoDestination", resourceCulture);
            }
        }
        
        internal static string DrareNoDestinationTip {
            get {
                return ResourceManager.GetString("DrareNoDestinationTip", resourceCulture);
            }
        }
        
        internal static string TorroVanDestination {
            get {
                return ResourceManager.GetString("TorroVanDestination", resourceCulture);
            }
        }
        
        internal static string ISettingsAttach {
            get {
                return ResourceManager.GetString("ISettingsAttach", resourceCulture);
            }
        }
        
        internal static string ISettingsAttachTip {
            get {
                return ResourceManager.GetString("ISettingsAttachTip", resourceCulture);
            }
        }
        
        internal static string ISettingsDelete {
            get {
                return ResourceManager.GetString("ISettingsDelete", resourceCulture);
            }
        }
        
        internal static string ISettingsDeleteBlankImage {
            get {
                return ResourceManager.GetString("ISettingsDeleteBlankImage", resourceCulture);
            }
        }
        
        internal static string ISettingsDeleteBlankImageTip {
            get {
                return ResourceManager.GetString("ISettingsDeleteBlankImageTip", resourceCulture);
            }
        }
        
        internal static string ISettingsDeleteBlankPage {
            get {
                return ResourceManager.GetString("ISettingsDeleteBlankPage", resourceCulture);
            }
        }
        
        internal static string ISettingsDeleteBlankPageTip {
            get {
                return ResourceManager.GetString("ISettingsDeleteBlankPageTip", resourceCulture);
            }
        }
        
        internal static string ISettingsDeleteImage {
            get {
                return ResourceManager.GetString("ISettingsDeleteImage", resourceCulture);
            }
        }
        
        internal static string ISettingsDeleteImageTip {
            get {
                return ResourceManager.GetString("ISettingsDeleteImageTip", resourceCulture);
            }
        }
        
        internal static string ISettingsDeletePage {
            get {
                return ResourceManager.GetString("ISettingsDeletePage", resourceCulture);
            }
        }
        
        internal static string ISettingsDeletePageTip {
            get {
                return ResourceManager.GetString("ISettingsDeletePageTip", resourceCulture);
            }
        }
        
        internal static string IsFalse {
            get {
                return ResourceManager.GetString("IsFalse", resourceCulture);
            }
        }
        
        internal static string IsMandatory {
            get {
                return ResourceManager.GetString("IsMandatory", resourceCulture);
            }
        }
        
        internal static string IsNotNullOrEmptyExpr {
            get {
                return ResourceManager.GetString("IsNotNullOrEmptyExpr", resourceCulture);
            }
        }
        
        internal static string IsNullOrEmptyExpr {
            get {
                return ResourceManager.GetString("IsNullOrEmptyExpr", resourceCulture);
            }
        }
        
        internal static string IsTrue {
            get {
                return ResourceManager.GetString("IsTrue", resourceCulture);
            }
        }
        
        internal static string Italic {
            get {
                return ResourceManager.GetString("Italic", resourceCulture);
            }
        }
        
        internal static string JPEG2000Compression {
            get {
                return ResourceManager.GetString("JPEG2000Compression", resourceCulture);
            }
        }
        
        internal static string JPEGHeaderError {
            get {
                return ResourceManager.GetString("JPEGHeaderError", resourceCulture);
            }
        }
        
        internal static string JPEGQuality {
            get {
                return ResourceManager.GetString("JPEGQuality", resourceCulture);
            }
        }
        
        internal static string JpegQualityFactor {
            get {
                return ResourceManager.GetString("JpegQualityFactor", resourceCulture);
            }
        }
        
        internal static string JPGFileTypeSettings {
            get {
                return ResourceManager.GetString("JPGFileTypeSettings", resourceCulture);
            }
        }
        
        internal static string JPGSettings {
            get {
                return ResourceManager.GetString("JPGSettings", resourceCulture);
            }
        }
        
        internal static string KeepExistingShortcut {
            get {
                return ResourceManager.GetString("KeepExistingShortcut", resourceCulture);
            }
        }
        
        internal static string Key {
            get {
                return ResourceManager.GetString("Key", resourceCulture);
            }
        }
        
        internal static string KeyEmpty {
            get {
                return ResourceManager.GetString("KeyEmpty", resourceCulture);
            }
        }
        
        internal static string KeyExists {
            get {
                return ResourceManager.GetString("KeyExists", resourceCulture);
            }
        }
        
        internal static string KeyLess {
            get {
                return ResourceManager.GetString("KeyLess", resourceCulture);
            }
        }
        
        internal static string Keys {
            get {
                return ResourceManager.GetString("Keys", resourceCulture);
            }
        }
        
        internal static string Keywords {
            get {
                return ResourceManager.GetString("Keywords", resourceCulture);
            }
        }
        
        internal static string KiloByte {
            get {
                return ResourceManager.GetString("KiloByte", resourceCulture);
            }
        }
        
        internal static string Label {
            get {
                return ResourceManager.GetString("Label", resourceCulture);
            }
        }
        
        internal static string LabelControl {
            get {
                return ResourceManager.GetString("LabelControl", resourceCulture);
            }
        }
        
        internal static string Labels {
            get {
                return ResourceManager.GetString("Labels", resourceCulture);
            }
        }
        
        internal static string Landscape {
            get {
                return ResourceManager.GetString("Landscape", resourceCulture);
            }
        }
        
        internal static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        
        internal static string Languages {
            get {
                return ResourceManager.GetString("Languages", resourceCulture);
            }
        }
        
        internal static string LaodingError {
            get {
                return ResourceManager.GetString("LaodingError", resourceCulture);
            }
        }
        
        internal static string Large {
            get {
                return ResourceManager.GetString("Large", resourceCulture);
            }
        }
        
        internal static string LargeF {
            get {
                return ResourceManager.GetString("LargeF", resourceCulture);
            }
        }
        
        internal static string LargeFile {
            get {
                return ResourceManager.GetString("LargeFile", resourceCulture);
            }
        }
        
        internal static string LargeIcons {
            get {
                return ResourceManager.GetString("LargeIcons", resourceCulture);
            }
        }
        
        internal static string Last {
            get {
                return ResourceManager.GetString("Last", resourceCulture);
            }
        }
        
        internal static string LastCheck {
            get {
                return ResourceManager.GetString("LastCheck", resourceCulture);
            }
        }
        
        internal static string LastDataModification {
            get {
                return ResourceManager.GetString("LastDataModification", resourceCulture);
            }
        }
        
        internal static string LastMonth {
            get {
                return ResourceManager.GetString("LastMonth", resourceCulture);
            }
        }
        
        internal static string LastPageMenu {
            get {
                return ResourceManager.GetString("LastPageMenu", resourceCulture);
            }
        }
        
        internal static string LastPages {
            get {
                return ResourceManager.GetString("LastPages", resourceCulture);
            }
        }
        
        internal static string LastPageTip {
            get {
                return ResourceManager.GetString("LastPageTip", resourceCulture);
            }
        }
        
        internal static string LastProjectModification {
            get {
                return ResourceManager.GetString("LastProjectModification", resourceCulture);
            }
        }
        
        internal static string LastTip {
            get {
                return ResourceManager.GetString("LastTip", resourceCulture);
            }
        }
        
        internal static string LastVersion {
            get {
                return ResourceManager.GetString("LastVersion", resourceCulture);
            }
        }
        
        internal static string LastVersionError {
            get {
                return ResourceManager.GetString("LastVersionError", resourceCulture);
            }
        }
        
        internal static string LastWeek {
            get {
                return ResourceManager.GetString("LastWeek", resourceCulture);
            }
        }
        
        internal static string LastYear {
            get {
                return ResourceManager.GetString("LastYear", resourceCulture);
            }
        }
        
        internal static string Launch {
            get {
                return ResourceManager.GetString("Launch", resourceCulture);
            }
        }
        
        internal static string Layout {
            get {
                return ResourceManager.GetString("Layout", resourceCulture);
            }
        }
        
        internal static string LayoutExtractionError {
            get {
                return ResourceManager.GetString("LayoutExtractionError", resourceCulture);
            }
        }
        
        internal static string Left {
            get {
                return ResourceManager.GetString("Left", resourceCulture);
            }
        }
        
        internal static string LeftLeftAdd {
            get {
                return ResourceManager.GetString("LeftLeftAdd", resourceCulture);
            }
        }
        
        internal static string Lefts {
            get {
                return ResourceManager.GetString("Lefts", resourceCulture);
            }
        }
        
        internal static string LeftToRight {
            get {
                return ResourceManager.GetString("LeftToRight", resourceCulture);
            }
        }
        
        internal static string Length {
            get {
                return ResourceManager.GetString("Length", resourceCulture);
            }
        }
        
        internal static string Less {
            get {
                return ResourceManager.GetString("Less", resourceCulture);
            }
        }
        
        internal static string LessBlank {
            get {
                return ResourceManager.GetString("LessBlank", resourceCulture);
            }
        }
        
        internal static string LessThanExpr {
            get {
                return ResourceManager.GetString("LessThanExpr", resourceCulture);
            }
        }
        
        internal static string LessThanOrEqualsExpr {
            get {
                return ResourceManager.GetString("LessThanOrEqualsExpr", resourceCulture);
            }
        }
        
        internal static string Level {
            get {
                return ResourceManager.GetString("Level", resourceCulture);
            }
        }
        
        internal static string LexiconLoadError {
            get {
                return ResourceManager.GetString("LexiconLoadError", resourceCulture);
            }
        }
        
        internal static string LexiconMissingError {
            get {
                return ResourceManager.GetString("LexiconMissingError", resourceCulture);
            }
        }
        
        internal static string Library {
            get {
                return ResourceManager.GetString("Library", resourceCulture);
            }
        }
        
        internal static string licenseAgreementBodyTexts {
            get {
                return ResourceManager.GetString("licenseAgreementBodyTexts", resourceCulture);
            }
        }
        
        internal static string licenseAgreementTexts {
            get {
                return ResourceManager.GetString("licenseAgreementTexts", resourceCulture);
            }
        }
        
        internal static string LicenseCode {
            get {
                return ResourceManager.GetString("LicenseCode", resourceCulture);
            }
        }
        
        internal static string LimitExecTime {
            get {
                return ResourceManager.GetString("LimitExecTime", resourceCulture);
            }
        }
        
        internal static string LineLength {
            get {
                return ResourceManager.GetString("LineLength", resourceCulture);
            }
        }
        
        internal static string LineLengthTip {
            get {
                return ResourceManager.GetString("LineLengthTip", resourceCulture);
            }
        }
        
        internal static string LineOffset {
            get {
                return ResourceManager.GetString("LineOffset", resourceCulture);
            }
        }
        
        internal static string LineRemoval {
            get {
                return ResourceManager.GetString("LineRemoval", resourceCulture);
            }
        }
        
        internal static string LineRemovalHorizontal {
            get {
                return ResourceManager.GetString("LineRemovalHorizontal", resourceCulture);
            }
        }
        
        internal static string LineRemovalVertical {
            get {
                return ResourceManager.GetString("LineRemovalVertical", resourceCulture);
            }
        }
        
        internal static string Lines {
            get {
                return ResourceManager.GetString("Lines", resourceCulture);
            }
        }
        
        internal static string LineThickness {
            get {
                return ResourceManager.GetString("LineThickness", resourceCulture);
            }
        }
        
        internal static string LineThicknessTip {
            get {
                return ResourceManager.GetString("LineThicknessTip", resourceCulture);
            }
        }
        
        internal static string Link {
            get {
                return ResourceManager.GetString("Link", resourceCulture);
            }
        }
        
        internal static string List {
            get {
                return ResourceManager.GetString("List", resourceCulture);
            }
        }
        
        internal static string Literal {
            get {
                return ResourceManager.GetString("Literal", resourceCulture);
            }
        }
        
        internal static string Load {
            get {
                return ResourceManager.GetString("Load", resourceCulture);
            }
        }
        
        internal static string LoadAnyEdge {
            get {
                return ResourceManager.GetString("LoadAnyEdge", resourceCulture);
            }
        }
        
        internal static string LoadAssemblyError {
            get {
                return ResourceManager.GetString("LoadAssemblyError", resourceCulture);
            }
        }
        
        internal static string LoadBatchError {
            get {
                return ResourceManager.GetString("LoadBatchError", resourceCulture);
            }
        }
        
        internal static string LoadBottomEdge {
            get {
                return ResourceManager.GetString("LoadBottomEdge", resourceCulture);
            }
        }
        
        internal static string LoadDllError {
            get {
                return ResourceManager.GetString("LoadDllError", resourceCulture);
            }
        }
        
        internal static string LoadIdrs {
            get {
                return ResourceManager.GetString("LoadIdrs", resourceCulture);
            }
        }
        
        internal static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        
        internal static string LoadingProject {
            get {
                return ResourceManager.GetString("LoadingProject", resourceCulture);
            }
        }
        
        internal static string LoadingProjectError {
            get {
                return ResourceManager.GetString("LoadingProjectError", resourceCulture);
            }
        }
        
        internal static string LoadLeftEdge {
            get {
                return ResourceManager.GetString("LoadLeftEdge", resourceCulture);
            }
        }
        
        internal static string LoadLongEdge {
            get {
                return ResourceManager.GetString("LoadLongEdge", resourceCulture);
            }
        }
        
        internal static string LoadPages {
            get {
                return ResourceManager.GetString("LoadPages", resourceCulture);
            }
        }
        
        internal static string LoadProject {
            get {
                return ResourceManager.GetString("LoadProject", resourceCulture);
            }
        }
        
        internal static string LoadProjectError {
            get {
                return ResourceManager.GetString("LoadProjectError", resourceCulture);
            }
        }
        
        internal static string LoadRightEdge {
            get {
                return ResourceManager.GetString("LoadRightEdge", resourceCulture);
            }
        }
        
        internal static string LoadScanProfile {
            get {
                return ResourceManager.GetString("LoadScanProfile", resourceCulture);
            }
        }
        
        internal static string LoadShortcutError {
            get {
                return ResourceManager.GetString("LoadShortcutError", resourceCulture);
            }
        }
        
        internal static string LoadShortEdge {
            get {
                return ResourceManager.GetString("LoadShortEdge", resourceCulture);
            }
        }
        
        internal static string LoadTopEdge {
            get {
                return ResourceManager.GetString("LoadTopEdge", resourceCulture);
            }
        }
        
        internal static string LoadZones {
            get {
                return ResourceManager.GetString("LoadZones", resourceCulture);
            }
        }
        
        internal static string LocalizedLabelTip {
            get {
                return ResourceManager.GetString("LocalizedLabelTip", resourceCulture);
            }
        }
        
        internal static string LocalProjects {
            get {
                return ResourceManager.GetString("LocalProjects", resourceCulture);
            }
        }
        
        internal static string LocalThresholds {
            get {
                return ResourceManager.GetString("LocalThresholds", resourceCulture);
            }
        }
        
        internal static string Location {
            get {
                return ResourceManager.GetString("Location", resourceCulture);
            }
        }
        
        internal static string Locations {
            get {
                return ResourceManager.GetString("Locations", resourceCulture);
            }
        }
        
        internal static string LocationSaveAsTip {
            get {
                return ResourceManager.GetString("LocationSaveAsTip", resourceCulture);
            }
        }
        
        internal static string Lock {
            get {
                return ResourceManager.GetString("Lock", resourceCulture);
            }
        }
        
        internal static string LockBatchError {
            get {
                return ResourceManager.GetString("LockBatchError", resourceCulture);
            }
        }
        
        internal static string Locked {
            get {
                return ResourceManager.GetString("Locked", resourceCulture);
            }
        }
        
        internal static string LockProjectError {
            get {
                return ResourceManager.GetString("LockProjectError", resourceCulture);
            }
        }
        
        internal static string Logging {
            get {
                return ResourceManager.GetString("Logging", resourceCulture);
            }
        }
        
        internal static string LogHierarchy {
            get {
                return ResourceManager.GetString("LogHierarchy", resourceCulture);
            }
        }
        
        internal static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }
        
        internal static string Login2 {
            get {
                return ResourceManager.GetString("Login2", resourceCulture);
            }
        }
        
        internal static string LoginFailedError {
            get {
                return ResourceManager.GetString("LoginFailedError", resourceCulture);
            }
        }
        
        internal static string LogInQuestion {
            get {
                return ResourceManager.GetString("LogInQuestion", resourceCulture);
            }
        }
        
        internal static string Logs {
            get {
                return ResourceManager.GetString("Logs", resourceCulture);
            }
        }
        
        internal static string LogSelection {
            get {
                return ResourceManager.GetString("LogSelection", resourceCulture);
            }
        }
        
        internal static string LogStats {
            get {
                return ResourceManager.GetString("LogStats", resourceCulture);
            }
        }
        
        internal static string Low {
            get {
                return ResourceManager.GetString("Low", resourceCulture);
            }
        }
        
        internal static string LZWCompression {
            get {
                return ResourceManager.GetString("LZWCompression", resourceCulture);
            }
        }
        
        internal static string Magenta {
            get {
                return ResourceManager.GetString("Magenta", resourceCulture);
            }
        }
        
        internal static string MailBody {
            get {
                return ResourceManager.GetString("MailBody", resourceCulture);
            }
        }
        
        internal static string MailConnectorRecipientError {
            get {
                return ResourceManager.GetString("MailConnectorRecipientError", resourceCulture);
            }
        }
        
        internal static string MailConnectorSenderError {
            get {
                return ResourceManager.GetString("MailConnectorSenderError", resourceCulture);
            }
        }
        
        internal static string MailDestinationSettingsTip {
            get {
                return ResourceManager.GetString("MailDestinationSettingsTip", resourceCulture);
            }
        }
        
        internal static string MailDiagnostic {
            get {
                return ResourceManager.GetString("MailDiagnostic", resourceCulture);
            }
        }
        
        internal static string MailFrom {
            get {
                return ResourceManager.GetString("MailFrom", resourceCulture);
            }
        }
        
        internal static string MailOriginals {
            get {
                return ResourceManager.GetString("MailOriginals", resourceCulture);
            }
        }
        
        internal static string MailServiceProvider {
            get {
                return ResourceManager.GetString("MailServiceProvider", resourceCulture);
            }
        }
        
        internal static string MailServiceProvider0 {
            get {
                return ResourceManager.GetString("MailServiceProvider0", resourceCulture);
            }
        }
        
        internal static string MailServiceProviders {
            get {
                return ResourceManager.GetString("MailServiceProviders", resourceCulture);
            }
        }
        
        internal static string MailServiceProviderSettingsError {
            get {
                return ResourceManager.GetString("MailServiceProviderSettingsError", resourceCulture);
            }
        }
        
        internal static string MailSettings {
            get {
                return ResourceManager.GetString("MailSettings", resourceCulture);
            }
        }
        
        internal static string MailSettings0 {
            get {
                return ResourceManager.GetString("MailSettings0", resourceCulture);
            }
        }
        
        internal static string MailSubject {
            get {
                return ResourceManager.GetString("MailSubject", resourceCulture);
            }
        }
        
        internal static string MailTooLarge {
            get {
                return ResourceManager.GetString("MailTooLarge", resourceCulture);
            }
        }
        
        internal static string maintenanceBannerTexts {
            get {
                return ResourceManager.GetString("maintenanceBannerTexts", resourceCulture);
            }
        }
        
        internal static string maintenanceBodyTexts {
            get {
                return ResourceManager.GetString("maintenanceBodyTexts", resourceCulture);
            }
        }
        
        internal static string MaintenanceMessageNotFound {
            get {
                return ResourceManager.GetString("MaintenanceMessageNotFound", resourceCulture);
            }
        }
        
        internal static string MajorVersion {
            get {
                return ResourceManager.GetString("MajorVersion", resourceCulture);
            }
        }
        
        internal static string MakeChoice {
            get {
                return ResourceManager.GetString("MakeChoice", resourceCulture);
            }
        }
        
        internal static string MakeHeight {
            get {
                return ResourceManager.GetString("MakeHeight", resourceCulture);
            }
        }
        
        internal static string MakeSize {
            get {
                return ResourceManager.GetString("MakeSize", resourceCulture);
            }
        }
        
        internal static string MakeWidth {
            get {
                return ResourceManager.GetString("MakeWidth", resourceCulture);
            }
        }
        
        internal static string Manage {
            get {
                return ResourceManager.GetString("Manage", resourceCulture);
            }
        }
        
        internal static string ManagedBatchNodeError {
            get {
                return ResourceManager.GetString("ManagedBatchNodeError", resourceCulture);
            }
        }
        
        internal static string ManagedProjectBatchError {
            get {
                return ResourceManager.GetString("ManagedProjectBatchError", resourceCulture);
            }
        }
        
        internal static string ManagedProjectChildError {
            get {
                return ResourceManager.GetString("ManagedProjectChildError", resourceCulture);
            }
        }
        
        internal static string ManagedProjectChildExpected {
            get {
                return ResourceManager.GetString("ManagedProjectChildExpected", resourceCulture);
            }
        }
        
        internal static string ManagedProjectCollectionTypeError {
            get {
                return ResourceManager.GetString("ManagedProjectCollectionTypeError", resourceCulture);
            }
        }
        
        internal static string ManagedProjectCreatedError {
            get {
                return ResourceManager.GetString("ManagedProjectCreatedError", resourceCulture);
            }
        }
    }
}
