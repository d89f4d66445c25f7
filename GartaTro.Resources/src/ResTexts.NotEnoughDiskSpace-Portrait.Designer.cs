namespace GartaTro.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class ResTexts {
        
        internal static string NotEnoughDiskSpace {
            get {
                return ResourceManager.GetString("NotEnoughDiskSpace", resourceCulture);
            }
        }
        
        internal static string NotEqualsExpr {
            get {
                return ResourceManager.GetString("NotEqualsExpr", resourceCulture);
            }
        }
        
        internal static string NotExpr {
            get {
                return ResourceManager.GetString("NotExpr", resourceCulture);
            }
        }
        
        internal static string NotImplemented {
            get {
                return ResourceManager.GetString("NotImplemented", resourceCulture);
            }
        }
        
        internal static string NotMatchingExpr {
            get {
                return ResourceManager.GetString("NotMatchingExpr", resourceCulture);
            }
        }
        
        internal static string NoTool {
            get {
                return ResourceManager.GetString("NoTool", resourceCulture);
            }
        }
        
        internal static string NotUniqueField {
            get {
                return ResourceManager.GetString("NotUniqueField", resourceCulture);
            }
        }
        
        internal static string NoUpdate {
            get {
                return ResourceManager.GetString("NoUpdate", resourceCulture);
            }
        }
        
        internal static string NoUserError {
            get {
                return ResourceManager.GetString("NoUserError", resourceCulture);
            }
        }
        
        internal static string NoUsernameError {
            get {
                return ResourceManager.GetString("NoUsernameError", resourceCulture);
            }
        }
        
        internal static string NoValidActivityError {
            get {
                return ResourceManager.GetString("NoValidActivityError", resourceCulture);
            }
        }
        
        internal static string NoValidBatchServiceLicense {
            get {
                return ResourceManager.GetString("NoValidBatchServiceLicense", resourceCulture);
            }
        }
        
        internal static string NoValidLicense0 {
            get {
                return ResourceManager.GetString("NoValidLicense0", resourceCulture);
            }
        }
        
        internal static string NoValue {
            get {
                return ResourceManager.GetString("NoValue", resourceCulture);
            }
        }
        
        internal static string NoValues {
            get {
                return ResourceManager.GetString("NoValues", resourceCulture);
            }
        }
        
        internal static string NoZoneMessage {
            get {
                return ResourceManager.GetString("NoZoneMessage", resourceCulture);
            }
        }
        
        internal static string NullException {
            get {
                return ResourceManager.GetString("NullException", resourceCulture);
            }
        }
        
        internal static string NullMailConnectorSettingsError {
            get {
                return ResourceManager.GetString("NullMailConnectorSettingsError", resourceCulture);
            }
        }
        
        internal static string NullProperties {
            get {
                return ResourceManager.GetString("NullProperties", resourceCulture);
            }
        }
        
        internal static string Number {
            get {
                return ResourceManager.GetString("Number", resourceCulture);
            }
        }
        
        internal static string ObjectClass {
            get {
                return ResourceManager.GetString("ObjectClass", resourceCulture);
            }
        }
        
        internal static string ObjectType {
            get {
                return ResourceManager.GetString("ObjectType", resourceCulture);
            }
        }
        
        internal static string OCRA1Alphanumeric {
            get {
                return ResourceManager.GetString("OCRA1Alphanumeric", resourceCulture);
            }
        }
        
        internal static string OCRA1EuroBanking {
            get {
                return ResourceManager.GetString("OCRA1EuroBanking", resourceCulture);
            }
        }
        
        internal static string OCRA1Numeric {
            get {
                return ResourceManager.GetString("OCRA1Numeric", resourceCulture);
            }
        }
        
        internal static string OCRB1Alphanumeric {
            get {
                return ResourceManager.GetString("OCRB1Alphanumeric", resourceCulture);
            }
        }
        
        internal static string OCRB1EuroBanking {
            get {
                return ResourceManager.GetString("OCRB1EuroBanking", resourceCulture);
            }
        }
        
        internal static string OCRB1Numeric {
            get {
                return ResourceManager.GetString("OCRB1Numeric", resourceCulture);
            }
        }
        
        internal static string OcrCharSet {
            get {
                return ResourceManager.GetString("OcrCharSet", resourceCulture);
            }
        }
        
        internal static string OCRLanguage {
            get {
                return ResourceManager.GetString("OCRLanguage", resourceCulture);
            }
        }
        
        internal static string OcrResults {
            get {
                return ResourceManager.GetString("OcrResults", resourceCulture);
            }
        }
        
        internal static string OcrSettings {
            get {
                return ResourceManager.GetString("OcrSettings", resourceCulture);
            }
        }
        
        internal static string Odd {
            get {
                return ResourceManager.GetString("Odd", resourceCulture);
            }
        }
        
        internal static string Of {
            get {
                return ResourceManager.GetString("Of", resourceCulture);
            }
        }
        
        internal static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        internal static string OldPassword {
            get {
                return ResourceManager.GetString("OldPassword", resourceCulture);
            }
        }
        
        internal static string OnClosingWait {
            get {
                return ResourceManager.GetString("OnClosingWait", resourceCulture);
            }
        }
        
        internal static string OneBatch {
            get {
                return ResourceManager.GetString("OneBatch", resourceCulture);
            }
        }
        
        internal static string OneBatchType {
            get {
                return ResourceManager.GetString("OneBatchType", resourceCulture);
            }
        }
        
        internal static string OneDocument {
            get {
                return ResourceManager.GetString("OneDocument", resourceCulture);
            }
        }
        
        internal static string OneDocumentType {
            get {
                return ResourceManager.GetString("OneDocumentType", resourceCulture);
            }
        }
        
        internal static string OnePage {
            get {
                return ResourceManager.GetString("OnePage", resourceCulture);
            }
        }
        
        internal static string OnePageType {
            get {
                return ResourceManager.GetString("OnePageType", resourceCulture);
            }
        }
        
        internal static string OnEveryFile {
            get {
                return ResourceManager.GetString("OnEveryFile", resourceCulture);
            }
        }
        
        internal static string OnEveryFolder {
            get {
                return ResourceManager.GetString("OnEveryFolder", resourceCulture);
            }
        }
        
        internal static string OnEveryPage {
            get {
                return ResourceManager.GetString("OnEveryPage", resourceCulture);
            }
        }
        
        internal static string OnHold {
            get {
                return ResourceManager.GetString("OnHold", resourceCulture);
            }
        }
        
        internal static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }
        
        internal static string OpenDialog {
            get {
                return ResourceManager.GetString("OpenDialog", resourceCulture);
            }
        }
        
        internal static string OpenDocumentPassword {
            get {
                return ResourceManager.GetString("OpenDocumentPassword", resourceCulture);
            }
        }
        
        internal static string OpenFileError {
            get {
                return ResourceManager.GetString("OpenFileError", resourceCulture);
            }
        }
        
        internal static string OpenForm {
            get {
                return ResourceManager.GetString("OpenForm", resourceCulture);
            }
        }
        
        internal static string OpeningDot {
            get {
                return ResourceManager.GetString("OpeningDot", resourceCulture);
            }
        }
        
        internal static string OpeningProject {
            get {
                return ResourceManager.GetString("OpeningProject", resourceCulture);
            }
        }
        
        internal static string OpenProjectError {
            get {
                return ResourceManager.GetString("OpenProjectError", resourceCulture);
            }
        }
        
        internal static string OpenProjectExpected {
            get {
                return ResourceManager.GetString("OpenProjectExpected", resourceCulture);
            }
        }
        
        internal static string OpenProjectImportBatch {
            get {
                return ResourceManager.GetString("OpenProjectImportBatch", resourceCulture);
            }
        }
        
        internal static string OpenProjectTip {
            get {
                return ResourceManager.GetString("OpenProjectTip", resourceCulture);
            }
        }
        
        internal static string OpenRecent {
            get {
                return ResourceManager.GetString("OpenRecent", resourceCulture);
            }
        }
        
        internal static string OpenRecentTip {
            get {
                return ResourceManager.GetString("OpenRecentTip", resourceCulture);
            }
        }
        
        internal static string OpenShortcutError {
            get {
                return ResourceManager.GetString("OpenShortcutError", resourceCulture);
            }
        }
        
        internal static string OpenStreamError {
            get {
                return ResourceManager.GetString("OpenStreamError", resourceCulture);
            }
        }
        
        internal static string Operations {
            get {
                return ResourceManager.GetString("Operations", resourceCulture);
            }
        }
        
        internal static string OperationWillBeAppliedOn {
            get {
                return ResourceManager.GetString("OperationWillBeAppliedOn", resourceCulture);
            }
        }
        
        internal static string Operator {
            get {
                return ResourceManager.GetString("Operator", resourceCulture);
            }
        }
        
        internal static string Operators {
            get {
                return ResourceManager.GetString("Operators", resourceCulture);
            }
        }
        
        internal static string OptimizeResolution {
            get {
                return ResourceManager.GetString("OptimizeResolution", resourceCulture);
            }
        }
        
        internal static string Options {
            get {
                return ResourceManager.GetString("Options", resourceCulture);
            }
        }
        
        internal static string OptionsDot {
            get {
                return ResourceManager.GetString("OptionsDot", resourceCulture);
            }
        }
        
        internal static string OptionsTip {
            get {
                return ResourceManager.GetString("OptionsTip", resourceCulture);
            }
        }
        
        internal static string Orange {
            get {
                return ResourceManager.GetString("Orange", resourceCulture);
            }
        }
        
        internal static string OrangeRed {
            get {
                return ResourceManager.GetString("OrangeRed", resourceCulture);
            }
        }
        
        internal static string Order {
            get {
                return ResourceManager.GetString("Order", resourceCulture);
            }
        }
        
        internal static string OrderTip {
            get {
                return ResourceManager.GetString("OrderTip", resourceCulture);
            }
        }
        
        internal static string OrExpr {
            get {
                return ResourceManager.GetString("OrExpr", resourceCulture);
            }
        }
        
        internal static string Organize {
            get {
                return ResourceManager.GetString("Organize", resourceCulture);
            }
        }
        
        internal static string OrganizeTip {
            get {
                return ResourceManager.GetString("OrganizeTip", resourceCulture);
            }
        }
        
        internal static string OrganizeTypes {
            get {
                return ResourceManager.GetString("OrganizeTypes", resourceCulture);
            }
        }
        
        internal static string OrGroup {
            get {
                return ResourceManager.GetString("OrGroup", resourceCulture);
            }
        }
        
        internal static string Orientation {
            get {
                return ResourceManager.GetString("Orientation", resourceCulture);
            }
        }
        
        internal static string Original {
            get {
                return ResourceManager.GetString("Original", resourceCulture);
            }
        }
        
        internal static string OriginalLayout {
            get {
                return ResourceManager.GetString("OriginalLayout", resourceCulture);
            }
        }
        
        internal static string Other {
            get {
                return ResourceManager.GetString("Other", resourceCulture);
            }
        }
        
        internal static string Out {
            get {
                return ResourceManager.GetString("Out", resourceCulture);
            }
        }
        
        internal static string Output {
            get {
                return ResourceManager.GetString("Output", resourceCulture);
            }
        }
        
        internal static string OutputDestination {
            get {
                return ResourceManager.GetString("OutputDestination", resourceCulture);
            }
        }
        
        internal static string OutputDirectories {
            get {
                return ResourceManager.GetString("OutputDirectories", resourceCulture);
            }
        }
        
        internal static string OutputDot {
            get {
                return ResourceManager.GetString("OutputDot", resourceCulture);
            }
        }
        
        internal static string OutputFormat {
            get {
                return ResourceManager.GetString("OutputFormat", resourceCulture);
            }
        }
        
        internal static string OutputImageType {
            get {
                return ResourceManager.GetString("OutputImageType", resourceCulture);
            }
        }
        
        internal static string OutputMode {
            get {
                return ResourceManager.GetString("OutputMode", resourceCulture);
            }
        }
        
        internal static string OutputPathExistError {
            get {
                return ResourceManager.GetString("OutputPathExistError", resourceCulture);
            }
        }
        
        internal static string Outputs {
            get {
                return ResourceManager.GetString("Outputs", resourceCulture);
            }
        }
        
        internal static string OutputTypeTypeError {
            get {
                return ResourceManager.GetString("OutputTypeTypeError", resourceCulture);
            }
        }
        
        internal static string OutputWillBeAppliedTo {
            get {
                return ResourceManager.GetString("OutputWillBeAppliedTo", resourceCulture);
            }
        }
        
        internal static string Overrule {
            get {
                return ResourceManager.GetString("Overrule", resourceCulture);
            }
        }
        
        internal static string Overwrite {
            get {
                return ResourceManager.GetString("Overwrite", resourceCulture);
            }
        }
        
        internal static string OverwriteExistingFiles {
            get {
                return ResourceManager.GetString("OverwriteExistingFiles", resourceCulture);
            }
        }
        
        internal static string OverwriteExistingShortcut {
            get {
                return ResourceManager.GetString("OverwriteExistingShortcut", resourceCulture);
            }
        }
        
        internal static string Owner {
            get {
                return ResourceManager.GetString("Owner", resourceCulture);
            }
        }
        
        internal static string OwnerLockError {
            get {
                return ResourceManager.GetString("OwnerLockError", resourceCulture);
            }
        }
        
        internal static string Packbits {
            get {
                return ResourceManager.GetString("Packbits", resourceCulture);
            }
        }
        
        internal static string Page {
            get {
                return ResourceManager.GetString("Page", resourceCulture);
            }
        }
        
        internal static string page_s_ {
            get {
                return ResourceManager.GetString("page(s)", resourceCulture);
            }
        }
        
        internal static string PageA3 {
            get {
                return ResourceManager.GetString("PageA3", resourceCulture);
            }
        }
        
        internal static string PageA4 {
            get {
                return ResourceManager.GetString("PageA4", resourceCulture);
            }
        }
        
        internal static string PageA5 {
            get {
                return ResourceManager.GetString("PageA5", resourceCulture);
            }
        }
        
        internal static string PageA6 {
            get {
                return ResourceManager.GetString("PageA6", resourceCulture);
            }
        }
        
        internal static string PageA7 {
            get {
                return ResourceManager.GetString("PageA7", resourceCulture);
            }
        }
        
        internal static string PageAnchor {
            get {
                return ResourceManager.GetString("PageAnchor", resourceCulture);
            }
        }
        
        internal static string PageAUTO_SIZE_PAGE {
            get {
                return ResourceManager.GetString("PageAUTO_SIZE_PAGE", resourceCulture);
            }
        }
        
        internal static string PageAUTO_SIZE_STD_PAGE {
            get {
                return ResourceManager.GetString("PageAUTO_SIZE_STD_PAGE", resourceCulture);
            }
        }
        
        internal static string PageBUSINESSCARD {
            get {
                return ResourceManager.GetString("PageBUSINESSCARD", resourceCulture);
            }
        }
        
        internal static string PageCleanUp {
            get {
                return ResourceManager.GetString("PageCleanUp", resourceCulture);
            }
        }
        
        internal static string PageColor {
            get {
                return ResourceManager.GetString("PageColor", resourceCulture);
            }
        }
        
        internal static string PageCount {
            get {
                return ResourceManager.GetString("PageCount", resourceCulture);
            }
        }
        
        internal static string PageCounter {
            get {
                return ResourceManager.GetString("PageCounter", resourceCulture);
            }
        }
        
        internal static string PageCUSTOM {
            get {
                return ResourceManager.GetString("PageCUSTOM", resourceCulture);
            }
        }
        
        internal static string PageDeleteTip {
            get {
                return ResourceManager.GetString("PageDeleteTip", resourceCulture);
            }
        }
        
        internal static string PageEXTRA_LONG {
            get {
                return ResourceManager.GetString("PageEXTRA_LONG", resourceCulture);
            }
        }
        
        internal static string PageIdentification {
            get {
                return ResourceManager.GetString("PageIdentification", resourceCulture);
            }
        }
        
        internal static string PageImages {
            get {
                return ResourceManager.GetString("PageImages", resourceCulture);
            }
        }
        
        internal static string PageIndexes {
            get {
                return ResourceManager.GetString("PageIndexes", resourceCulture);
            }
        }
        
        internal static string PageISOB5 {
            get {
                return ResourceManager.GetString("PageISOB5", resourceCulture);
            }
        }
        
        internal static string PageISOB6 {
            get {
                return ResourceManager.GetString("PageISOB6", resourceCulture);
            }
        }
        
        internal static string PageJISB5 {
            get {
                return ResourceManager.GetString("PageJISB5", resourceCulture);
            }
        }
        
        internal static string PageLayout {
            get {
                return ResourceManager.GetString("PageLayout", resourceCulture);
            }
        }
        
        internal static string PageLayout0 {
            get {
                return ResourceManager.GetString("PageLayout0", resourceCulture);
            }
        }
        
        internal static string PageLONG {
            get {
                return ResourceManager.GetString("PageLONG", resourceCulture);
            }
        }
        
        internal static string PageMAXIMUM {
            get {
                return ResourceManager.GetString("PageMAXIMUM", resourceCulture);
            }
        }
        
        internal static string PageNameExist {
            get {
                return ResourceManager.GetString("PageNameExist", resourceCulture);
            }
        }
        
        internal static string PageNumber {
            get {
                return ResourceManager.GetString("PageNumber", resourceCulture);
            }
        }
        
        internal static string PageNumberError {
            get {
                return ResourceManager.GetString("PageNumberError", resourceCulture);
            }
        }
        
        internal static string PageNumberIs {
            get {
                return ResourceManager.GetString("PageNumberIs", resourceCulture);
            }
        }
        
        internal static string PageOrientation {
            get {
                return ResourceManager.GetString("PageOrientation", resourceCulture);
            }
        }
        
        internal static string PageOrientationSimple {
            get {
                return ResourceManager.GetString("PageOrientationSimple", resourceCulture);
            }
        }
        
        internal static string PageProperties {
            get {
                return ResourceManager.GetString("PageProperties", resourceCulture);
            }
        }
        
        internal static string PageResults {
            get {
                return ResourceManager.GetString("PageResults", resourceCulture);
            }
        }
        
        internal static string Pages {
            get {
                return ResourceManager.GetString("Pages", resourceCulture);
            }
        }
        
        internal static string PagesDot {
            get {
                return ResourceManager.GetString("PagesDot", resourceCulture);
            }
        }
        
        internal static string PageSeparation {
            get {
                return ResourceManager.GetString("PageSeparation", resourceCulture);
            }
        }
        
        internal static string PageShortA3 {
            get {
                return ResourceManager.GetString("PageShortA3", resourceCulture);
            }
        }
        
        internal static string PageShortA4 {
            get {
                return ResourceManager.GetString("PageShortA4", resourceCulture);
            }
        }
        
        internal static string PageShortA5 {
            get {
                return ResourceManager.GetString("PageShortA5", resourceCulture);
            }
        }
        
        internal static string PageShortA6 {
            get {
                return ResourceManager.GetString("PageShortA6", resourceCulture);
            }
        }
        
        internal static string PageShortA7 {
            get {
                return ResourceManager.GetString("PageShortA7", resourceCulture);
            }
        }
        
        internal static string PageShortAUTO_SIZE_PAGE {
            get {
                return ResourceManager.GetString("PageShortAUTO_SIZE_PAGE", resourceCulture);
            }
        }
        
        internal static string PageShortAUTO_SIZE_STD_PAGE {
            get {
                return ResourceManager.GetString("PageShortAUTO_SIZE_STD_PAGE", resourceCulture);
            }
        }
        
        internal static string PageShortBUSINESSCARD {
            get {
                return ResourceManager.GetString("PageShortBUSINESSCARD", resourceCulture);
            }
        }
        
        internal static string PageShortCUSTOM {
            get {
                return ResourceManager.GetString("PageShortCUSTOM", resourceCulture);
            }
        }
        
        internal static string PageShortEXTRA_LONG {
            get {
                return ResourceManager.GetString("PageShortEXTRA_LONG", resourceCulture);
            }
        }
        
        internal static string PageShortInfo {
            get {
                return ResourceManager.GetString("PageShortInfo", resourceCulture);
            }
        }
        
        internal static string PageShortISOB5 {
            get {
                return ResourceManager.GetString("PageShortISOB5", resourceCulture);
            }
        }
        
        internal static string PageShortISOB6 {
            get {
                return ResourceManager.GetString("PageShortISOB6", resourceCulture);
            }
        }
        
        internal static string PageShortJISB5 {
            get {
                return ResourceManager.GetString("PageShortJISB5", resourceCulture);
            }
        }
        
        internal static string PageShortLONG {
            get {
                return ResourceManager.GetString("PageShortLONG", resourceCulture);
            }
        }
        
        internal static string PageShortMAXIMUM {
            get {
                return ResourceManager.GetString("PageShortMAXIMUM", resourceCulture);
            }
        }
        
        internal static string PageShortUSCHECK {
            get {
                return ResourceManager.GetString("PageShortUSCHECK", resourceCulture);
            }
        }
        
        internal static string PageShortUSEXECUTIVE {
            get {
                return ResourceManager.GetString("PageShortUSEXECUTIVE", resourceCulture);
            }
        }
        
        internal static string PageShortUSLEDGER {
            get {
                return ResourceManager.GetString("PageShortUSLEDGER", resourceCulture);
            }
        }
        
        internal static string PageShortUSLEGAL {
            get {
                return ResourceManager.GetString("PageShortUSLEGAL", resourceCulture);
            }
        }
        
        internal static string PageShortUSLETTER {
            get {
                return ResourceManager.GetString("PageShortUSLETTER", resourceCulture);
            }
        }
        
        internal static string PageShortUSSTATEMENT {
            get {
                return ResourceManager.GetString("PageShortUSSTATEMENT", resourceCulture);
            }
        }
        
        internal static string PageSize {
            get {
                return ResourceManager.GetString("PageSize", resourceCulture);
            }
        }
        
        internal static string PageSize0 {
            get {
                return ResourceManager.GetString("PageSize0", resourceCulture);
            }
        }
        
        internal static string PagesLower {
            get {
                return ResourceManager.GetString("PagesLower", resourceCulture);
            }
        }
        
        internal static string PagesManuallyDeleted {
            get {
                return ResourceManager.GetString("PagesManuallyDeleted", resourceCulture);
            }
        }
        
        internal static string PagesMin {
            get {
                return ResourceManager.GetString("PagesMin", resourceCulture);
            }
        }
        
        internal static string PagesSaved {
            get {
                return ResourceManager.GetString("PagesSaved", resourceCulture);
            }
        }
        
        internal static string PageUSCHECK {
            get {
                return ResourceManager.GetString("PageUSCHECK", resourceCulture);
            }
        }
        
        internal static string PageUSEXECUTIVE {
            get {
                return ResourceManager.GetString("PageUSEXECUTIVE", resourceCulture);
            }
        }
        
        internal static string PageUSLEDGER {
            get {
                return ResourceManager.GetString("PageUSLEDGER", resourceCulture);
            }
        }
        
        internal static string PageUSLEGAL {
            get {
                return ResourceManager.GetString("PageUSLEGAL", resourceCulture);
            }
        }
        
        internal static string PageUSLETTER {
            get {
                return ResourceManager.GetString("PageUSLETTER", resourceCulture);
            }
        }
        
        internal static string PageUSSTATEMENT {
            get {
                return ResourceManager.GetString("PageUSSTATEMENT", resourceCulture);
            }
        }
        
        internal static string PageValidity {
            get {
                return ResourceManager.GetString("PageValidity", resourceCulture);
            }
        }
        
        internal static string PageValue {
            get {
                return ResourceManager.GetString("PageValue", resourceCulture);
            }
        }
        
        internal static string Pan {
            get {
                return ResourceManager.GetString("Pan", resourceCulture);
            }
        }
        
        internal static string PanTip {
            get {
                return ResourceManager.GetString("PanTip", resourceCulture);
            }
        }
        
        internal static string PanZoom {
            get {
                return ResourceManager.GetString("PanZoom", resourceCulture);
            }
        }
        
        internal static string PaperSize {
            get {
                return ResourceManager.GetString("PaperSize", resourceCulture);
            }
        }
        
        internal static string Parameter {
            get {
                return ResourceManager.GetString("Parameter", resourceCulture);
            }
        }
        
        internal static string Parameters {
            get {
                return ResourceManager.GetString("Parameters", resourceCulture);
            }
        }
        
        internal static string ParametersSimple {
            get {
                return ResourceManager.GetString("ParametersSimple", resourceCulture);
            }
        }
        
        internal static string ParentNotInTree {
            get {
                return ResourceManager.GetString("ParentNotInTree", resourceCulture);
            }
        }
        
        internal static string PartialDetection {
            get {
                return ResourceManager.GetString("PartialDetection", resourceCulture);
            }
        }
        
        internal static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        internal static string PasswordSimple {
            get {
                return ResourceManager.GetString("PasswordSimple", resourceCulture);
            }
        }
        
        internal static string PasswordsMustMatch {
            get {
                return ResourceManager.GetString("PasswordsMustMatch", resourceCulture);
            }
        }
        
        internal static string Paste {
            get {
                return ResourceManager.GetString("Paste", resourceCulture);
            }
        }
        
        internal static string PasteAfterTip {
            get {
                return ResourceManager.GetString("PasteAfterTip", resourceCulture);
            }
        }
        
        internal static string PasteElementTip {
            get {
                return ResourceManager.GetString("PasteElementTip", resourceCulture);
            }
        }
        
        internal static string PasteInsideTip {
            get {
                return ResourceManager.GetString("PasteInsideTip", resourceCulture);
            }
        }
        
        internal static string PasteTip {
            get {
                return ResourceManager.GetString("PasteTip", resourceCulture);
            }
        }
        
        internal static string PasteTipTitle {
            get {
                return ResourceManager.GetString("PasteTipTitle", resourceCulture);
            }
        }
        
        internal static string Pasting {
            get {
                return ResourceManager.GetString("Pasting", resourceCulture);
            }
        }
        
        internal static string Patch {
            get {
                return ResourceManager.GetString("Patch", resourceCulture);
            }
        }
        
        internal static string Patchcode {
            get {
                return ResourceManager.GetString("Patchcode", resourceCulture);
            }
        }
        
        internal static string Path {
            get {
                return ResourceManager.GetString("Path", resourceCulture);
            }
        }
        
        internal static string PathError {
            get {
                return ResourceManager.GetString("PathError", resourceCulture);
            }
        }
        
        internal static string PathLockUserError {
            get {
                return ResourceManager.GetString("PathLockUserError", resourceCulture);
            }
        }
        
        internal static string PathSimple {
            get {
                return ResourceManager.GetString("PathSimple", resourceCulture);
            }
        }
        
        internal static string PatternMismatch {
            get {
                return ResourceManager.GetString("PatternMismatch", resourceCulture);
            }
        }
        
        internal static string Pause {
            get {
                return ResourceManager.GetString("Pause", resourceCulture);
            }
        }
        
        internal static string Pdf {
            get {
                return ResourceManager.GetString("Pdf", resourceCulture);
            }
        }
        
        internal static string PDF_A {
            get {
                return ResourceManager.GetString("PDF/A", resourceCulture);
            }
        }
        
        internal static string PDFAFileTypeSettings {
            get {
                return ResourceManager.GetString("PDFAFileTypeSettings", resourceCulture);
            }
        }
        
        internal static string PDFFileTypeSettings {
            get {
                return ResourceManager.GetString("PDFFileTypeSettings", resourceCulture);
            }
        }
        
        internal static string PDFFormat {
            get {
                return ResourceManager.GetString("PDFFormat", resourceCulture);
            }
        }
        
        internal static string PDFiHQCFormat {
            get {
                return ResourceManager.GetString("PDFiHQCFormat", resourceCulture);
            }
        }
        
        internal static string PDFImage {
            get {
                return ResourceManager.GetString("PDFImage", resourceCulture);
            }
        }
        
        internal static string PDFImageFileTypeSettings {
            get {
                return ResourceManager.GetString("PDFImageFileTypeSettings", resourceCulture);
            }
        }
        
        internal static string PDFImport {
            get {
                return ResourceManager.GetString("PDFImport", resourceCulture);
            }
        }
        
        internal static string PDFSearchable {
            get {
                return ResourceManager.GetString("PDFSearchable", resourceCulture);
            }
        }
        
        internal static string PDFSearchableFileTypeSettings {
            get {
                return ResourceManager.GetString("PDFSearchableFileTypeSettings", resourceCulture);
            }
        }
        
        internal static string PDFSettings {
            get {
                return ResourceManager.GetString("PDFSettings", resourceCulture);
            }
        }
        
        internal static string Pending {
            get {
                return ResourceManager.GetString("Pending", resourceCulture);
            }
        }
        
        internal static string PerBatch {
            get {
                return ResourceManager.GetString("PerBatch", resourceCulture);
            }
        }
        
        internal static string Percent {
            get {
                return ResourceManager.GetString("Percent", resourceCulture);
            }
        }
        
        internal static string Percentage {
            get {
                return ResourceManager.GetString("Percentage", resourceCulture);
            }
        }
        
        internal static string PerDocument {
            get {
                return ResourceManager.GetString("PerDocument", resourceCulture);
            }
        }
        
        internal static string Period {
            get {
                return ResourceManager.GetString("Period", resourceCulture);
            }
        }
        
        internal static string Permission {
            get {
                return ResourceManager.GetString("Permission", resourceCulture);
            }
        }
        
        internal static string PermissionCollectionTypeError {
            get {
                return ResourceManager.GetString("PermissionCollectionTypeError", resourceCulture);
            }
        }
        
        internal static string PermissionNameEmptyError {
            get {
                return ResourceManager.GetString("PermissionNameEmptyError", resourceCulture);
            }
        }
        
        internal static string Permissions {
            get {
                return ResourceManager.GetString("Permissions", resourceCulture);
            }
        }
        
        internal static string Permissions0 {
            get {
                return ResourceManager.GetString("Permissions0", resourceCulture);
            }
        }
        
        internal static string PermissionTypeError {
            get {
                return ResourceManager.GetString("PermissionTypeError", resourceCulture);
            }
        }
        
        internal static string PersonalIconTip {
            get {
                return ResourceManager.GetString("PersonalIconTip", resourceCulture);
            }
        }
        
        internal static string Phone {
            get {
                return ResourceManager.GetString("Phone", resourceCulture);
            }
        }
        
        internal static string PhotoFactor {
            get {
                return ResourceManager.GetString("PhotoFactor", resourceCulture);
            }
        }
        
        internal static string Pixel {
            get {
                return ResourceManager.GetString("Pixel", resourceCulture);
            }
        }
        
        internal static string PixelPerInch {
            get {
                return ResourceManager.GetString("PixelPerInch", resourceCulture);
            }
        }
        
        internal static string Pixels {
            get {
                return ResourceManager.GetString("Pixels", resourceCulture);
            }
        }
        
        internal static string PleaseConfigure {
            get {
                return ResourceManager.GetString("PleaseConfigure", resourceCulture);
            }
        }
        
        internal static string PleaseSpecifyPath {
            get {
                return ResourceManager.GetString("PleaseSpecifyPath", resourceCulture);
            }
        }
        
        internal static string Plugin {
            get {
                return ResourceManager.GetString("Plugin", resourceCulture);
            }
        }
        
        internal static string PluginCError {
            get {
                return ResourceManager.GetString("PluginCError", resourceCulture);
            }
        }
        
        internal static string PluginCException {
            get {
                return ResourceManager.GetString("PluginCException", resourceCulture);
            }
        }
        
        internal static string PluginEnd {
            get {
                return ResourceManager.GetString("PluginEnd", resourceCulture);
            }
        }
        
        internal static string PluginError {
            get {
                return ResourceManager.GetString("PluginError", resourceCulture);
            }
        }
        
        internal static string Plugins {
            get {
                return ResourceManager.GetString("Plugins", resourceCulture);
            }
        }
        
        internal static string PluginSelector {
            get {
                return ResourceManager.GetString("PluginSelector", resourceCulture);
            }
        }
        
        internal static string PluginSelectorDesc {
            get {
                return ResourceManager.GetString("PluginSelectorDesc", resourceCulture);
            }
        }
        
        internal static string PMDataError {
            get {
                return ResourceManager.GetString("PMDataError", resourceCulture);
            }
        }
        
        internal static string PNGFileTypeSettings {
            get {
                return ResourceManager.GetString("PNGFileTypeSettings", resourceCulture);
            }
        }
        
        internal static string PNGSettings {
            get {
                return ResourceManager.GetString("PNGSettings", resourceCulture);
            }
        }
        
        internal static string PoorMatching {
            get {
                return ResourceManager.GetString("PoorMatching", resourceCulture);
            }
        }
        
        internal static string Popup {
            get {
                return ResourceManager.GetString("Popup", resourceCulture);
            }
        }
        
        internal static string Port {
            get {
                return ResourceManager.GetString("Port", resourceCulture);
            }
        }
        
        internal static string Portrait {
            get {
                return ResourceManager.GetString("Portrait", resourceCulture);
            }
        }
    }
}
