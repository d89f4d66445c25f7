namespace GartaTro.Resources {
    internal partial class ResTexts {
        
        internal static string CannotLoad {
            get {
                return ResourceManager.GetString("CannotLoad", resourceCulture);
            }
        }
        
        internal static string CannotOpenImageFile {
            get {
                return ResourceManager.GetString("CannotOpenImageFile", resourceCulture);
            }
        }
        
        internal static string CannotPrintFile {
            get {
                return ResourceManager.GetString("CannotPrintFile", resourceCulture);
            }
        }
        
        internal static string CannotSendFile {
            get {
                return ResourceManager.GetString("CannotSendFile", resourceCulture);
            }
        }
        
        internal static string CannotSendFileToBox {
            get {
                return ResourceManager.GetString("CannotSendFileToBox", resourceCulture);
            }
        }
        
        internal static string CannotSendFileToGoogleDrive {
            get {
                return ResourceManager.GetString("CannotSendFileToGoogleDrive", resourceCulture);
            }
        }
        
        internal static string CannotSendFileToSharePoint {
            get {
                return ResourceManager.GetString("CannotSendFileToSharePoint", resourceCulture);
            }
        }
        
        internal static string CannotSendMail {
            get {
                return ResourceManager.GetString("CannotSendMail", resourceCulture);
            }
        }
        
        internal static string CannotStartBrowser {
            get {
                return ResourceManager.GetString("CannotStartBrowser", resourceCulture);
            }
        }
        
        internal static string CannotWriteTo {
            get {
                return ResourceManager.GetString("CannotWriteTo", resourceCulture);
            }
        }
        
        internal static string CapsLockIsOn {
            get {
                return ResourceManager.GetString("CapsLockIsOn", resourceCulture);
            }
        }
        
        internal static string CaptureCopyText {
            get {
                return ResourceManager.GetString("CaptureCopyText", resourceCulture);
            }
        }
        
        internal static string Cardinality {
            get {
                return ResourceManager.GetString("Cardinality", resourceCulture);
            }
        }
        
        internal static string CaseSensitive {
            get {
                return ResourceManager.GetString("CaseSensitive", resourceCulture);
            }
        }
        
        internal static string CellSeparator {
            get {
                return ResourceManager.GetString("CellSeparator", resourceCulture);
            }
        }
        
        internal static string CellSeparatorTip {
            get {
                return ResourceManager.GetString("CellSeparatorTip", resourceCulture);
            }
        }
        
        internal static string Center {
            get {
                return ResourceManager.GetString("Center", resourceCulture);
            }
        }
        
        internal static string Centers {
            get {
                return ResourceManager.GetString("Centers", resourceCulture);
            }
        }
        
        internal static string Centimeter {
            get {
                return ResourceManager.GetString("Centimeter", resourceCulture);
            }
        }
        
        internal static string ChangePwd {
            get {
                return ResourceManager.GetString("ChangePwd", resourceCulture);
            }
        }
        
        internal static string ChangesAllowed {
            get {
                return ResourceManager.GetString("ChangesAllowed", resourceCulture);
            }
        }
        
        internal static string ChangesAllowed0 {
            get {
                return ResourceManager.GetString("ChangesAllowed0", resourceCulture);
            }
        }
        
        internal static string ChangesAllowed1 {
            get {
                return ResourceManager.GetString("ChangesAllowed1", resourceCulture);
            }
        }
        
        internal static string ChangesAllowed2 {
            get {
                return ResourceManager.GetString("ChangesAllowed2", resourceCulture);
            }
        }
        
        internal static string ChangesAllowed3 {
            get {
                return ResourceManager.GetString("ChangesAllowed3", resourceCulture);
            }
        }
        
        internal static string ChangesAllowed4 {
            get {
                return ResourceManager.GetString("ChangesAllowed4", resourceCulture);
            }
        }
        
        internal static string ChangeUser {
            get {
                return ResourceManager.GetString("ChangeUser", resourceCulture);
            }
        }
        
        internal static string Character {
            get {
                return ResourceManager.GetString("Character", resourceCulture);
            }
        }
        
        internal static string CharPerInch {
            get {
                return ResourceManager.GetString("CharPerInch", resourceCulture);
            }
        }
        
        internal static string CharPerInchTip {
            get {
                return ResourceManager.GetString("CharPerInchTip", resourceCulture);
            }
        }
        
        internal static string CharSet {
            get {
                return ResourceManager.GetString("CharSet", resourceCulture);
            }
        }
        
        internal static string Check {
            get {
                return ResourceManager.GetString("Check", resourceCulture);
            }
        }
        
        internal static string CheckBox {
            get {
                return ResourceManager.GetString("CheckBox", resourceCulture);
            }
        }
        
        internal static string checkBox4Texts {
            get {
                return ResourceManager.GetString("checkBox4Texts", resourceCulture);
            }
        }
        
        internal static string CheckCredentials {
            get {
                return ResourceManager.GetString("CheckCredentials", resourceCulture);
            }
        }
        
        internal static string CheckCredentialsAndMailAccount0 {
            get {
                return ResourceManager.GetString("CheckCredentialsAndMailAccount0", resourceCulture);
            }
        }
        
        internal static string CheckCredentialsAndSmtpAccess {
            get {
                return ResourceManager.GetString("CheckCredentialsAndSmtpAccess", resourceCulture);
            }
        }
        
        internal static string CheckFields {
            get {
                return ResourceManager.GetString("CheckFields", resourceCulture);
            }
        }
        
        internal static string CheckForUpdates {
            get {
                return ResourceManager.GetString("CheckForUpdates", resourceCulture);
            }
        }
        
        internal static string CheckIn {
            get {
                return ResourceManager.GetString("CheckIn", resourceCulture);
            }
        }
        
        internal static string CheckInBatch {
            get {
                return ResourceManager.GetString("CheckInBatch", resourceCulture);
            }
        }
        
        internal static string CheckInNeeded {
            get {
                return ResourceManager.GetString("CheckInNeeded", resourceCulture);
            }
        }
        
        internal static string CheckInQuestion {
            get {
                return ResourceManager.GetString("CheckInQuestion", resourceCulture);
            }
        }
        
        internal static string CheckInSingleQuestion {
            get {
                return ResourceManager.GetString("CheckInSingleQuestion", resourceCulture);
            }
        }
        
        internal static string CheckInTip {
            get {
                return ResourceManager.GetString("CheckInTip", resourceCulture);
            }
        }
        
        internal static string Checkmark {
            get {
                return ResourceManager.GetString("Checkmark", resourceCulture);
            }
        }
        
        internal static string CheckmarkAddSampleTip {
            get {
                return ResourceManager.GetString("CheckmarkAddSampleTip", resourceCulture);
            }
        }
        
        internal static string CheckmarkGroup {
            get {
                return ResourceManager.GetString("CheckmarkGroup", resourceCulture);
            }
        }
        
        internal static string CheckMarkRecognition {
            get {
                return ResourceManager.GetString("CheckMarkRecognition", resourceCulture);
            }
        }
        
        internal static string CheckMarkRecognitionTip {
            get {
                return ResourceManager.GetString("CheckMarkRecognitionTip", resourceCulture);
            }
        }
        
        internal static string CheckOut {
            get {
                return ResourceManager.GetString("CheckOut", resourceCulture);
            }
        }
        
        internal static string CheckOutBatch {
            get {
                return ResourceManager.GetString("CheckOutBatch", resourceCulture);
            }
        }
        
        internal static string CheckOutTip {
            get {
                return ResourceManager.GetString("CheckOutTip", resourceCulture);
            }
        }
        
        internal static string CheckSmtpAccess {
            get {
                return ResourceManager.GetString("CheckSmtpAccess", resourceCulture);
            }
        }
        
        internal static string ChildCount {
            get {
                return ResourceManager.GetString("ChildCount", resourceCulture);
            }
        }
        
        internal static string ChooseBook {
            get {
                return ResourceManager.GetString("ChooseBook", resourceCulture);
            }
        }
        
        internal static string ChooseColor {
            get {
                return ResourceManager.GetString("ChooseColor", resourceCulture);
            }
        }
        
        internal static string ChooseSampleImage {
            get {
                return ResourceManager.GetString("ChooseSampleImage", resourceCulture);
            }
        }
        
        internal static string CircleTool {
            get {
                return ResourceManager.GetString("CircleTool", resourceCulture);
            }
        }
        
        internal static string CleanRadius {
            get {
                return ResourceManager.GetString("CleanRadius", resourceCulture);
            }
        }
        
        internal static string CleanUpPages {
            get {
                return ResourceManager.GetString("CleanUpPages", resourceCulture);
            }
        }
        
        internal static string Clear {
            get {
                return ResourceManager.GetString("Clear", resourceCulture);
            }
        }
        
        internal static string ClearChildrenTip {
            get {
                return ResourceManager.GetString("ClearChildrenTip", resourceCulture);
            }
        }
        
        internal static string ClearContent {
            get {
                return ResourceManager.GetString("ClearContent", resourceCulture);
            }
        }
        
        internal static string ClearDetectedTip {
            get {
                return ResourceManager.GetString("ClearDetectedTip", resourceCulture);
            }
        }
        
        internal static string ClearFilter {
            get {
                return ResourceManager.GetString("ClearFilter", resourceCulture);
            }
        }
        
        internal static string ClearGroups {
            get {
                return ResourceManager.GetString("ClearGroups", resourceCulture);
            }
        }
        
        internal static string ClearNaming {
            get {
                return ResourceManager.GetString("ClearNaming", resourceCulture);
            }
        }
        
        internal static string ClearNamingTip {
            get {
                return ResourceManager.GetString("ClearNamingTip", resourceCulture);
            }
        }
        
        internal static string ClearResultsTip {
            get {
                return ResourceManager.GetString("ClearResultsTip", resourceCulture);
            }
        }
        
        internal static string ClearSearch {
            get {
                return ResourceManager.GetString("ClearSearch", resourceCulture);
            }
        }
        
        internal static string ClearSearchArea {
            get {
                return ResourceManager.GetString("ClearSearchArea", resourceCulture);
            }
        }
        
        internal static string ClearStack {
            get {
                return ResourceManager.GetString("ClearStack", resourceCulture);
            }
        }
        
        internal static string ClearSupplier {
            get {
                return ResourceManager.GetString("ClearSupplier", resourceCulture);
            }
        }
        
        internal static string ClearTip {
            get {
                return ResourceManager.GetString("ClearTip", resourceCulture);
            }
        }
        
        internal static string ClearZone {
            get {
                return ResourceManager.GetString("ClearZone", resourceCulture);
            }
        }
        
        internal static string ClearZoneTip {
            get {
                return ResourceManager.GetString("ClearZoneTip", resourceCulture);
            }
        }
        
        internal static string ClickToAddNewPath {
            get {
                return ResourceManager.GetString("ClickToAddNewPath", resourceCulture);
            }
        }
        
        internal static string ClientName {
            get {
                return ResourceManager.GetString("ClientName", resourceCulture);
            }
        }
        
        internal static string Clipboard {
            get {
                return ResourceManager.GetString("Clipboard", resourceCulture);
            }
        }
        
        internal static string CloneDestination {
            get {
                return ResourceManager.GetString("CloneDestination", resourceCulture);
            }
        }
        
        internal static string CloneDestinationTip {
            get {
                return ResourceManager.GetString("CloneDestinationTip", resourceCulture);
            }
        }
        
        internal static string CloneProjectTip {
            get {
                return ResourceManager.GetString("CloneProjectTip", resourceCulture);
            }
        }
        
        internal static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        internal static string CloseDocTip {
            get {
                return ResourceManager.GetString("CloseDocTip", resourceCulture);
            }
        }
        
        internal static string ClosePagesTip {
            get {
                return ResourceManager.GetString("ClosePagesTip", resourceCulture);
            }
        }
        
        internal static string closeTexts {
            get {
                return ResourceManager.GetString("closeTexts", resourceCulture);
            }
        }
        
        internal static string CloseTip {
            get {
                return ResourceManager.GetString("CloseTip", resourceCulture);
            }
        }
        
        internal static string ClosingShortcut {
            get {
                return ResourceManager.GetString("ClosingShortcut", resourceCulture);
            }
        }
        
        internal static string Cloud {
            get {
                return ResourceManager.GetString("Cloud", resourceCulture);
            }
        }
        
        internal static string CloudTabTitle {
            get {
                return ResourceManager.GetString("CloudTabTitle", resourceCulture);
            }
        }
        
        internal static string CMC7 {
            get {
                return ResourceManager.GetString("CMC7", resourceCulture);
            }
        }
        
        internal static string CMISDestination {
            get {
                return ResourceManager.GetString("CMISDestination", resourceCulture);
            }
        }
        
        internal static string Collapse {
            get {
                return ResourceManager.GetString("Collapse", resourceCulture);
            }
        }
        
        internal static string CollapseAll {
            get {
                return ResourceManager.GetString("CollapseAll", resourceCulture);
            }
        }
        
        internal static string Collapsed {
            get {
                return ResourceManager.GetString("Collapsed", resourceCulture);
            }
        }
        
        internal static string Collate {
            get {
                return ResourceManager.GetString("Collate", resourceCulture);
            }
        }
        
        internal static string CollateTip {
            get {
                return ResourceManager.GetString("CollateTip", resourceCulture);
            }
        }
        
        internal static string Color {
            get {
                return ResourceManager.GetString("Color", resourceCulture);
            }
        }
        
        internal static string ColorDetectSensitivity {
            get {
                return ResourceManager.GetString("ColorDetectSensitivity", resourceCulture);
            }
        }
        
        internal static string ColorDropout {
            get {
                return ResourceManager.GetString("ColorDropout", resourceCulture);
            }
        }
        
        internal static string ColorGrayscale {
            get {
                return ResourceManager.GetString("ColorGrayscale", resourceCulture);
            }
        }
        
        internal static string ColorMode {
            get {
                return ResourceManager.GetString("ColorMode", resourceCulture);
            }
        }
        
        internal static string ColorPicker {
            get {
                return ResourceManager.GetString("ColorPicker", resourceCulture);
            }
        }
        
        internal static string ColorPickerTip {
            get {
                return ResourceManager.GetString("ColorPickerTip", resourceCulture);
            }
        }
        
        internal static string ColorTheme {
            get {
                return ResourceManager.GetString("ColorTheme", resourceCulture);
            }
        }
        
        internal static string ColorThemeChangeMessage {
            get {
                return ResourceManager.GetString("ColorThemeChangeMessage", resourceCulture);
            }
        }
        
        internal static string ColorTiffCompression {
            get {
                return ResourceManager.GetString("ColorTiffCompression", resourceCulture);
            }
        }
        
        internal static string ColSpan {
            get {
                return ResourceManager.GetString("ColSpan", resourceCulture);
            }
        }
        
        internal static string Column {
            get {
                return ResourceManager.GetString("Column", resourceCulture);
            }
        }
        
        internal static string ColumnMode {
            get {
                return ResourceManager.GetString("ColumnMode", resourceCulture);
            }
        }
        
        internal static string Columns {
            get {
                return ResourceManager.GetString("Columns", resourceCulture);
            }
        }
        
        internal static string ComboBox {
            get {
                return ResourceManager.GetString("ComboBox", resourceCulture);
            }
        }
        
        internal static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }
        
        internal static string Complete {
            get {
                return ResourceManager.GetString("Complete", resourceCulture);
            }
        }
        
        internal static string Completion {
            get {
                return ResourceManager.GetString("Completion", resourceCulture);
            }
        }
        
        internal static string Compression {
            get {
                return ResourceManager.GetString("Compression", resourceCulture);
            }
        }
        
        internal static string CompressionLevel {
            get {
                return ResourceManager.GetString("CompressionLevel", resourceCulture);
            }
        }
        
        internal static string ComputerId {
            get {
                return ResourceManager.GetString("ComputerId", resourceCulture);
            }
        }
        
        internal static string Condition {
            get {
                return ResourceManager.GetString("Condition", resourceCulture);
            }
        }
        
        internal static string ConditionBuilder {
            get {
                return ResourceManager.GetString("ConditionBuilder", resourceCulture);
            }
        }
        
        internal static string ConditionFilterTip {
            get {
                return ResourceManager.GetString("ConditionFilterTip", resourceCulture);
            }
        }
        
        internal static string Conditions {
            get {
                return ResourceManager.GetString("Conditions", resourceCulture);
            }
        }
        
        internal static string Confidence {
            get {
                return ResourceManager.GetString("Confidence", resourceCulture);
            }
        }
        
        internal static string ConfidenceDot {
            get {
                return ResourceManager.GetString("ConfidenceDot", resourceCulture);
            }
        }
        
        internal static string Config {
            get {
                return ResourceManager.GetString("Config", resourceCulture);
            }
        }
        
        internal static string ConfigChangesQuestion {
            get {
                return ResourceManager.GetString("ConfigChangesQuestion", resourceCulture);
            }
        }
        
        internal static string ConfigFiles {
            get {
                return ResourceManager.GetString("ConfigFiles", resourceCulture);
            }
        }
        
        internal static string ConfigSettingsError {
            get {
                return ResourceManager.GetString("ConfigSettingsError", resourceCulture);
            }
        }
        
        internal static string ConfigurationPathError {
            get {
                return ResourceManager.GetString("ConfigurationPathError", resourceCulture);
            }
        }
        
        internal static string ConfigureScanner {
            get {
                return ResourceManager.GetString("ConfigureScanner", resourceCulture);
            }
        }
        
        internal static string Confirm {
            get {
                return ResourceManager.GetString("Confirm", resourceCulture);
            }
        }
        
        internal static string Confirm0 {
            get {
                return ResourceManager.GetString("Confirm0", resourceCulture);
            }
        }
        
        internal static string Confirmation {
            get {
                return ResourceManager.GetString("Confirmation", resourceCulture);
            }
        }
        
        internal static string ConfirmChanges {
            get {
                return ResourceManager.GetString("ConfirmChanges", resourceCulture);
            }
        }
        
        internal static string ConfirmCleanup {
            get {
                return ResourceManager.GetString("ConfirmCleanup", resourceCulture);
            }
        }
        
        internal static string ConfirmCleanupTitle {
            get {
                return ResourceManager.GetString("ConfirmCleanupTitle", resourceCulture);
            }
        }
        
        internal static string ConfirmDelete {
            get {
                return ResourceManager.GetString("ConfirmDelete", resourceCulture);
            }
        }
        
        internal static string ConfirmDeleteBatch0 {
            get {
                return ResourceManager.GetString("ConfirmDeleteBatch0", resourceCulture);
            }
        }
        
        internal static string ConfirmDeleteBatches {
            get {
                return ResourceManager.GetString("ConfirmDeleteBatches", resourceCulture);
            }
        }
        
        internal static string ConfirmDeleteDestination {
            get {
                return ResourceManager.GetString("ConfirmDeleteDestination", resourceCulture);
            }
        }
        
        internal static string ConfirmDeleteProject {
            get {
                return ResourceManager.GetString("ConfirmDeleteProject", resourceCulture);
            }
        }
        
        internal static string ConfirmDeleteSuppliers {
            get {
                return ResourceManager.GetString("ConfirmDeleteSuppliers", resourceCulture);
            }
        }
        
        internal static string ConfirmDeleteTitle {
            get {
                return ResourceManager.GetString("ConfirmDeleteTitle", resourceCulture);
            }
        }
        
        internal static string ConfirmPassword {
            get {
                return ResourceManager.GetString("ConfirmPassword", resourceCulture);
            }
        }
        
        internal static string ConfirmReload {
            get {
                return ResourceManager.GetString("ConfirmReload", resourceCulture);
            }
        }
        
        internal static string ConfirmReloadTitle {
            get {
                return ResourceManager.GetString("ConfirmReloadTitle", resourceCulture);
            }
        }
        
        internal static string Connect {
            get {
                return ResourceManager.GetString("Connect", resourceCulture);
            }
        }
        
        internal static string ConnectedScanners {
            get {
                return ResourceManager.GetString("ConnectedScanners", resourceCulture);
            }
        }
        
        internal static string ConnectionError {
            get {
                return ResourceManager.GetString("ConnectionError", resourceCulture);
            }
        }
        
        internal static string ConnectionFail {
            get {
                return ResourceManager.GetString("ConnectionFail", resourceCulture);
            }
        }
        
        internal static string ConnectionLost {
            get {
                return ResourceManager.GetString("ConnectionLost", resourceCulture);
            }
        }
        
        internal static string ConnectionString {
            get {
                return ResourceManager.GetString("ConnectionString", resourceCulture);
            }
        }
        
        internal static string ConnectionSuccessfullTo {
            get {
                return ResourceManager.GetString("ConnectionSuccessfullTo", resourceCulture);
            }
        }
        
        internal static string ConnectionTimeout {
            get {
                return ResourceManager.GetString("ConnectionTimeout", resourceCulture);
            }
        }
        
        internal static string Connectors {
            get {
                return ResourceManager.GetString("Connectors", resourceCulture);
            }
        }
        
        internal static string ConnectTip {
            get {
                return ResourceManager.GetString("ConnectTip", resourceCulture);
            }
        }
        
        internal static string ConnectTo {
            get {
                return ResourceManager.GetString("ConnectTo", resourceCulture);
            }
        }
        
        internal static string Contacts {
            get {
                return ResourceManager.GetString("Contacts", resourceCulture);
            }
        }
        
        internal static string ContactsProvider {
            get {
                return ResourceManager.GetString("ContactsProvider", resourceCulture);
            }
        }
        
        internal static string ContactsProviders {
            get {
                return ResourceManager.GetString("ContactsProviders", resourceCulture);
            }
        }
        
        internal static string Contains {
            get {
                return ResourceManager.GetString("Contains", resourceCulture);
            }
        }
        
        internal static string ContainsExpr {
            get {
                return ResourceManager.GetString("ContainsExpr", resourceCulture);
            }
        }
        
        internal static string Content {
            get {
                return ResourceManager.GetString("Content", resourceCulture);
            }
        }
        
        internal static string ContentType {
            get {
                return ResourceManager.GetString("ContentType", resourceCulture);
            }
        }
        
        internal static string ContextualHelp {
            get {
                return ResourceManager.GetString("ContextualHelp", resourceCulture);
            }
        }
        
        internal static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        internal static string ContinueSending {
            get {
                return ResourceManager.GetString("ContinueSending", resourceCulture);
            }
        }
        
        internal static string continueTexts {
            get {
                return ResourceManager.GetString("continueTexts", resourceCulture);
            }
        }
        
        internal static string Contrast {
            get {
                return ResourceManager.GetString("Contrast", resourceCulture);
            }
        }
        
        internal static string ContrastBrightness {
            get {
                return ResourceManager.GetString("ContrastBrightness", resourceCulture);
            }
        }
        
        internal static string ContrastSimple {
            get {
                return ResourceManager.GetString("ContrastSimple", resourceCulture);
            }
        }
        
        internal static string Controls {
            get {
                return ResourceManager.GetString("Controls", resourceCulture);
            }
        }
        
        internal static string ConvertFigNum {
            get {
                return ResourceManager.GetString("ConvertFigNum", resourceCulture);
            }
        }
        
        internal static string ConvertZone {
            get {
                return ResourceManager.GetString("ConvertZone", resourceCulture);
            }
        }
        
        internal static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        internal static string CopyFile {
            get {
                return ResourceManager.GetString("CopyFile", resourceCulture);
            }
        }
        
        internal static string CopyFileAlreadyExists {
            get {
                return ResourceManager.GetString("CopyFileAlreadyExists", resourceCulture);
            }
        }
        
        internal static string CopyFileDoThisForAllConflicts {
            get {
                return ResourceManager.GetString("CopyFileDoThisForAllConflicts", resourceCulture);
            }
        }
        
        internal static string CopyFileDoThisForNextCollisions {
            get {
                return ResourceManager.GetString("CopyFileDoThisForNextCollisions", resourceCulture);
            }
        }
        
        internal static string CopyFileOverwrite {
            get {
                return ResourceManager.GetString("CopyFileOverwrite", resourceCulture);
            }
        }
        
        internal static string CopyFileOverwriteError {
            get {
                return ResourceManager.GetString("CopyFileOverwriteError", resourceCulture);
            }
        }
        
        internal static string CopyFileShowSaveAs {
            get {
                return ResourceManager.GetString("CopyFileShowSaveAs", resourceCulture);
            }
        }
        
        internal static string CopyFileShowSaveAsFor {
            get {
                return ResourceManager.GetString("CopyFileShowSaveAsFor", resourceCulture);
            }
        }
        
        internal static string CopyFileSkipThisFile {
            get {
                return ResourceManager.GetString("CopyFileSkipThisFile", resourceCulture);
            }
        }
        
        internal static string CopyFileUseSameAction {
            get {
                return ResourceManager.GetString("CopyFileUseSameAction", resourceCulture);
            }
        }
        
        internal static string Copying {
            get {
                return ResourceManager.GetString("Copying", resourceCulture);
            }
        }
        
        internal static string CopyNumber {
            get {
                return ResourceManager.GetString("CopyNumber", resourceCulture);
            }
        }
        
        internal static string CopyrightWarningTexts {
            get {
                return ResourceManager.GetString("CopyrightWarningTexts", resourceCulture);
            }
        }
        
        internal static string CopySelectedEntry {
            get {
                return ResourceManager.GetString("CopySelectedEntry", resourceCulture);
            }
        }
        
        internal static string CopyTip {
            get {
                return ResourceManager.GetString("CopyTip", resourceCulture);
            }
        }
        
        internal static string CopyTipTitle {
            get {
                return ResourceManager.GetString("CopyTipTitle", resourceCulture);
            }
        }
        
        internal static string CopyToClipboard {
            get {
                return ResourceManager.GetString("CopyToClipboard", resourceCulture);
            }
        }
        
        internal static string Count {
            get {
                return ResourceManager.GetString("Count", resourceCulture);
            }
        }
        
        internal static string CountDown {
            get {
                return ResourceManager.GetString("CountDown", resourceCulture);
            }
        }
        
        internal static string Counter {
            get {
                return ResourceManager.GetString("Counter", resourceCulture);
            }
        }
        
        internal static string Counters {
            get {
                return ResourceManager.GetString("Counters", resourceCulture);
            }
        }
        
        internal static string CountingDown {
            get {
                return ResourceManager.GetString("CountingDown", resourceCulture);
            }
        }
        
        internal static string Country {
            get {
                return ResourceManager.GetString("Country", resourceCulture);
            }
        }
        
        internal static string CrashMessage {
            get {
                return ResourceManager.GetString("CrashMessage", resourceCulture);
            }
        }
        
        internal static string CrashMessage0 {
            get {
                return ResourceManager.GetString("CrashMessage0", resourceCulture);
            }
        }
        
        internal static string Create {
            get {
                return ResourceManager.GetString("Create", resourceCulture);
            }
        }
        
        internal static string CreateBatchOrDocument {
            get {
                return ResourceManager.GetString("CreateBatchOrDocument", resourceCulture);
            }
        }
        
        internal static string CreateBatchType {
            get {
                return ResourceManager.GetString("CreateBatchType", resourceCulture);
            }
        }
        
        internal static string CreateBatchTypeTip {
            get {
                return ResourceManager.GetString("CreateBatchTypeTip", resourceCulture);
            }
        }
        
        internal static string CreateBodyText {
            get {
                return ResourceManager.GetString("CreateBodyText", resourceCulture);
            }
        }
        
        internal static string CreateBookmarks {
            get {
                return ResourceManager.GetString("CreateBookmarks", resourceCulture);
            }
        }
        
        internal static string CreateContactProvider {
            get {
                return ResourceManager.GetString("CreateContactProvider", resourceCulture);
            }
        }
        
        internal static string CreateDataSource {
            get {
                return ResourceManager.GetString("CreateDataSource", resourceCulture);
            }
        }
        
        internal static string CreateDataSourceTip {
            get {
                return ResourceManager.GetString("CreateDataSourceTip", resourceCulture);
            }
        }
        
        internal static string CreatedBy {
            get {
                return ResourceManager.GetString("CreatedBy", resourceCulture);
            }
        }
        
        internal static string CreateDesignerField {
            get {
                return ResourceManager.GetString("CreateDesignerField", resourceCulture);
            }
        }
        
        internal static string CreateDesignerFieldTip {
            get {
                return ResourceManager.GetString("CreateDesignerFieldTip", resourceCulture);
            }
        }
        
        internal static string CreateDesignerHint {
            get {
                return ResourceManager.GetString("CreateDesignerHint", resourceCulture);
            }
        }
        
        internal static string CreateDesignerHintTip {
            get {
                return ResourceManager.GetString("CreateDesignerHintTip", resourceCulture);
            }
        }
        
        internal static string CreateDocument {
            get {
                return ResourceManager.GetString("CreateDocument", resourceCulture);
            }
        }
        
        internal static string CreateDocumentTip {
            get {
                return ResourceManager.GetString("CreateDocumentTip", resourceCulture);
            }
        }
        
        internal static string CreateDot {
            get {
                return ResourceManager.GetString("CreateDot", resourceCulture);
            }
        }
        
        internal static string CreateField {
            get {
                return ResourceManager.GetString("CreateField", resourceCulture);
            }
        }
        
        internal static string CreateFieldTip {
            get {
                return ResourceManager.GetString("CreateFieldTip", resourceCulture);
            }
        }
        
        internal static string CreateFileError {
            get {
                return ResourceManager.GetString("CreateFileError", resourceCulture);
            }
        }
        
        internal static string CreateHint {
            get {
                return ResourceManager.GetString("CreateHint", resourceCulture);
            }
        }
        
        internal static string CreateMailServiceProvider {
            get {
                return ResourceManager.GetString("CreateMailServiceProvider", resourceCulture);
            }
        }
        
        internal static string CreateNaming {
            get {
                return ResourceManager.GetString("CreateNaming", resourceCulture);
            }
        }
        
        internal static string CreateNamingTip {
            get {
                return ResourceManager.GetString("CreateNamingTip", resourceCulture);
            }
        }
        
        internal static string CreateNetworkImage {
            get {
                return ResourceManager.GetString("CreateNetworkImage", resourceCulture);
            }
        }
        
        internal static string CreateNewBatch {
            get {
                return ResourceManager.GetString("CreateNewBatch", resourceCulture);
            }
        }
        
        internal static string CreateNewDocType {
            get {
                return ResourceManager.GetString("CreateNewDocType", resourceCulture);
            }
        }
        
        internal static string CreateNewShortcutTip {
            get {
                return ResourceManager.GetString("CreateNewShortcutTip", resourceCulture);
            }
        }
        
        internal static string CreateNewType {
            get {
                return ResourceManager.GetString("CreateNewType", resourceCulture);
            }
        }
        
        internal static string CreateOneFile {
            get {
                return ResourceManager.GetString("CreateOneFile", resourceCulture);
            }
        }
        
        internal static string CreateOutput {
            get {
                return ResourceManager.GetString("CreateOutput", resourceCulture);
            }
        }
        
        internal static string CreateOutputTip {
            get {
                return ResourceManager.GetString("CreateOutputTip", resourceCulture);
            }
        }
        
        internal static string CreatePDFA {
            get {
                return ResourceManager.GetString("CreatePDFA", resourceCulture);
            }
        }
        
        internal static string CreateProject {
            get {
                return ResourceManager.GetString("CreateProject", resourceCulture);
            }
        }
        
        internal static string CreateProjectPerm {
            get {
                return ResourceManager.GetString("CreateProjectPerm", resourceCulture);
            }
        }
        
        internal static string CreateProjectTip {
            get {
                return ResourceManager.GetString("CreateProjectTip", resourceCulture);
            }
        }
        
        internal static string CreateScript {
            get {
                return ResourceManager.GetString("CreateScript", resourceCulture);
            }
        }
        
        internal static string CreateScriptTip {
            get {
                return ResourceManager.GetString("CreateScriptTip", resourceCulture);
            }
        }
        
        internal static string CreateShortcut {
            get {
                return ResourceManager.GetString("CreateShortcut", resourceCulture);
            }
        }
        
        internal static string CreateShortcutCopy {
            get {
                return ResourceManager.GetString("CreateShortcutCopy", resourceCulture);
            }
        }
        
        internal static string CreateShortcutTip {
            get {
                return ResourceManager.GetString("CreateShortcutTip", resourceCulture);
            }
        }
        
        internal static string CreatesShortcut {
            get {
                return ResourceManager.GetString("CreatesShortcut", resourceCulture);
            }
        }
        
        internal static string CreateStringFormat {
            get {
                return ResourceManager.GetString("CreateStringFormat", resourceCulture);
            }
        }
        
        internal static string CreateSupplier {
            get {
                return ResourceManager.GetString("CreateSupplier", resourceCulture);
            }
        }
        
        internal static string CreateSupplierTip {
            get {
                return ResourceManager.GetString("CreateSupplierTip", resourceCulture);
            }
        }
    }
}
