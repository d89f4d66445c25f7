namespace GartaTro.Resources {
    using System;
    
    
    internal partial class ResTexts {
        
        internal static string FileFilterPNG {
            get {
                return ResourceManager.GetString("FileFilterPNG", resourceCulture);
            }
        }
        
        internal static string FileFilterPPT {
            get {
                return ResourceManager.GetString("FileFilterPPT", resourceCulture);
            }
        }
        
        internal static string FileFilterRTF {
            get {
                return ResourceManager.GetString("FileFilterRTF", resourceCulture);
            }
        }
        
        internal static string FileFilterTIF {
            get {
                return ResourceManager.GetString("FileFilterTIF", resourceCulture);
            }
        }
        
        internal static string FileFilterTIFF {
            get {
                return ResourceManager.GetString("FileFilterTIFF", resourceCulture);
            }
        }
        
        internal static string FileFilterTXT {
            get {
                return ResourceManager.GetString("FileFilterTXT", resourceCulture);
            }
        }
        
        internal static string FileFilterWORD {
            get {
                return ResourceManager.GetString("FileFilterWORD", resourceCulture);
            }
        }
        
        internal static string FileFilterXPS {
            get {
                return ResourceManager.GetString("FileFilterXPS", resourceCulture);
            }
        }
        
        internal static string FileFormat {
            get {
                return ResourceManager.GetString("FileFormat", resourceCulture);
            }
        }
        
        internal static string fileInUseInstallTexts {
            get {
                return ResourceManager.GetString("fileInUseInstallTexts", resourceCulture);
            }
        }
        
        internal static string fileInUseRemoveTexts {
            get {
                return ResourceManager.GetString("fileInUseRemoveTexts", resourceCulture);
            }
        }
        
        internal static string FileNetDestination {
            get {
                return ResourceManager.GetString("FileNetDestination", resourceCulture);
            }
        }
        
        internal static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }
        
        internal static string FileNotFound0 {
            get {
                return ResourceManager.GetString("FileNotFound0", resourceCulture);
            }
        }
        
        internal static string FileNotFoundC0 {
            get {
                return ResourceManager.GetString("FileNotFoundC0", resourceCulture);
            }
        }
        
        internal static string FileRequestedError {
            get {
                return ResourceManager.GetString("FileRequestedError", resourceCulture);
            }
        }
        
        internal static string FileRequestedExistError {
            get {
                return ResourceManager.GetString("FileRequestedExistError", resourceCulture);
            }
        }
        
        internal static string Files {
            get {
                return ResourceManager.GetString("Files", resourceCulture);
            }
        }
        
        internal static string FilesCreated {
            get {
                return ResourceManager.GetString("FilesCreated", resourceCulture);
            }
        }
        
        internal static string FilesInUse {
            get {
                return ResourceManager.GetString("FilesInUse", resourceCulture);
            }
        }
        
        internal static string FileSize {
            get {
                return ResourceManager.GetString("FileSize", resourceCulture);
            }
        }
        
        internal static string FileSizePoint {
            get {
                return ResourceManager.GetString("FileSizePoint", resourceCulture);
            }
        }
        
        internal static string FileSizeTooLarge {
            get {
                return ResourceManager.GetString("FileSizeTooLarge", resourceCulture);
            }
        }
        
        internal static string FileType {
            get {
                return ResourceManager.GetString("FileType", resourceCulture);
            }
        }
        
        internal static string FileType0 {
            get {
                return ResourceManager.GetString("FileType0", resourceCulture);
            }
        }
        
        internal static string FileTypeSettings {
            get {
                return ResourceManager.GetString("FileTypeSettings", resourceCulture);
            }
        }
        
        internal static string FileTypeTip {
            get {
                return ResourceManager.GetString("FileTypeTip", resourceCulture);
            }
        }
        
        internal static string FileUpload {
            get {
                return ResourceManager.GetString("FileUpload", resourceCulture);
            }
        }
        
        internal static string Fill {
            get {
                return ResourceManager.GetString("Fill", resourceCulture);
            }
        }
        
        internal static string FillRegion {
            get {
                return ResourceManager.GetString("FillRegion", resourceCulture);
            }
        }
        
        internal static string FillWillNotBeCopied {
            get {
                return ResourceManager.GetString("FillWillNotBeCopied", resourceCulture);
            }
        }
        
        internal static string Filter {
            get {
                return ResourceManager.GetString("Filter", resourceCulture);
            }
        }
        
        internal static string FilterBlank {
            get {
                return ResourceManager.GetString("FilterBlank", resourceCulture);
            }
        }
        
        internal static string FilterBy {
            get {
                return ResourceManager.GetString("FilterBy", resourceCulture);
            }
        }
        
        internal static string FilterDeleted {
            get {
                return ResourceManager.GetString("FilterDeleted", resourceCulture);
            }
        }
        
        internal static string FilterExported {
            get {
                return ResourceManager.GetString("FilterExported", resourceCulture);
            }
        }
        
        internal static string FilterTagged {
            get {
                return ResourceManager.GetString("FilterTagged", resourceCulture);
            }
        }
        
        internal static string FilterValid {
            get {
                return ResourceManager.GetString("FilterValid", resourceCulture);
            }
        }
        
        internal static string Find {
            get {
                return ResourceManager.GetString("Find", resourceCulture);
            }
        }
        
        internal static string FindBarcodes {
            get {
                return ResourceManager.GetString("FindBarcodes", resourceCulture);
            }
        }
        
        internal static string FindNext {
            get {
                return ResourceManager.GetString("FindNext", resourceCulture);
            }
        }
        
        internal static string FindNextTip {
            get {
                return ResourceManager.GetString("FindNextTip", resourceCulture);
            }
        }
        
        internal static string FindText {
            get {
                return ResourceManager.GetString("FindText", resourceCulture);
            }
        }
        
        internal static string FindTextTip {
            get {
                return ResourceManager.GetString("FindTextTip", resourceCulture);
            }
        }
        
        internal static string FinePitch {
            get {
                return ResourceManager.GetString("FinePitch", resourceCulture);
            }
        }
        
        internal static string FingerPrint {
            get {
                return ResourceManager.GetString("FingerPrint", resourceCulture);
            }
        }
        
        internal static string Finish {
            get {
                return ResourceManager.GetString("Finish", resourceCulture);
            }
        }
        
        internal static string finishedBannerTexts {
            get {
                return ResourceManager.GetString("finishedBannerTexts", resourceCulture);
            }
        }
        
        internal static string finishedBodyRemoveTexts {
            get {
                return ResourceManager.GetString("finishedBodyRemoveTexts", resourceCulture);
            }
        }
        
        internal static string finishedBodyTexts {
            get {
                return ResourceManager.GetString("finishedBodyTexts", resourceCulture);
            }
        }
        
        internal static string finishTexts {
            get {
                return ResourceManager.GetString("finishTexts", resourceCulture);
            }
        }
        
        internal static string First {
            get {
                return ResourceManager.GetString("First", resourceCulture);
            }
        }
        
        internal static string FirstPageMenu {
            get {
                return ResourceManager.GetString("FirstPageMenu", resourceCulture);
            }
        }
        
        internal static string FirstPages {
            get {
                return ResourceManager.GetString("FirstPages", resourceCulture);
            }
        }
        
        internal static string FirstPageTip {
            get {
                return ResourceManager.GetString("FirstPageTip", resourceCulture);
            }
        }
        
        internal static string FirstTip {
            get {
                return ResourceManager.GetString("FirstTip", resourceCulture);
            }
        }
        
        internal static string Fit {
            get {
                return ResourceManager.GetString("Fit", resourceCulture);
            }
        }
        
        internal static string FitPage {
            get {
                return ResourceManager.GetString("FitPage", resourceCulture);
            }
        }
        
        internal static string Flag {
            get {
                return ResourceManager.GetString("Flag", resourceCulture);
            }
        }
        
        internal static string FlatTree {
            get {
                return ResourceManager.GetString("FlatTree", resourceCulture);
            }
        }
        
        internal static string FloatPan {
            get {
                return ResourceManager.GetString("FloatPan", resourceCulture);
            }
        }
        
        internal static string Flow {
            get {
                return ResourceManager.GetString("Flow", resourceCulture);
            }
        }
        
        internal static string FlowEndingError0 {
            get {
                return ResourceManager.GetString("FlowEndingError0", resourceCulture);
            }
        }
        
        internal static string FlowExecutionError0 {
            get {
                return ResourceManager.GetString("FlowExecutionError0", resourceCulture);
            }
        }
        
        internal static string FlowPreparationError0 {
            get {
                return ResourceManager.GetString("FlowPreparationError0", resourceCulture);
            }
        }
        
        internal static string FlowStartingError0 {
            get {
                return ResourceManager.GetString("FlowStartingError0", resourceCulture);
            }
        }
        
        internal static string folderBodyTexts {
            get {
                return ResourceManager.GetString("folderBodyTexts", resourceCulture);
            }
        }
        
        internal static string FolderDestination {
            get {
                return ResourceManager.GetString("FolderDestination", resourceCulture);
            }
        }
        
        internal static string FolderDestinationTip {
            get {
                return ResourceManager.GetString("FolderDestinationTip", resourceCulture);
            }
        }
        
        internal static string FolderExists {
            get {
                return ResourceManager.GetString("FolderExists", resourceCulture);
            }
        }
        
        internal static string folderFormAllTexts {
            get {
                return ResourceManager.GetString("folderFormAllTexts", resourceCulture);
            }
        }
        
        internal static string folderFormMeTexts {
            get {
                return ResourceManager.GetString("folderFormMeTexts", resourceCulture);
            }
        }
        
        internal static string FolderInformation {
            get {
                return ResourceManager.GetString("FolderInformation", resourceCulture);
            }
        }
        
        internal static string folderLabelTexts {
            get {
                return ResourceManager.GetString("folderLabelTexts", resourceCulture);
            }
        }
        
        internal static string FolderNotExists {
            get {
                return ResourceManager.GetString("FolderNotExists", resourceCulture);
            }
        }
        
        internal static string Folders {
            get {
                return ResourceManager.GetString("Folders", resourceCulture);
            }
        }
        
        internal static string FoldHorizontally {
            get {
                return ResourceManager.GetString("FoldHorizontally", resourceCulture);
            }
        }
        
        internal static string Font {
            get {
                return ResourceManager.GetString("Font", resourceCulture);
            }
        }
        
        internal static string FontColor {
            get {
                return ResourceManager.GetString("FontColor", resourceCulture);
            }
        }
        
        internal static string FontSize {
            get {
                return ResourceManager.GetString("FontSize", resourceCulture);
            }
        }
        
        internal static string Footer {
            get {
                return ResourceManager.GetString("Footer", resourceCulture);
            }
        }
        
        internal static string ForceSimplex {
            get {
                return ResourceManager.GetString("ForceSimplex", resourceCulture);
            }
        }
        
        internal static string Foreground {
            get {
                return ResourceManager.GetString("Foreground", resourceCulture);
            }
        }
        
        internal static string Form {
            get {
                return ResourceManager.GetString("Form", resourceCulture);
            }
        }
        
        internal static string Format {
            get {
                return ResourceManager.GetString("Format", resourceCulture);
            }
        }
        
        internal static string Formats {
            get {
                return ResourceManager.GetString("Formats", resourceCulture);
            }
        }
        
        internal static string FormCalendarTip {
            get {
                return ResourceManager.GetString("FormCalendarTip", resourceCulture);
            }
        }
        
        internal static string FormCheckBoxTip {
            get {
                return ResourceManager.GetString("FormCheckBoxTip", resourceCulture);
            }
        }
        
        internal static string FormComboBoxTip {
            get {
                return ResourceManager.GetString("FormComboBoxTip", resourceCulture);
            }
        }
        
        internal static string FormEditor {
            get {
                return ResourceManager.GetString("FormEditor", resourceCulture);
            }
        }
        
        internal static string FormGridTip {
            get {
                return ResourceManager.GetString("FormGridTip", resourceCulture);
            }
        }
        
        internal static string FormLabelTip {
            get {
                return ResourceManager.GetString("FormLabelTip", resourceCulture);
            }
        }
        
        internal static string Forms {
            get {
                return ResourceManager.GetString("Forms", resourceCulture);
            }
        }
        
        internal static string FormSelectTip {
            get {
                return ResourceManager.GetString("FormSelectTip", resourceCulture);
            }
        }
        
        internal static string FormSliderTip {
            get {
                return ResourceManager.GetString("FormSliderTip", resourceCulture);
            }
        }
        
        internal static string FormSpinTip {
            get {
                return ResourceManager.GetString("FormSpinTip", resourceCulture);
            }
        }
        
        internal static string FormsTabTitle {
            get {
                return ResourceManager.GetString("FormsTabTitle", resourceCulture);
            }
        }
        
        internal static string FormSupplierPropertiesTip {
            get {
                return ResourceManager.GetString("FormSupplierPropertiesTip", resourceCulture);
            }
        }
        
        internal static string FormSupplierTip {
            get {
                return ResourceManager.GetString("FormSupplierTip", resourceCulture);
            }
        }
        
        internal static string FormTableTip {
            get {
                return ResourceManager.GetString("FormTableTip", resourceCulture);
            }
        }
        
        internal static string FormTextBoxTip {
            get {
                return ResourceManager.GetString("FormTextBoxTip", resourceCulture);
            }
        }
        
        internal static string Formula {
            get {
                return ResourceManager.GetString("Formula", resourceCulture);
            }
        }
        
        internal static string FormulaFieldError {
            get {
                return ResourceManager.GetString("FormulaFieldError", resourceCulture);
            }
        }
        
        internal static string Free {
            get {
                return ResourceManager.GetString("Free", resourceCulture);
            }
        }
        
        internal static string FreeFlowContextError {
            get {
                return ResourceManager.GetString("FreeFlowContextError", resourceCulture);
            }
        }
        
        internal static string FreeFlowError {
            get {
                return ResourceManager.GetString("FreeFlowError", resourceCulture);
            }
        }
        
        internal static string FreePosition {
            get {
                return ResourceManager.GetString("FreePosition", resourceCulture);
            }
        }
        
        internal static string FreeText {
            get {
                return ResourceManager.GetString("FreeText", resourceCulture);
            }
        }
        
        internal static string FromCloud {
            get {
                return ResourceManager.GetString("FromCloud", resourceCulture);
            }
        }
        
        internal static string FromFile {
            get {
                return ResourceManager.GetString("FromFile", resourceCulture);
            }
        }
        
        internal static string FromScan {
            get {
                return ResourceManager.GetString("FromScan", resourceCulture);
            }
        }
        
        internal static string Front {
            get {
                return ResourceManager.GetString("Front", resourceCulture);
            }
        }
        
        internal static string FrsChanelError {
            get {
                return ResourceManager.GetString("FrsChanelError", resourceCulture);
            }
        }
        
        internal static string FrsError {
            get {
                return ResourceManager.GetString("FrsError", resourceCulture);
            }
        }
        
        internal static string FrsServiceError {
            get {
                return ResourceManager.GetString("FrsServiceError", resourceCulture);
            }
        }
        
        internal static string FullPage {
            get {
                return ResourceManager.GetString("FullPage", resourceCulture);
            }
        }
        
        internal static string Function {
            get {
                return ResourceManager.GetString("Function", resourceCulture);
            }
        }
        
        internal static string Functions {
            get {
                return ResourceManager.GetString("Functions", resourceCulture);
            }
        }
        
        internal static string FunctionTypeError {
            get {
                return ResourceManager.GetString("FunctionTypeError", resourceCulture);
            }
        }
        
        internal static string General {
            get {
                return ResourceManager.GetString("General", resourceCulture);
            }
        }
        
        internal static string Generalities {
            get {
                return ResourceManager.GetString("Generalities", resourceCulture);
            }
        }
        
        internal static string GetDocFolder {
            get {
                return ResourceManager.GetString("GetDocFolder", resourceCulture);
            }
        }
        
        internal static string GetDocScan {
            get {
                return ResourceManager.GetString("GetDocScan", resourceCulture);
            }
        }
        
        internal static string GetLicenseInfoError {
            get {
                return ResourceManager.GetString("GetLicenseInfoError", resourceCulture);
            }
        }
        
        internal static string GetListError {
            get {
                return ResourceManager.GetString("GetListError", resourceCulture);
            }
        }
        
        internal static string GlobalOptions {
            get {
                return ResourceManager.GetString("GlobalOptions", resourceCulture);
            }
        }
        
        internal static string GoodQuality {
            get {
                return ResourceManager.GetString("GoodQuality", resourceCulture);
            }
        }
        
        internal static string GoogleDocsDestination {
            get {
                return ResourceManager.GetString("GoogleDocsDestination", resourceCulture);
            }
        }
        
        internal static string GoogleDriveDestination {
            get {
                return ResourceManager.GetString("GoogleDriveDestination", resourceCulture);
            }
        }
        
        internal static string GoogleDriveDestinationTip {
            get {
                return ResourceManager.GetString("GoogleDriveDestinationTip", resourceCulture);
            }
        }
        
        internal static string GoogleDriveSettingsTip {
            get {
                return ResourceManager.GetString("GoogleDriveSettingsTip", resourceCulture);
            }
        }
        
        internal static string GoogleDriveWizardTitle {
            get {
                return ResourceManager.GetString("GoogleDriveWizardTitle", resourceCulture);
            }
        }
        
        internal static string Goto {
            get {
                return ResourceManager.GetString("Goto", resourceCulture);
            }
        }
        
        internal static string GoToDocTip {
            get {
                return ResourceManager.GetString("GoToDocTip", resourceCulture);
            }
        }
        
        internal static string GoToPageTip {
            get {
                return ResourceManager.GetString("GoToPageTip", resourceCulture);
            }
        }
        
        internal static string GotoTip {
            get {
                return ResourceManager.GetString("GotoTip", resourceCulture);
            }
        }
        
        internal static string GoToZone {
            get {
                return ResourceManager.GetString("GoToZone", resourceCulture);
            }
        }
        
        internal static string GoToZoneTip {
            get {
                return ResourceManager.GetString("GoToZoneTip", resourceCulture);
            }
        }
        
        internal static string Graphic {
            get {
                return ResourceManager.GetString("Graphic", resourceCulture);
            }
        }
        
        internal static string Graphics {
            get {
                return ResourceManager.GetString("Graphics", resourceCulture);
            }
        }
        
        internal static string Grayscale {
            get {
                return ResourceManager.GetString("Grayscale", resourceCulture);
            }
        }
        
        internal static string GrayscaleOrColorCompression {
            get {
                return ResourceManager.GetString("GrayscaleOrColorCompression", resourceCulture);
            }
        }
        
        internal static string GreaterThanExpr {
            get {
                return ResourceManager.GetString("GreaterThanExpr", resourceCulture);
            }
        }
        
        internal static string GreaterThanOrEqualsExpr {
            get {
                return ResourceManager.GetString("GreaterThanOrEqualsExpr", resourceCulture);
            }
        }
        
        internal static string Green {
            get {
                return ResourceManager.GetString("Green", resourceCulture);
            }
        }
        
        internal static string Greyscale {
            get {
                return ResourceManager.GetString("Greyscale", resourceCulture);
            }
        }
        
        internal static string Grid {
            get {
                return ResourceManager.GetString("Grid", resourceCulture);
            }
        }
        
        internal static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }
        
        internal static string GroupActivityReferenced {
            get {
                return ResourceManager.GetString("GroupActivityReferenced", resourceCulture);
            }
        }
        
        internal static string GroupAlreadyExist {
            get {
                return ResourceManager.GetString("GroupAlreadyExist", resourceCulture);
            }
        }
        
        internal static string GroupBy {
            get {
                return ResourceManager.GetString("GroupBy", resourceCulture);
            }
        }
        
        internal static string GroupCollectionTypeError {
            get {
                return ResourceManager.GetString("GroupCollectionTypeError", resourceCulture);
            }
        }
        
        internal static string GroupContainsUsersError {
            get {
                return ResourceManager.GetString("GroupContainsUsersError", resourceCulture);
            }
        }
        
        internal static string GroupDescription {
            get {
                return ResourceManager.GetString("GroupDescription", resourceCulture);
            }
        }
        
        internal static string GroupError {
            get {
                return ResourceManager.GetString("GroupError", resourceCulture);
            }
        }
        
        internal static string GroupPermissionChange {
            get {
                return ResourceManager.GetString("GroupPermissionChange", resourceCulture);
            }
        }
        
        internal static string Groups {
            get {
                return ResourceManager.GetString("Groups", resourceCulture);
            }
        }
        
        internal static string GroupTypeError {
            get {
                return ResourceManager.GetString("GroupTypeError", resourceCulture);
            }
        }
        
        internal static string Guid {
            get {
                return ResourceManager.GetString("Guid", resourceCulture);
            }
        }
        
        internal static string GuidSimple {
            get {
                return ResourceManager.GetString("GuidSimple", resourceCulture);
            }
        }
        
        internal static string GuiMessageNotFound {
            get {
                return ResourceManager.GetString("GuiMessageNotFound", resourceCulture);
            }
        }
        
        internal static string HalftoneBAYER_DITHER {
            get {
                return ResourceManager.GetString("HalftoneBAYER_DITHER", resourceCulture);
            }
        }
        
        internal static string HalftoneBLUE_NOISE_DITHER {
            get {
                return ResourceManager.GetString("HalftoneBLUE_NOISE_DITHER", resourceCulture);
            }
        }
        
        internal static string HalftoneERROR_DIFFUSION {
            get {
                return ResourceManager.GetString("HalftoneERROR_DIFFUSION", resourceCulture);
            }
        }
        
        internal static string HandPrint {
            get {
                return ResourceManager.GetString("HandPrint", resourceCulture);
            }
        }
        
        internal static string HandPrintBox {
            get {
                return ResourceManager.GetString("HandPrintBox", resourceCulture);
            }
        }
        
        internal static string HandPrintFree {
            get {
                return ResourceManager.GetString("HandPrintFree", resourceCulture);
            }
        }
        
        internal static string HardwareOptions {
            get {
                return ResourceManager.GetString("HardwareOptions", resourceCulture);
            }
        }
        
        internal static string Header {
            get {
                return ResourceManager.GetString("Header", resourceCulture);
            }
        }
        
        internal static string Height {
            get {
                return ResourceManager.GetString("Height", resourceCulture);
            }
        }
        
        internal static string HeightSimple {
            get {
                return ResourceManager.GetString("HeightSimple", resourceCulture);
            }
        }
        
        internal static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        internal static string HelpMessageNotFound {
            get {
                return ResourceManager.GetString("HelpMessageNotFound", resourceCulture);
            }
        }
        
        internal static string Hidden {
            get {
                return ResourceManager.GetString("Hidden", resourceCulture);
            }
        }
        
        internal static string Hide {
            get {
                return ResourceManager.GetString("Hide", resourceCulture);
            }
        }
        
        internal static string HideNavigator {
            get {
                return ResourceManager.GetString("HideNavigator", resourceCulture);
            }
        }
        
        internal static string HideScrollbar {
            get {
                return ResourceManager.GetString("HideScrollbar", resourceCulture);
            }
        }
        
        internal static string Hierarchical {
            get {
                return ResourceManager.GetString("Hierarchical", resourceCulture);
            }
        }
        
        internal static string High {
            get {
                return ResourceManager.GetString("High", resourceCulture);
            }
        }
        
        internal static string HighLight {
            get {
                return ResourceManager.GetString("HighLight", resourceCulture);
            }
        }
        
        internal static string HighlightText {
            get {
                return ResourceManager.GetString("HighlightText", resourceCulture);
            }
        }
        
        internal static string HighlightTextTip {
            get {
                return ResourceManager.GetString("HighlightTextTip", resourceCulture);
            }
        }
        
        internal static string HighQuality {
            get {
                return ResourceManager.GetString("HighQuality", resourceCulture);
            }
        }
        
        internal static string Hint {
            get {
                return ResourceManager.GetString("Hint", resourceCulture);
            }
        }
        
        internal static string Hints {
            get {
                return ResourceManager.GetString("Hints", resourceCulture);
            }
        }
        
        internal static string History {
            get {
                return ResourceManager.GetString("History", resourceCulture);
            }
        }
        
        internal static string Hole {
            get {
                return ResourceManager.GetString("Hole", resourceCulture);
            }
        }
        
        internal static string HOME {
            get {
                return ResourceManager.GetString("HOME", resourceCulture);
            }
        }
        
        internal static string HomeFolder {
            get {
                return ResourceManager.GetString("HomeFolder", resourceCulture);
            }
        }
        
        internal static string Horizontal {
            get {
                return ResourceManager.GetString("Horizontal", resourceCulture);
            }
        }
        
        internal static string HorizontalAndVertical {
            get {
                return ResourceManager.GetString("HorizontalAndVertical", resourceCulture);
            }
        }
        
        internal static string Horizontally {
            get {
                return ResourceManager.GetString("Horizontally", resourceCulture);
            }
        }
        
        internal static string HorizontalThenVertical {
            get {
                return ResourceManager.GetString("HorizontalThenVertical", resourceCulture);
            }
        }
        
        internal static string Host {
            get {
                return ResourceManager.GetString("Host", resourceCulture);
            }
        }
        
        internal static string HostSimple {
            get {
                return ResourceManager.GetString("HostSimple", resourceCulture);
            }
        }
        
        internal static string Hours {
            get {
                return ResourceManager.GetString("Hours", resourceCulture);
            }
        }
        
        internal static string HoursAgo {
            get {
                return ResourceManager.GetString("HoursAgo", resourceCulture);
            }
        }
        
        internal static string HttpError {
            get {
                return ResourceManager.GetString("HttpError", resourceCulture);
            }
        }
        
        internal static string Hue {
            get {
                return ResourceManager.GetString("Hue", resourceCulture);
            }
        }
        
        internal static string IBANCode {
            get {
                return ResourceManager.GetString("IBANCode", resourceCulture);
            }
        }
        
        internal static string IcConfigFiles {
            get {
                return ResourceManager.GetString("IcConfigFiles", resourceCulture);
            }
        }
        
        internal static string Icon {
            get {
                return ResourceManager.GetString("Icon", resourceCulture);
            }
        }
        
        internal static string Icons {
            get {
                return ResourceManager.GetString("Icons", resourceCulture);
            }
        }
        
        internal static string IconSizeWarning {
            get {
                return ResourceManager.GetString("IconSizeWarning", resourceCulture);
            }
        }
        
        internal static string IconsView {
            get {
                return ResourceManager.GetString("IconsView", resourceCulture);
            }
        }
        
        internal static string Identification {
            get {
                return ResourceManager.GetString("Identification", resourceCulture);
            }
        }
        
        internal static string Identifier {
            get {
                return ResourceManager.GetString("Identifier", resourceCulture);
            }
        }
        
        internal static string IdInvalidCharError {
            get {
                return ResourceManager.GetString("IdInvalidCharError", resourceCulture);
            }
        }
        
        internal static string IdleTimeout {
            get {
                return ResourceManager.GetString("IdleTimeout", resourceCulture);
            }
        }
        
        internal static string IdrsExceptionError {
            get {
                return ResourceManager.GetString("IdrsExceptionError", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_ALBANIAN {
            get {
                return ResourceManager.GetString("IDS_LANG_ALBANIAN", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_ARABIC {
            get {
                return ResourceManager.GetString("IDS_LANG_ARABIC", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_BRAZILIAN {
            get {
                return ResourceManager.GetString("IDS_LANG_BRAZILIAN", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_BULGARIAN {
            get {
                return ResourceManager.GetString("IDS_LANG_BULGARIAN", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_CATALAN {
            get {
                return ResourceManager.GetString("IDS_LANG_CATALAN", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_CROATIAN {
            get {
                return ResourceManager.GetString("IDS_LANG_CROATIAN", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_CZECH {
            get {
                return ResourceManager.GetString("IDS_LANG_CZECH", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_DANISH {
            get {
                return ResourceManager.GetString("IDS_LANG_DANISH", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_DUTCH {
            get {
                return ResourceManager.GetString("IDS_LANG_DUTCH", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_ENGLISH {
            get {
                return ResourceManager.GetString("IDS_LANG_ENGLISH", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_ESTONIAN {
            get {
                return ResourceManager.GetString("IDS_LANG_ESTONIAN", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_FINNISH {
            get {
                return ResourceManager.GetString("IDS_LANG_FINNISH", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_FRENCH {
            get {
                return ResourceManager.GetString("IDS_LANG_FRENCH", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_GERMAN {
            get {
                return ResourceManager.GetString("IDS_LANG_GERMAN", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_GREEK {
            get {
                return ResourceManager.GetString("IDS_LANG_GREEK", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_HEBREW {
            get {
                return ResourceManager.GetString("IDS_LANG_HEBREW", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_HUNGARIAN {
            get {
                return ResourceManager.GetString("IDS_LANG_HUNGARIAN", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_ITALIAN {
            get {
                return ResourceManager.GetString("IDS_LANG_ITALIAN", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_JAPANESE {
            get {
                return ResourceManager.GetString("IDS_LANG_JAPANESE", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_KOREAN {
            get {
                return ResourceManager.GetString("IDS_LANG_KOREAN", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_LITHUANIAN {
            get {
                return ResourceManager.GetString("IDS_LANG_LITHUANIAN", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_NORWEGIAN {
            get {
                return ResourceManager.GetString("IDS_LANG_NORWEGIAN", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_POLISH {
            get {
                return ResourceManager.GetString("IDS_LANG_POLISH", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_PORTUGUESE {
            get {
                return ResourceManager.GetString("IDS_LANG_PORTUGUESE", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_ROMANIAN {
            get {
                return ResourceManager.GetString("IDS_LANG_ROMANIAN", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_RUSSIAN {
            get {
                return ResourceManager.GetString("IDS_LANG_RUSSIAN", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_SCHINESE {
            get {
                return ResourceManager.GetString("IDS_LANG_SCHINESE", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_SLOVAK {
            get {
                return ResourceManager.GetString("IDS_LANG_SLOVAK", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_SLOVENIAN {
            get {
                return ResourceManager.GetString("IDS_LANG_SLOVENIAN", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_SPANISH {
            get {
                return ResourceManager.GetString("IDS_LANG_SPANISH", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_SWEDISH {
            get {
                return ResourceManager.GetString("IDS_LANG_SWEDISH", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_TCHINESE {
            get {
                return ResourceManager.GetString("IDS_LANG_TCHINESE", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_TURKISH {
            get {
                return ResourceManager.GetString("IDS_LANG_TURKISH", resourceCulture);
            }
        }
        
        internal static string IDS_LANG_UKRAINIAN {
            get {
                return ResourceManager.GetString("IDS_LANG_UKRAINIAN", resourceCulture);
            }
        }
        
        internal static string Ignore {
            get {
                return ResourceManager.GetString("Ignore", resourceCulture);
            }
        }
    }
}
