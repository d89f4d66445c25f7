namespace GartaTro.Resources {
    using System;

    internal partial class ResTexts {
        
        internal static string AllPluginsCategoryTip {
            get {
                return ResourceManager.GetString("AllPluginsCategoryTip", resourceCulture);
            }
        }
        
        internal static string allUsersTexts {
            get {
                return ResourceManager.GetString("allUsersTexts", resourceCulture);
            }
        }
        
        internal static string ALongTime {
            get {
                return ResourceManager.GetString("ALongTime", resourceCulture);
            }
        }
        
        internal static string Analyze {
            get {
                return ResourceManager.GetString("Analyze", resourceCulture);
            }
        }
        
        internal static string AnalyzeTip {
            get {
                return ResourceManager.GetString("AnalyzeTip", resourceCulture);
            }
        }
        
        internal static string Anchor {
            get {
                return ResourceManager.GetString("Anchor", resourceCulture);
            }
        }
        
        internal static string AnchorPointDetection {
            get {
                return ResourceManager.GetString("AnchorPointDetection", resourceCulture);
            }
        }
        
        internal static string AnchorPointDetectionTip {
            get {
                return ResourceManager.GetString("AnchorPointDetectionTip", resourceCulture);
            }
        }
        
        internal static string AnchorPoints {
            get {
                return ResourceManager.GetString("AnchorPoints", resourceCulture);
            }
        }
        
        internal static string AnchorPointShape {
            get {
                return ResourceManager.GetString("AnchorPointShape", resourceCulture);
            }
        }
        
        internal static string AnchorPointText {
            get {
                return ResourceManager.GetString("AnchorPointText", resourceCulture);
            }
        }
        
        internal static string AnchorShape {
            get {
                return ResourceManager.GetString("AnchorShape", resourceCulture);
            }
        }
        
        internal static string And {
            get {
                return ResourceManager.GetString("And", resourceCulture);
            }
        }
        
        internal static string AndExpr {
            get {
                return ResourceManager.GetString("AndExpr", resourceCulture);
            }
        }
        
        internal static string AndGroup {
            get {
                return ResourceManager.GetString("AndGroup", resourceCulture);
            }
        }
        
        internal static string Angle {
            get {
                return ResourceManager.GetString("Angle", resourceCulture);
            }
        }
        
        internal static string AnnotateImageCircle {
            get {
                return ResourceManager.GetString("AnnotateImageCircle", resourceCulture);
            }
        }
        
        internal static string AnnotateImageEllipse {
            get {
                return ResourceManager.GetString("AnnotateImageEllipse", resourceCulture);
            }
        }
        
        internal static string AnnotateImageRect {
            get {
                return ResourceManager.GetString("AnnotateImageRect", resourceCulture);
            }
        }
        
        internal static string AntivirusCheckingFiles {
            get {
                return ResourceManager.GetString("AntivirusCheckingFiles", resourceCulture);
            }
        }
        
        internal static string AnyDirection {
            get {
                return ResourceManager.GetString("AnyDirection", resourceCulture);
            }
        }
        
        internal static string Anytime {
            get {
                return ResourceManager.GetString("Anytime", resourceCulture);
            }
        }
        
        internal static string Anywhere {
            get {
                return ResourceManager.GetString("Anywhere", resourceCulture);
            }
        }
        
        internal static string Append {
            get {
                return ResourceManager.GetString("Append", resourceCulture);
            }
        }
        
        internal static string AppendExistingFile {
            get {
                return ResourceManager.GetString("AppendExistingFile", resourceCulture);
            }
        }
        
        internal static string AppendSimple {
            get {
                return ResourceManager.GetString("AppendSimple", resourceCulture);
            }
        }
        
        internal static string Application {
            get {
                return ResourceManager.GetString("Application", resourceCulture);
            }
        }
        
        internal static string ApplicationBusy {
            get {
                return ResourceManager.GetString("ApplicationBusy", resourceCulture);
            }
        }
        
        internal static string ApplicationDisconnected {
            get {
                return ResourceManager.GetString("ApplicationDisconnected", resourceCulture);
            }
        }
        
        internal static string ApplicationLogging {
            get {
                return ResourceManager.GetString("ApplicationLogging", resourceCulture);
            }
        }
        
        internal static string ApplicationName {
            get {
                return ResourceManager.GetString("ApplicationName", resourceCulture);
            }
        }
        
        internal static string ApplicationShortcuts {
            get {
                return ResourceManager.GetString("ApplicationShortcuts", resourceCulture);
            }
        }
        
        internal static string Apply {
            get {
                return ResourceManager.GetString("Apply", resourceCulture);
            }
        }
        
        internal static string ApplyTip {
            get {
                return ResourceManager.GetString("ApplyTip", resourceCulture);
            }
        }
        
        internal static string Arrange {
            get {
                return ResourceManager.GetString("Arrange", resourceCulture);
            }
        }
        
        internal static string Arrangement {
            get {
                return ResourceManager.GetString("Arrangement", resourceCulture);
            }
        }
        
        internal static string ArrangeTip {
            get {
                return ResourceManager.GetString("ArrangeTip", resourceCulture);
            }
        }
        
        internal static string ArrayCapacityError {
            get {
                return ResourceManager.GetString("ArrayCapacityError", resourceCulture);
            }
        }
        
        internal static string As {
            get {
                return ResourceManager.GetString("As", resourceCulture);
            }
        }
        
        internal static string Ascending {
            get {
                return ResourceManager.GetString("Ascending", resourceCulture);
            }
        }
        
        internal static string AskExportFolder {
            get {
                return ResourceManager.GetString("AskExportFolder", resourceCulture);
            }
        }
        
        internal static string AskExportFolderDocType {
            get {
                return ResourceManager.GetString("AskExportFolderDocType", resourceCulture);
            }
        }
        
        internal static string AssignField {
            get {
                return ResourceManager.GetString("AssignField", resourceCulture);
            }
        }
        
        internal static string AssignFieldTip {
            get {
                return ResourceManager.GetString("AssignFieldTip", resourceCulture);
            }
        }
        
        internal static string AssignScannerButton {
            get {
                return ResourceManager.GetString("AssignScannerButton", resourceCulture);
            }
        }
        
        internal static string AssignToScannerButton {
            get {
                return ResourceManager.GetString("AssignToScannerButton", resourceCulture);
            }
        }
        
        internal static string AssignValue {
            get {
                return ResourceManager.GetString("AssignValue", resourceCulture);
            }
        }
        
        internal static string AssignValueTip {
            get {
                return ResourceManager.GetString("AssignValueTip", resourceCulture);
            }
        }
        
        internal static string AssignZone {
            get {
                return ResourceManager.GetString("AssignZone", resourceCulture);
            }
        }
        
        internal static string Attach {
            get {
                return ResourceManager.GetString("Attach", resourceCulture);
            }
        }
        
        internal static string AttachAllPages {
            get {
                return ResourceManager.GetString("AttachAllPages", resourceCulture);
            }
        }
        
        internal static string AttachmentsTooLarge {
            get {
                return ResourceManager.GetString("AttachmentsTooLarge", resourceCulture);
            }
        }
        
        internal static string AttachPageMenu {
            get {
                return ResourceManager.GetString("AttachPageMenu", resourceCulture);
            }
        }
        
        internal static string AttachTip {
            get {
                return ResourceManager.GetString("AttachTip", resourceCulture);
            }
        }
        
        internal static string AttachViewer {
            get {
                return ResourceManager.GetString("AttachViewer", resourceCulture);
            }
        }
        
        internal static string Attention {
            get {
                return ResourceManager.GetString("Attention", resourceCulture);
            }
        }
        
        internal static string Authentication {
            get {
                return ResourceManager.GetString("Authentication", resourceCulture);
            }
        }
        
        internal static string Author {
            get {
                return ResourceManager.GetString("Author", resourceCulture);
            }
        }
        
        internal static string AuthorizedGroup {
            get {
                return ResourceManager.GetString("AuthorizedGroup", resourceCulture);
            }
        }
        
        internal static string AuthorizedGroups {
            get {
                return ResourceManager.GetString("AuthorizedGroups", resourceCulture);
            }
        }
        
        internal static string AuthorSimple {
            get {
                return ResourceManager.GetString("AuthorSimple", resourceCulture);
            }
        }
        
        internal static string Auto {
            get {
                return ResourceManager.GetString("Auto", resourceCulture);
            }
        }
        
        internal static string AutoActivation {
            get {
                return ResourceManager.GetString("AutoActivation", resourceCulture);
            }
        }
        
        internal static string AutoCheckout {
            get {
                return ResourceManager.GetString("AutoCheckout", resourceCulture);
            }
        }
        
        internal static string AutoDeskew {
            get {
                return ResourceManager.GetString("AutoDeskew", resourceCulture);
            }
        }
        
        internal static string AutoDeskewTip {
            get {
                return ResourceManager.GetString("AutoDeskewTip", resourceCulture);
            }
        }
        
        internal static string AutoDetect {
            get {
                return ResourceManager.GetString("AutoDetect", resourceCulture);
            }
        }
        
        internal static string AutoDetectSize {
            get {
                return ResourceManager.GetString("AutoDetectSize", resourceCulture);
            }
        }
        
        internal static string AutoExposure {
            get {
                return ResourceManager.GetString("AutoExposure", resourceCulture);
            }
        }
        
        internal static string AutoExposureShort {
            get {
                return ResourceManager.GetString("AutoExposureShort", resourceCulture);
            }
        }
        
        internal static string Automate {
            get {
                return ResourceManager.GetString("Automate", resourceCulture);
            }
        }
        
        internal static string Automatic {
            get {
                return ResourceManager.GetString("Automatic", resourceCulture);
            }
        }
        
        internal static string AutomaticallyOpenDocuments {
            get {
                return ResourceManager.GetString("AutomaticallyOpenDocuments", resourceCulture);
            }
        }
        
        internal static string AutomaticResolution {
            get {
                return ResourceManager.GetString("AutomaticResolution", resourceCulture);
            }
        }
        
        internal static string AutoOrient {
            get {
                return ResourceManager.GetString("AutoOrient", resourceCulture);
            }
        }
        
        internal static string AutoOrientation {
            get {
                return ResourceManager.GetString("AutoOrientation", resourceCulture);
            }
        }
        
        internal static string AutoRotate {
            get {
                return ResourceManager.GetString("AutoRotate", resourceCulture);
            }
        }
        
        internal static string AutoRotateTip {
            get {
                return ResourceManager.GetString("AutoRotateTip", resourceCulture);
            }
        }
        
        internal static string AutoThreshold {
            get {
                return ResourceManager.GetString("AutoThreshold", resourceCulture);
            }
        }
        
        internal static string AutoThresholdShort {
            get {
                return ResourceManager.GetString("AutoThresholdShort", resourceCulture);
            }
        }
        
        internal static string AutoZoom {
            get {
                return ResourceManager.GetString("AutoZoom", resourceCulture);
            }
        }
        
        internal static string AvailableActions {
            get {
                return ResourceManager.GetString("AvailableActions", resourceCulture);
            }
        }
        
        internal static string availableBodyTextTexts {
            get {
                return ResourceManager.GetString("availableBodyTextTexts", resourceCulture);
            }
        }
        
        internal static string AvailableUpdates {
            get {
                return ResourceManager.GetString("AvailableUpdates", resourceCulture);
            }
        }
        
        internal static string AvailableVersion {
            get {
                return ResourceManager.GetString("AvailableVersion", resourceCulture);
            }
        }
        
        internal static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        internal static string Background {
            get {
                return ResourceManager.GetString("Background", resourceCulture);
            }
        }
        
        internal static string BackgroundExportation {
            get {
                return ResourceManager.GetString("BackgroundExportation", resourceCulture);
            }
        }
        
        internal static string BackSource {
            get {
                return ResourceManager.GetString("BackSource", resourceCulture);
            }
        }
        
        internal static string Backup {
            get {
                return ResourceManager.GetString("Backup", resourceCulture);
            }
        }
        
        internal static string BackupFiles {
            get {
                return ResourceManager.GetString("BackupFiles", resourceCulture);
            }
        }
        
        internal static string Bank {
            get {
                return ResourceManager.GetString("Bank", resourceCulture);
            }
        }
        
        internal static string BankAccount {
            get {
                return ResourceManager.GetString("BankAccount", resourceCulture);
            }
        }
        
        internal static string BankCountry {
            get {
                return ResourceManager.GetString("BankCountry", resourceCulture);
            }
        }
        
        internal static string BankSortCode {
            get {
                return ResourceManager.GetString("BankSortCode", resourceCulture);
            }
        }
        
        internal static string bannerTexts {
            get {
                return ResourceManager.GetString("bannerTexts", resourceCulture);
            }
        }
        
        internal static string bannerTextTexts {
            get {
                return ResourceManager.GetString("bannerTextTexts", resourceCulture);
            }
        }
        
        internal static string Barcode {
            get {
                return ResourceManager.GetString("Barcode", resourceCulture);
            }
        }
        
        internal static string Barcode0 {
            get {
                return ResourceManager.GetString("Barcode0", resourceCulture);
            }
        }
        
        internal static string Barcode1 {
            get {
                return ResourceManager.GetString("Barcode1", resourceCulture);
            }
        }
        
        internal static string Barcode10 {
            get {
                return ResourceManager.GetString("Barcode10", resourceCulture);
            }
        }
        
        internal static string Barcode11 {
            get {
                return ResourceManager.GetString("Barcode11", resourceCulture);
            }
        }
        
        internal static string Barcode12 {
            get {
                return ResourceManager.GetString("Barcode12", resourceCulture);
            }
        }
        
        internal static string Barcode13 {
            get {
                return ResourceManager.GetString("Barcode13", resourceCulture);
            }
        }
        
        internal static string Barcode14 {
            get {
                return ResourceManager.GetString("Barcode14", resourceCulture);
            }
        }
        
        internal static string Barcode15 {
            get {
                return ResourceManager.GetString("Barcode15", resourceCulture);
            }
        }
        
        internal static string Barcode16 {
            get {
                return ResourceManager.GetString("Barcode16", resourceCulture);
            }
        }
        
        internal static string Barcode17 {
            get {
                return ResourceManager.GetString("Barcode17", resourceCulture);
            }
        }
        
        internal static string Barcode18 {
            get {
                return ResourceManager.GetString("Barcode18", resourceCulture);
            }
        }
        
        internal static string Barcode19 {
            get {
                return ResourceManager.GetString("Barcode19", resourceCulture);
            }
        }
        
        internal static string Barcode2 {
            get {
                return ResourceManager.GetString("Barcode2", resourceCulture);
            }
        }
        
        internal static string Barcode20 {
            get {
                return ResourceManager.GetString("Barcode20", resourceCulture);
            }
        }
        
        internal static string Barcode21 {
            get {
                return ResourceManager.GetString("Barcode21", resourceCulture);
            }
        }
        
        internal static string Barcode22 {
            get {
                return ResourceManager.GetString("Barcode22", resourceCulture);
            }
        }
        
        internal static string Barcode23 {
            get {
                return ResourceManager.GetString("Barcode23", resourceCulture);
            }
        }
        
        internal static string Barcode24 {
            get {
                return ResourceManager.GetString("Barcode24", resourceCulture);
            }
        }
        
        internal static string Barcode25 {
            get {
                return ResourceManager.GetString("Barcode25", resourceCulture);
            }
        }
        
        internal static string Barcode26 {
            get {
                return ResourceManager.GetString("Barcode26", resourceCulture);
            }
        }
        
        internal static string Barcode27 {
            get {
                return ResourceManager.GetString("Barcode27", resourceCulture);
            }
        }
        
        internal static string Barcode28 {
            get {
                return ResourceManager.GetString("Barcode28", resourceCulture);
            }
        }
        
        internal static string Barcode29 {
            get {
                return ResourceManager.GetString("Barcode29", resourceCulture);
            }
        }
        
        internal static string Barcode3 {
            get {
                return ResourceManager.GetString("Barcode3", resourceCulture);
            }
        }
        
        internal static string Barcode30 {
            get {
                return ResourceManager.GetString("Barcode30", resourceCulture);
            }
        }
        
        internal static string Barcode31 {
            get {
                return ResourceManager.GetString("Barcode31", resourceCulture);
            }
        }
        
        internal static string Barcode4 {
            get {
                return ResourceManager.GetString("Barcode4", resourceCulture);
            }
        }
        
        internal static string Barcode5 {
            get {
                return ResourceManager.GetString("Barcode5", resourceCulture);
            }
        }
        
        internal static string Barcode6 {
            get {
                return ResourceManager.GetString("Barcode6", resourceCulture);
            }
        }
        
        internal static string Barcode7 {
            get {
                return ResourceManager.GetString("Barcode7", resourceCulture);
            }
        }
        
        internal static string Barcode8 {
            get {
                return ResourceManager.GetString("Barcode8", resourceCulture);
            }
        }
        
        internal static string Barcode9 {
            get {
                return ResourceManager.GetString("Barcode9", resourceCulture);
            }
        }
        
        internal static string BarcodeExtractionError {
            get {
                return ResourceManager.GetString("BarcodeExtractionError", resourceCulture);
            }
        }
        
        internal static string BarcodeNotFound {
            get {
                return ResourceManager.GetString("BarcodeNotFound", resourceCulture);
            }
        }
        
        internal static string BasedOnBarcode {
            get {
                return ResourceManager.GetString("BasedOnBarcode", resourceCulture);
            }
        }
        
        internal static string BasedOnBlankPages {
            get {
                return ResourceManager.GetString("BasedOnBlankPages", resourceCulture);
            }
        }
        
        internal static string BasedOnBlankPagesMasc {
            get {
                return ResourceManager.GetString("BasedOnBlankPagesMasc", resourceCulture);
            }
        }
        
        internal static string BasedOnDocumentCount {
            get {
                return ResourceManager.GetString("BasedOnDocumentCount", resourceCulture);
            }
        }
        
        internal static string BasedOnDocumentCountMasc {
            get {
                return ResourceManager.GetString("BasedOnDocumentCountMasc", resourceCulture);
            }
        }
        
        internal static string BasedOnExtractData {
            get {
                return ResourceManager.GetString("BasedOnExtractData", resourceCulture);
            }
        }
        
        internal static string BasedOnExtractDataMasc {
            get {
                return ResourceManager.GetString("BasedOnExtractDataMasc", resourceCulture);
            }
        }
        
        internal static string BasedOnFingerPrint {
            get {
                return ResourceManager.GetString("BasedOnFingerPrint", resourceCulture);
            }
        }
        
        internal static string BasedOnPageCount {
            get {
                return ResourceManager.GetString("BasedOnPageCount", resourceCulture);
            }
        }
        
        internal static string BasedOnPageCountMasc {
            get {
                return ResourceManager.GetString("BasedOnPageCountMasc", resourceCulture);
            }
        }
        
        internal static string BasedOnPageIndex {
            get {
                return ResourceManager.GetString("BasedOnPageIndex", resourceCulture);
            }
        }
        
        internal static string BasedOnPageType {
            get {
                return ResourceManager.GetString("BasedOnPageType", resourceCulture);
            }
        }
        
        internal static string BasedOnPageTypeMasc {
            get {
                return ResourceManager.GetString("BasedOnPageTypeMasc", resourceCulture);
            }
        }
        
        internal static string BasedOnPatchcode {
            get {
                return ResourceManager.GetString("BasedOnPatchcode", resourceCulture);
            }
        }
        
        internal static string BasedOnText {
            get {
                return ResourceManager.GetString("BasedOnText", resourceCulture);
            }
        }
        
        internal static string BaseFilename {
            get {
                return ResourceManager.GetString("BaseFilename", resourceCulture);
            }
        }
        
        internal static string BaseName {
            get {
                return ResourceManager.GetString("BaseName", resourceCulture);
            }
        }
        
        internal static string Batch {
            get {
                return ResourceManager.GetString("Batch", resourceCulture);
            }
        }
        
        internal static string BatchCollectionNullError {
            get {
                return ResourceManager.GetString("BatchCollectionNullError", resourceCulture);
            }
        }
        
        internal static string BatchCreatedOn {
            get {
                return ResourceManager.GetString("BatchCreatedOn", resourceCulture);
            }
        }
        
        internal static string BatchCreationError {
            get {
                return ResourceManager.GetString("BatchCreationError", resourceCulture);
            }
        }
        
        internal static string BatchDefinitionTypeError {
            get {
                return ResourceManager.GetString("BatchDefinitionTypeError", resourceCulture);
            }
        }
        
        internal static string BatchDelete {
            get {
                return ResourceManager.GetString("BatchDelete", resourceCulture);
            }
        }
        
        internal static string BatchDeletionError {
            get {
                return ResourceManager.GetString("BatchDeletionError", resourceCulture);
            }
        }
        
        internal static string BatchDocTitle {
            get {
                return ResourceManager.GetString("BatchDocTitle", resourceCulture);
            }
        }
        
        internal static string BatchDownloadError {
            get {
                return ResourceManager.GetString("BatchDownloadError", resourceCulture);
            }
        }
        
        internal static string BatchEmptyError {
            get {
                return ResourceManager.GetString("BatchEmptyError", resourceCulture);
            }
        }
        
        internal static string BatchEmptyError0 {
            get {
                return ResourceManager.GetString("BatchEmptyError0", resourceCulture);
            }
        }
        
        internal static string Batches {
            get {
                return ResourceManager.GetString("Batches", resourceCulture);
            }
        }
        
        internal static string BatchesErrorTip {
            get {
                return ResourceManager.GetString("BatchesErrorTip", resourceCulture);
            }
        }
        
        internal static string BatchesReadyTip {
            get {
                return ResourceManager.GetString("BatchesReadyTip", resourceCulture);
            }
        }
        
        internal static string BatchIdentification {
            get {
                return ResourceManager.GetString("BatchIdentification", resourceCulture);
            }
        }
        
        internal static string BatchIndexes {
            get {
                return ResourceManager.GetString("BatchIndexes", resourceCulture);
            }
        }
        
        internal static string BatchLockOtherApp {
            get {
                return ResourceManager.GetString("BatchLockOtherApp", resourceCulture);
            }
        }
        
        internal static string BatchMatchingError {
            get {
                return ResourceManager.GetString("BatchMatchingError", resourceCulture);
            }
        }
        
        internal static string BatchNotReady {
            get {
                return ResourceManager.GetString("BatchNotReady", resourceCulture);
            }
        }
        
        internal static string BatchSelectionError {
            get {
                return ResourceManager.GetString("BatchSelectionError", resourceCulture);
            }
        }
        
        internal static string BatchService {
            get {
                return ResourceManager.GetString("BatchService", resourceCulture);
            }
        }
        
        internal static string BatchShortInfo {
            get {
                return ResourceManager.GetString("BatchShortInfo", resourceCulture);
            }
        }
        
        internal static string BatchTypeCounter {
            get {
                return ResourceManager.GetString("BatchTypeCounter", resourceCulture);
            }
        }
        
        internal static string BatchValidationFailure {
            get {
                return ResourceManager.GetString("BatchValidationFailure", resourceCulture);
            }
        }
        
        internal static string Begin {
            get {
                return ResourceManager.GetString("Begin", resourceCulture);
            }
        }
        
        internal static string BestQuality {
            get {
                return ResourceManager.GetString("BestQuality", resourceCulture);
            }
        }
        
        internal static string Between {
            get {
                return ResourceManager.GetString("Between", resourceCulture);
            }
        }
        
        internal static string BinarizationManual {
            get {
                return ResourceManager.GetString("BinarizationManual", resourceCulture);
            }
        }
        
        internal static string BinarizationSmoothing {
            get {
                return ResourceManager.GetString("BinarizationSmoothing", resourceCulture);
            }
        }
        
        internal static string BinarizationThreshold {
            get {
                return ResourceManager.GetString("BinarizationThreshold", resourceCulture);
            }
        }
        
        internal static string Binarize {
            get {
                return ResourceManager.GetString("Binarize", resourceCulture);
            }
        }
        
        internal static string Bitonal {
            get {
                return ResourceManager.GetString("Bitonal", resourceCulture);
            }
        }
        
        internal static string BitsPerPixel {
            get {
                return ResourceManager.GetString("BitsPerPixel", resourceCulture);
            }
        }
        
        internal static string BlackAndWhite {
            get {
                return ResourceManager.GetString("BlackAndWhite", resourceCulture);
            }
        }
        
        internal static string BlackAndWhiteCompression {
            get {
                return ResourceManager.GetString("BlackAndWhiteCompression", resourceCulture);
            }
        }
        
        internal static string BlackBorderRemoval {
            get {
                return ResourceManager.GetString("BlackBorderRemoval", resourceCulture);
            }
        }
        
        internal static string BlankImage {
            get {
                return ResourceManager.GetString("BlankImage", resourceCulture);
            }
        }
        
        internal static string BlankPageDeletion {
            get {
                return ResourceManager.GetString("BlankPageDeletion", resourceCulture);
            }
        }
        
        internal static string BlankPageDeletionTip {
            get {
                return ResourceManager.GetString("BlankPageDeletionTip", resourceCulture);
            }
        }
        
        internal static string BlankPageRemoval {
            get {
                return ResourceManager.GetString("BlankPageRemoval", resourceCulture);
            }
        }
        
        internal static string BlankPagesAutomaticallyDeleted {
            get {
                return ResourceManager.GetString("BlankPagesAutomaticallyDeleted", resourceCulture);
            }
        }
        
        internal static string BlankPageSettings {
            get {
                return ResourceManager.GetString("BlankPageSettings", resourceCulture);
            }
        }
        
        internal static string Blue {
            get {
                return ResourceManager.GetString("Blue", resourceCulture);
            }
        }
        
        internal static string BMPFileTypeSettings {
            get {
                return ResourceManager.GetString("BMPFileTypeSettings", resourceCulture);
            }
        }
        
        internal static string BMPSettings {
            get {
                return ResourceManager.GetString("BMPSettings", resourceCulture);
            }
        }
        
        internal static string BodyDot {
            get {
                return ResourceManager.GetString("BodyDot", resourceCulture);
            }
        }
        
        internal static string bodyText1Texts {
            get {
                return ResourceManager.GetString("bodyText1Texts", resourceCulture);
            }
        }
        
        internal static string Bold {
            get {
                return ResourceManager.GetString("Bold", resourceCulture);
            }
        }
        
        internal static string BookEmpty {
            get {
                return ResourceManager.GetString("BookEmpty", resourceCulture);
            }
        }
        
        internal static string BookHeadFootPath {
            get {
                return ResourceManager.GetString("BookHeadFootPath", resourceCulture);
            }
        }
        
        internal static string BookLayout {
            get {
                return ResourceManager.GetString("BookLayout", resourceCulture);
            }
        }
        
        internal static string BookLayout0 {
            get {
                return ResourceManager.GetString("BookLayout0", resourceCulture);
            }
        }
        
        internal static string BookmarkAll {
            get {
                return ResourceManager.GetString("BookmarkAll", resourceCulture);
            }
        }
        
        internal static string BookmarkAllTip {
            get {
                return ResourceManager.GetString("BookmarkAllTip", resourceCulture);
            }
        }
        
        internal static string BookmarksMode {
            get {
                return ResourceManager.GetString("BookmarksMode", resourceCulture);
            }
        }
        
        internal static string Border {
            get {
                return ResourceManager.GetString("Border", resourceCulture);
            }
        }
        
        internal static string Both {
            get {
                return ResourceManager.GetString("Both", resourceCulture);
            }
        }
        
        internal static string Bottom {
            get {
                return ResourceManager.GetString("Bottom", resourceCulture);
            }
        }
        
        internal static string BottomLeft {
            get {
                return ResourceManager.GetString("BottomLeft", resourceCulture);
            }
        }
        
        internal static string BottomRight {
            get {
                return ResourceManager.GetString("BottomRight", resourceCulture);
            }
        }
        
        internal static string Bottoms {
            get {
                return ResourceManager.GetString("Bottoms", resourceCulture);
            }
        }
        
        internal static string BottomToTop {
            get {
                return ResourceManager.GetString("BottomToTop", resourceCulture);
            }
        }
        
        internal static string BoxDestination {
            get {
                return ResourceManager.GetString("BoxDestination", resourceCulture);
            }
        }
        
        internal static string BoxDestinationTip {
            get {
                return ResourceManager.GetString("BoxDestinationTip", resourceCulture);
            }
        }
        
        internal static string BoxSettingsTip {
            get {
                return ResourceManager.GetString("BoxSettingsTip", resourceCulture);
            }
        }
        
        internal static string BoxWizardTitle {
            get {
                return ResourceManager.GetString("BoxWizardTitle", resourceCulture);
            }
        }
        
        internal static string BPP {
            get {
                return ResourceManager.GetString("BPP", resourceCulture);
            }
        }
        
        internal static string BppTo {
            get {
                return ResourceManager.GetString("BppTo", resourceCulture);
            }
        }
        
        internal static string BrazilianPortuguese {
            get {
                return ResourceManager.GetString("BrazilianPortuguese", resourceCulture);
            }
        }
        
        internal static string Brightness {
            get {
                return ResourceManager.GetString("Brightness", resourceCulture);
            }
        }
        
        internal static string BringForward {
            get {
                return ResourceManager.GetString("BringForward", resourceCulture);
            }
        }
        
        internal static string BringForwardTip {
            get {
                return ResourceManager.GetString("BringForwardTip", resourceCulture);
            }
        }
        
        internal static string BringToFront {
            get {
                return ResourceManager.GetString("BringToFront", resourceCulture);
            }
        }
        
        internal static string BringToFrontTip {
            get {
                return ResourceManager.GetString("BringToFrontTip", resourceCulture);
            }
        }
        
        internal static string Browse {
            get {
                return ResourceManager.GetString("Browse", resourceCulture);
            }
        }
        
        internal static string BrowseBack {
            get {
                return ResourceManager.GetString("BrowseBack", resourceCulture);
            }
        }
        
        internal static string BrowseBeforeScan {
            get {
                return ResourceManager.GetString("BrowseBeforeScan", resourceCulture);
            }
        }
        
        internal static string BrowseFilesBeforeScan {
            get {
                return ResourceManager.GetString("BrowseFilesBeforeScan", resourceCulture);
            }
        }
        
        internal static string BrowseFolder {
            get {
                return ResourceManager.GetString("BrowseFolder", resourceCulture);
            }
        }
        
        internal static string BrowseFoldersBeforeScan {
            get {
                return ResourceManager.GetString("BrowseFoldersBeforeScan", resourceCulture);
            }
        }
        
        internal static string BrowseForward {
            get {
                return ResourceManager.GetString("BrowseForward", resourceCulture);
            }
        }
        
        internal static string BrowseTip {
            get {
                return ResourceManager.GetString("BrowseTip", resourceCulture);
            }
        }
        
        internal static string BrowseUp {
            get {
                return ResourceManager.GetString("BrowseUp", resourceCulture);
            }
        }
        
        internal static string ButtonAlreadyExist {
            get {
                return ResourceManager.GetString("ButtonAlreadyExist", resourceCulture);
            }
        }
        
        internal static string ButtonError {
            get {
                return ResourceManager.GetString("ButtonError", resourceCulture);
            }
        }
        
        internal static string BWTiffCompression {
            get {
                return ResourceManager.GetString("BWTiffCompression", resourceCulture);
            }
        }
        
        internal static string Byte {
            get {
                return ResourceManager.GetString("Byte", resourceCulture);
            }
        }
        
        internal static string Bytes {
            get {
                return ResourceManager.GetString("Bytes", resourceCulture);
            }
        }
        
        internal static string Cache {
            get {
                return ResourceManager.GetString("Cache", resourceCulture);
            }
        }
        
        internal static string CacheSettings {
            get {
                return ResourceManager.GetString("CacheSettings", resourceCulture);
            }
        }
        
        internal static string Calendar {
            get {
                return ResourceManager.GetString("Calendar", resourceCulture);
            }
        }
        
        internal static string Call {
            get {
                return ResourceManager.GetString("Call", resourceCulture);
            }
        }
        
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        internal static string CancelJobQuestion {
            get {
                return ResourceManager.GetString("CancelJobQuestion", resourceCulture);
            }
        }
        
        internal static string Cancelling {
            get {
                return ResourceManager.GetString("Cancelling", resourceCulture);
            }
        }
        
        internal static string CancelOtherDestinations {
            get {
                return ResourceManager.GetString("CancelOtherDestinations", resourceCulture);
            }
        }
        
        internal static string CannotCopyFile {
            get {
                return ResourceManager.GetString("CannotCopyFile", resourceCulture);
            }
        }
        
        internal static string CannotCopyFile0 {
            get {
                return ResourceManager.GetString("CannotCopyFile0", resourceCulture);
            }
        }
        
        internal static string CannotDorpKindItemHere {
            get {
                return ResourceManager.GetString("CannotDorpKindItemHere", resourceCulture);
            }
        }
        
        internal static string CannotExecute {
            get {
                return ResourceManager.GetString("CannotExecute", resourceCulture);
            }
        }
        
        internal static string CannotGenerateTemporary {
            get {
                return ResourceManager.GetString("CannotGenerateTemporary", resourceCulture);
            }
        }
    }
}
