namespace GartaTro.Resources {
    using System;
    
    
    internal partial class ResTexts {
        
        internal static string PortSimple {
            get {
                return ResourceManager.GetString("PortSimple", resourceCulture);
            }
        }
        
        internal static string Position {
            get {
                return ResourceManager.GetString("Position", resourceCulture);
            }
        }
        
        internal static string PositivePattern {
            get {
                return ResourceManager.GetString("PositivePattern", resourceCulture);
            }
        }
        
        internal static string PostScanning {
            get {
                return ResourceManager.GetString("PostScanning", resourceCulture);
            }
        }
        
        internal static string PreferedDocumentsSizes {
            get {
                return ResourceManager.GetString("PreferedDocumentsSizes", resourceCulture);
            }
        }
        
        internal static string Prefix {
            get {
                return ResourceManager.GetString("Prefix", resourceCulture);
            }
        }
        
        internal static string Preparing {
            get {
                return ResourceManager.GetString("Preparing", resourceCulture);
            }
        }
        
        internal static string PreparingTitle {
            get {
                return ResourceManager.GetString("PreparingTitle", resourceCulture);
            }
        }
        
        internal static string PreProcessing {
            get {
                return ResourceManager.GetString("PreProcessing", resourceCulture);
            }
        }
        
        internal static string PreProcessingTip {
            get {
                return ResourceManager.GetString("PreProcessingTip", resourceCulture);
            }
        }
        
        internal static string prevButtonTexts {
            get {
                return ResourceManager.GetString("prevButtonTexts", resourceCulture);
            }
        }
        
        internal static string Preview {
            get {
                return ResourceManager.GetString("Preview", resourceCulture);
            }
        }
        
        internal static string Previous {
            get {
                return ResourceManager.GetString("Previous", resourceCulture);
            }
        }
        
        internal static string PreviousLine {
            get {
                return ResourceManager.GetString("PreviousLine", resourceCulture);
            }
        }
        
        internal static string PreviousLineTip {
            get {
                return ResourceManager.GetString("PreviousLineTip", resourceCulture);
            }
        }
        
        internal static string PreviousPage {
            get {
                return ResourceManager.GetString("PreviousPage", resourceCulture);
            }
        }
        
        internal static string PreviousPageTip {
            get {
                return ResourceManager.GetString("PreviousPageTip", resourceCulture);
            }
        }
        
        internal static string PreviousTip {
            get {
                return ResourceManager.GetString("PreviousTip", resourceCulture);
            }
        }
        
        internal static string PrevPageMenu {
            get {
                return ResourceManager.GetString("PrevPageMenu", resourceCulture);
            }
        }
        
        internal static string Print {
            get {
                return ResourceManager.GetString("Print", resourceCulture);
            }
        }
        
        internal static string Printer {
            get {
                return ResourceManager.GetString("Printer", resourceCulture);
            }
        }
        
        internal static string PrinterCopy {
            get {
                return ResourceManager.GetString("PrinterCopy", resourceCulture);
            }
        }
        
        internal static string PrinterDestination {
            get {
                return ResourceManager.GetString("PrinterDestination", resourceCulture);
            }
        }
        
        internal static string PrinterDestinationTip {
            get {
                return ResourceManager.GetString("PrinterDestinationTip", resourceCulture);
            }
        }
        
        internal static string PrinterOptions {
            get {
                return ResourceManager.GetString("PrinterOptions", resourceCulture);
            }
        }
        
        internal static string PrinterSettings {
            get {
                return ResourceManager.GetString("PrinterSettings", resourceCulture);
            }
        }
        
        internal static string PrinterSettingsTip {
            get {
                return ResourceManager.GetString("PrinterSettingsTip", resourceCulture);
            }
        }
        
        internal static string PrinterSetup {
            get {
                return ResourceManager.GetString("PrinterSetup", resourceCulture);
            }
        }
        
        internal static string PrinterStringError {
            get {
                return ResourceManager.GetString("PrinterStringError", resourceCulture);
            }
        }
        
        internal static string Printing {
            get {
                return ResourceManager.GetString("Printing", resourceCulture);
            }
        }
        
        internal static string PrintingAllowed {
            get {
                return ResourceManager.GetString("PrintingAllowed", resourceCulture);
            }
        }
        
        internal static string PrintingAllowed0 {
            get {
                return ResourceManager.GetString("PrintingAllowed0", resourceCulture);
            }
        }
        
        internal static string PrintingAllowed1 {
            get {
                return ResourceManager.GetString("PrintingAllowed1", resourceCulture);
            }
        }
        
        internal static string PrintingAllowed2 {
            get {
                return ResourceManager.GetString("PrintingAllowed2", resourceCulture);
            }
        }
        
        internal static string PrintPreview {
            get {
                return ResourceManager.GetString("PrintPreview", resourceCulture);
            }
        }
        
        internal static string PrintPreviewTip {
            get {
                return ResourceManager.GetString("PrintPreviewTip", resourceCulture);
            }
        }
        
        internal static string PrintQueueError {
            get {
                return ResourceManager.GetString("PrintQueueError", resourceCulture);
            }
        }
        
        internal static string PrintScaling {
            get {
                return ResourceManager.GetString("PrintScaling", resourceCulture);
            }
        }
        
        internal static string PrintTip {
            get {
                return ResourceManager.GetString("PrintTip", resourceCulture);
            }
        }
        
        internal static string Process {
            get {
                return ResourceManager.GetString("Process", resourceCulture);
            }
        }
        
        internal static string Processed {
            get {
                return ResourceManager.GetString("Processed", resourceCulture);
            }
        }
        
        internal static string ProcessInfo {
            get {
                return ResourceManager.GetString("ProcessInfo", resourceCulture);
            }
        }
        
        internal static string Processing {
            get {
                return ResourceManager.GetString("Processing", resourceCulture);
            }
        }
        
        internal static string ProcessingError {
            get {
                return ResourceManager.GetString("ProcessingError", resourceCulture);
            }
        }
        
        internal static string productInfoTexts {
            get {
                return ResourceManager.GetString("productInfoTexts", resourceCulture);
            }
        }
        
        internal static string Programmatic {
            get {
                return ResourceManager.GetString("Programmatic", resourceCulture);
            }
        }
        
        internal static string ProgramVersion {
            get {
                return ResourceManager.GetString("ProgramVersion", resourceCulture);
            }
        }
        
        internal static string Progress {
            get {
                return ResourceManager.GetString("Progress", resourceCulture);
            }
        }
        
        internal static string ProgressBinarization {
            get {
                return ResourceManager.GetString("ProgressBinarization", resourceCulture);
            }
        }
        
        internal static string ProgressCancelling {
            get {
                return ResourceManager.GetString("ProgressCancelling", resourceCulture);
            }
        }
        
        internal static string ProgressCopyingToClipboard {
            get {
                return ResourceManager.GetString("ProgressCopyingToClipboard", resourceCulture);
            }
        }
        
        internal static string ProgressCreateDocuments {
            get {
                return ResourceManager.GetString("ProgressCreateDocuments", resourceCulture);
            }
        }
        
        internal static string ProgressCreateImages {
            get {
                return ResourceManager.GetString("ProgressCreateImages", resourceCulture);
            }
        }
        
        internal static string ProgressDeskew {
            get {
                return ResourceManager.GetString("ProgressDeskew", resourceCulture);
            }
        }
        
        internal static string ProgressExportingPage {
            get {
                return ResourceManager.GetString("ProgressExportingPage", resourceCulture);
            }
        }
        
        internal static string ProgressFinalize {
            get {
                return ResourceManager.GetString("ProgressFinalize", resourceCulture);
            }
        }
        
        internal static string ProgressGeneric {
            get {
                return ResourceManager.GetString("ProgressGeneric", resourceCulture);
            }
        }
        
        internal static string ProgressImageProcessing {
            get {
                return ResourceManager.GetString("ProgressImageProcessing", resourceCulture);
            }
        }
        
        internal static string ProgressImageRotation {
            get {
                return ResourceManager.GetString("ProgressImageRotation", resourceCulture);
            }
        }
        
        internal static string progressLabelTexts {
            get {
                return ResourceManager.GetString("progressLabelTexts", resourceCulture);
            }
        }
        
        internal static string ProgressLoading {
            get {
                return ResourceManager.GetString("ProgressLoading", resourceCulture);
            }
        }
        
        internal static string ProgressLoadingImage {
            get {
                return ResourceManager.GetString("ProgressLoadingImage", resourceCulture);
            }
        }
        
        internal static string ProgressPrepare {
            get {
                return ResourceManager.GetString("ProgressPrepare", resourceCulture);
            }
        }
        
        internal static string ProgressPreparing {
            get {
                return ResourceManager.GetString("ProgressPreparing", resourceCulture);
            }
        }
        
        internal static string ProgressPreparingExportation {
            get {
                return ResourceManager.GetString("ProgressPreparingExportation", resourceCulture);
            }
        }
        
        internal static string ProgressSavingImage {
            get {
                return ResourceManager.GetString("ProgressSavingImage", resourceCulture);
            }
        }
        
        internal static string ProgressSendDocuments {
            get {
                return ResourceManager.GetString("ProgressSendDocuments", resourceCulture);
            }
        }
        
        internal static string ProgressSendImages {
            get {
                return ResourceManager.GetString("ProgressSendImages", resourceCulture);
            }
        }
        
        internal static string ProgressSkewDetection {
            get {
                return ResourceManager.GetString("ProgressSkewDetection", resourceCulture);
            }
        }
        
        internal static string Project {
            get {
                return ResourceManager.GetString("Project", resourceCulture);
            }
        }
        
        internal static string ProjectClientHostError {
            get {
                return ResourceManager.GetString("ProjectClientHostError", resourceCulture);
            }
        }
        
        internal static string ProjectCounter {
            get {
                return ResourceManager.GetString("ProjectCounter", resourceCulture);
            }
        }
        
        internal static string ProjectDefinitionFile {
            get {
                return ResourceManager.GetString("ProjectDefinitionFile", resourceCulture);
            }
        }
        
        internal static string ProjectDelete {
            get {
                return ResourceManager.GetString("ProjectDelete", resourceCulture);
            }
        }
        
        internal static string ProjectDescription {
            get {
                return ResourceManager.GetString("ProjectDescription", resourceCulture);
            }
        }
        
        internal static string ProjectExistError {
            get {
                return ResourceManager.GetString("ProjectExistError", resourceCulture);
            }
        }
        
        internal static string ProjectExport {
            get {
                return ResourceManager.GetString("ProjectExport", resourceCulture);
            }
        }
        
        internal static string ProjectM {
            get {
                return ResourceManager.GetString("ProjectM", resourceCulture);
            }
        }
        
        internal static string ProjectManagerChildError {
            get {
                return ResourceManager.GetString("ProjectManagerChildError", resourceCulture);
            }
        }
        
        internal static string ProjectManagerChildExpected {
            get {
                return ResourceManager.GetString("ProjectManagerChildExpected", resourceCulture);
            }
        }
        
        internal static string ProjectManagerParentError {
            get {
                return ResourceManager.GetString("ProjectManagerParentError", resourceCulture);
            }
        }
        
        internal static string ProjectModifiedWarning {
            get {
                return ResourceManager.GetString("ProjectModifiedWarning", resourceCulture);
            }
        }
        
        internal static string ProjectName {
            get {
                return ResourceManager.GetString("ProjectName", resourceCulture);
            }
        }
        
        internal static string ProjectNameError {
            get {
                return ResourceManager.GetString("ProjectNameError", resourceCulture);
            }
        }
        
        internal static string ProjectNameExists {
            get {
                return ResourceManager.GetString("ProjectNameExists", resourceCulture);
            }
        }
        
        internal static string ProjectNameInvalidCharacter {
            get {
                return ResourceManager.GetString("ProjectNameInvalidCharacter", resourceCulture);
            }
        }
        
        internal static string ProjectNotFoundError {
            get {
                return ResourceManager.GetString("ProjectNotFoundError", resourceCulture);
            }
        }
        
        internal static string Projects {
            get {
                return ResourceManager.GetString("Projects", resourceCulture);
            }
        }
        
        internal static string ProjectSettingsError {
            get {
                return ResourceManager.GetString("ProjectSettingsError", resourceCulture);
            }
        }
        
        internal static string ProjectSettingsError0 {
            get {
                return ResourceManager.GetString("ProjectSettingsError0", resourceCulture);
            }
        }
        
        internal static string ProjectsSelected {
            get {
                return ResourceManager.GetString("ProjectsSelected", resourceCulture);
            }
        }
        
        internal static string ProjectTemplates {
            get {
                return ResourceManager.GetString("ProjectTemplates", resourceCulture);
            }
        }
        
        internal static string ProjectVersionIdError {
            get {
                return ResourceManager.GetString("ProjectVersionIdError", resourceCulture);
            }
        }
        
        internal static string PromptForPrinterSettings {
            get {
                return ResourceManager.GetString("PromptForPrinterSettings", resourceCulture);
            }
        }
        
        internal static string PromptForSettings {
            get {
                return ResourceManager.GetString("PromptForSettings", resourceCulture);
            }
        }
        
        internal static string PromptForSettingsAfterScanning {
            get {
                return ResourceManager.GetString("PromptForSettingsAfterScanning", resourceCulture);
            }
        }
        
        internal static string PromptForSettingsBeforeScanning {
            get {
                return ResourceManager.GetString("PromptForSettingsBeforeScanning", resourceCulture);
            }
        }
        
        internal static string Properties {
            get {
                return ResourceManager.GetString("Properties", resourceCulture);
            }
        }
        
        internal static string PropertyNameError {
            get {
                return ResourceManager.GetString("PropertyNameError", resourceCulture);
            }
        }
        
        internal static string PropertyNameStateError {
            get {
                return ResourceManager.GetString("PropertyNameStateError", resourceCulture);
            }
        }
        
        internal static string PropertyStateError {
            get {
                return ResourceManager.GetString("PropertyStateError", resourceCulture);
            }
        }
        
        internal static string Protocol {
            get {
                return ResourceManager.GetString("Protocol", resourceCulture);
            }
        }
        
        internal static string ProvideNameDescPermission {
            get {
                return ResourceManager.GetString("ProvideNameDescPermission", resourceCulture);
            }
        }
        
        internal static string ProvideNameHostServer {
            get {
                return ResourceManager.GetString("ProvideNameHostServer", resourceCulture);
            }
        }
        
        internal static string ProviderBookError {
            get {
                return ResourceManager.GetString("ProviderBookError", resourceCulture);
            }
        }
        
        internal static string Providers {
            get {
                return ResourceManager.GetString("Providers", resourceCulture);
            }
        }
        
        internal static string Publish {
            get {
                return ResourceManager.GetString("Publish", resourceCulture);
            }
        }
        
        internal static string Publishing {
            get {
                return ResourceManager.GetString("Publishing", resourceCulture);
            }
        }
        
        internal static string PublishTip {
            get {
                return ResourceManager.GetString("PublishTip", resourceCulture);
            }
        }
        
        internal static string PunchHoleRemoval {
            get {
                return ResourceManager.GetString("PunchHoleRemoval", resourceCulture);
            }
        }
        
        internal static string PwdMismatch {
            get {
                return ResourceManager.GetString("PwdMismatch", resourceCulture);
            }
        }
        
        internal static string QuadrantValuesError {
            get {
                return ResourceManager.GetString("QuadrantValuesError", resourceCulture);
            }
        }
        
        internal static string Quality {
            get {
                return ResourceManager.GetString("Quality", resourceCulture);
            }
        }
        
        internal static string QualityFactor {
            get {
                return ResourceManager.GetString("QualityFactor", resourceCulture);
            }
        }
        
        internal static string RasterizationResolution {
            get {
                return ResourceManager.GetString("RasterizationResolution", resourceCulture);
            }
        }
        
        internal static string RatioCompression {
            get {
                return ResourceManager.GetString("RatioCompression", resourceCulture);
            }
        }
        
        internal static string RatioThresholdOff {
            get {
                return ResourceManager.GetString("RatioThresholdOff", resourceCulture);
            }
        }
        
        internal static string RatioThresholdOffTip {
            get {
                return ResourceManager.GetString("RatioThresholdOffTip", resourceCulture);
            }
        }
        
        internal static string RatioThresholdOn {
            get {
                return ResourceManager.GetString("RatioThresholdOn", resourceCulture);
            }
        }
        
        internal static string RatioThresholdOnTip {
            get {
                return ResourceManager.GetString("RatioThresholdOnTip", resourceCulture);
            }
        }
        
        internal static string ReadAllBarAndTexts {
            get {
                return ResourceManager.GetString("ReadAllBarAndTexts", resourceCulture);
            }
        }
        
        internal static string ReadBarAndTexts {
            get {
                return ResourceManager.GetString("ReadBarAndTexts", resourceCulture);
            }
        }
        
        internal static string ReadError {
            get {
                return ResourceManager.GetString("ReadError", resourceCulture);
            }
        }
        
        internal static string ReaderThreadStarted {
            get {
                return ResourceManager.GetString("ReaderThreadStarted", resourceCulture);
            }
        }
        
        internal static string ReadFormat {
            get {
                return ResourceManager.GetString("ReadFormat", resourceCulture);
            }
        }
        
        internal static string ReadFormatTip {
            get {
                return ResourceManager.GetString("ReadFormatTip", resourceCulture);
            }
        }
        
        internal static string Reading {
            get {
                return ResourceManager.GetString("Reading", resourceCulture);
            }
        }
        
        internal static string ReadingScanCap {
            get {
                return ResourceManager.GetString("ReadingScanCap", resourceCulture);
            }
        }
        
        internal static string ReadOnly {
            get {
                return ResourceManager.GetString("ReadOnly", resourceCulture);
            }
        }
        
        internal static string ReadOnlyDatasource {
            get {
                return ResourceManager.GetString("ReadOnlyDatasource", resourceCulture);
            }
        }
        
        internal static string ReadOnlyMultiValues {
            get {
                return ResourceManager.GetString("ReadOnlyMultiValues", resourceCulture);
            }
        }
        
        internal static string ReadStreamDataError {
            get {
                return ResourceManager.GetString("ReadStreamDataError", resourceCulture);
            }
        }
        
        internal static string ReadThreadError {
            get {
                return ResourceManager.GetString("ReadThreadError", resourceCulture);
            }
        }
        
        internal static string Ready {
            get {
                return ResourceManager.GetString("Ready", resourceCulture);
            }
        }
        
        internal static string ReadZones {
            get {
                return ResourceManager.GetString("ReadZones", resourceCulture);
            }
        }
        
        internal static string ReadZonesTip {
            get {
                return ResourceManager.GetString("ReadZonesTip", resourceCulture);
            }
        }
        
        internal static string Rear {
            get {
                return ResourceManager.GetString("Rear", resourceCulture);
            }
        }
        
        internal static string Recent {
            get {
                return ResourceManager.GetString("Recent", resourceCulture);
            }
        }
        
        internal static string RecentPluginsTip {
            get {
                return ResourceManager.GetString("RecentPluginsTip", resourceCulture);
            }
        }
        
        internal static string RecentProjects {
            get {
                return ResourceManager.GetString("RecentProjects", resourceCulture);
            }
        }
        
        internal static string Recover {
            get {
                return ResourceManager.GetString("Recover", resourceCulture);
            }
        }
        
        internal static string RecreateSourceDocument {
            get {
                return ResourceManager.GetString("RecreateSourceDocument", resourceCulture);
            }
        }
        
        internal static string Recurse {
            get {
                return ResourceManager.GetString("Recurse", resourceCulture);
            }
        }
        
        internal static string Red {
            get {
                return ResourceManager.GetString("Red", resourceCulture);
            }
        }
        
        internal static string Redo {
            get {
                return ResourceManager.GetString("Redo", resourceCulture);
            }
        }
        
        internal static string RedoTip {
            get {
                return ResourceManager.GetString("RedoTip", resourceCulture);
            }
        }
        
        internal static string ReduceMoire {
            get {
                return ResourceManager.GetString("ReduceMoire", resourceCulture);
            }
        }
        
        internal static string References {
            get {
                return ResourceManager.GetString("References", resourceCulture);
            }
        }
        
        internal static string RefreshScript {
            get {
                return ResourceManager.GetString("RefreshScript", resourceCulture);
            }
        }
        
        internal static string RefreshScriptTip {
            get {
                return ResourceManager.GetString("RefreshScriptTip", resourceCulture);
            }
        }
        
        internal static string RegEx {
            get {
                return ResourceManager.GetString("RegEx", resourceCulture);
            }
        }
        
        internal static string RegionColor {
            get {
                return ResourceManager.GetString("RegionColor", resourceCulture);
            }
        }
        
        internal static string RegisterFingerprint {
            get {
                return ResourceManager.GetString("RegisterFingerprint", resourceCulture);
            }
        }
        
        internal static string ReleaseDate {
            get {
                return ResourceManager.GetString("ReleaseDate", resourceCulture);
            }
        }
        
        internal static string RememberMe {
            get {
                return ResourceManager.GetString("RememberMe", resourceCulture);
            }
        }
        
        internal static string RememberPassword {
            get {
                return ResourceManager.GetString("RememberPassword", resourceCulture);
            }
        }
        
        internal static string RememberUserPwd {
            get {
                return ResourceManager.GetString("RememberUserPwd", resourceCulture);
            }
        }
        
        internal static string Remote {
            get {
                return ResourceManager.GetString("Remote", resourceCulture);
            }
        }
        
        internal static string RemoveBackgroundColor {
            get {
                return ResourceManager.GetString("RemoveBackgroundColor", resourceCulture);
            }
        }
        
        internal static string removeBannerTexts {
            get {
                return ResourceManager.GetString("removeBannerTexts", resourceCulture);
            }
        }
        
        internal static string removeBodyTextTexts {
            get {
                return ResourceManager.GetString("removeBodyTextTexts", resourceCulture);
            }
        }
        
        internal static string RemoveDestination {
            get {
                return ResourceManager.GetString("RemoveDestination", resourceCulture);
            }
        }
        
        internal static string RemoveDestinationTip {
            get {
                return ResourceManager.GetString("RemoveDestinationTip", resourceCulture);
            }
        }
        
        internal static string removedTexts {
            get {
                return ResourceManager.GetString("removedTexts", resourceCulture);
            }
        }
        
        internal static string RemoveFormat {
            get {
                return ResourceManager.GetString("RemoveFormat", resourceCulture);
            }
        }
        
        internal static string RemoveFormatTip {
            get {
                return ResourceManager.GetString("RemoveFormatTip", resourceCulture);
            }
        }
        
        internal static string RemoveHoles {
            get {
                return ResourceManager.GetString("RemoveHoles", resourceCulture);
            }
        }
        
        internal static string RemoveHolesSummary {
            get {
                return ResourceManager.GetString("RemoveHolesSummary", resourceCulture);
            }
        }
        
        internal static string RemoveImage {
            get {
                return ResourceManager.GetString("RemoveImage", resourceCulture);
            }
        }
        
        internal static string RemoveInvalid {
            get {
                return ResourceManager.GetString("RemoveInvalid", resourceCulture);
            }
        }
        
        internal static string RemoveInvalidTip {
            get {
                return ResourceManager.GetString("RemoveInvalidTip", resourceCulture);
            }
        }
        
        internal static string RemoveItem {
            get {
                return ResourceManager.GetString("RemoveItem", resourceCulture);
            }
        }
        
        internal static string RemoveNoise {
            get {
                return ResourceManager.GetString("RemoveNoise", resourceCulture);
            }
        }
        
        internal static string RemovePartial {
            get {
                return ResourceManager.GetString("RemovePartial", resourceCulture);
            }
        }
        
        internal static string RemovePartialTip {
            get {
                return ResourceManager.GetString("RemovePartialTip", resourceCulture);
            }
        }
        
        internal static string RemoveProduct {
            get {
                return ResourceManager.GetString("RemoveProduct", resourceCulture);
            }
        }

        internal static string RemoveRecent {
            get {
                return ResourceManager.GetString("RemoveRecent", resourceCulture);
            }
        }
        
        internal static string RemoveRecentTip {
            get {
                return ResourceManager.GetString("RemoveRecentTip", resourceCulture);
            }
        }
        
        internal static string RemoveRightRight {
            get {
                return ResourceManager.GetString("RemoveRightRight", resourceCulture);
            }
        }
        
        internal static string RemoveSpaces {
            get {
                return ResourceManager.GetString("RemoveSpaces", resourceCulture);
            }
        }
        
        internal static string RemoveSpacesTip {
            get {
                return ResourceManager.GetString("RemoveSpacesTip", resourceCulture);
            }
        }
        
        internal static string Rename {
            get {
                return ResourceManager.GetString("Rename", resourceCulture);
            }
        }
        
        internal static string RenameQuestion {
            get {
                return ResourceManager.GetString("RenameQuestion", resourceCulture);
            }
        }
        
        internal static string RenameTip {
            get {
                return ResourceManager.GetString("RenameTip", resourceCulture);
            }
        }
        
        internal static string RenameZone {
            get {
                return ResourceManager.GetString("RenameZone", resourceCulture);
            }
        }
        
        internal static string RenameZoneQuestion {
            get {
                return ResourceManager.GetString("RenameZoneQuestion", resourceCulture);
            }
        }
        
        internal static string Reorder {
            get {
                return ResourceManager.GetString("Reorder", resourceCulture);
            }
        }
        
        internal static string ReorderAutoMode {
            get {
                return ResourceManager.GetString("ReorderAutoMode", resourceCulture);
            }
        }
        
        internal static string ReorderAutoModeCoverFirst {
            get {
                return ResourceManager.GetString("ReorderAutoModeCoverFirst", resourceCulture);
            }
        }
        
        internal static string ReorderAutoModeCoverLast {
            get {
                return ResourceManager.GetString("ReorderAutoModeCoverLast", resourceCulture);
            }
        }
        
        internal static string ReorderAutoModeReverse {
            get {
                return ResourceManager.GetString("ReorderAutoModeReverse", resourceCulture);
            }
        }
        
        internal static string ReorderFields {
            get {
                return ResourceManager.GetString("ReorderFields", resourceCulture);
            }
        }
        
        internal static string ReorderPage {
            get {
                return ResourceManager.GetString("ReorderPage", resourceCulture);
            }
        }
        
        internal static string ReorderPageTip {
            get {
                return ResourceManager.GetString("ReorderPageTip", resourceCulture);
            }
        }
        
        internal static string ReorderTip {
            get {
                return ResourceManager.GetString("ReorderTip", resourceCulture);
            }
        }
        
        internal static string ReorderTypeAutomatic {
            get {
                return ResourceManager.GetString("ReorderTypeAutomatic", resourceCulture);
            }
        }
        
        internal static string ReorderTypeCustom {
            get {
                return ResourceManager.GetString("ReorderTypeCustom", resourceCulture);
            }
        }
        
        internal static string ReorderTypeOcrBased {
            get {
                return ResourceManager.GetString("ReorderTypeOcrBased", resourceCulture);
            }
        }
        
        internal static string Replace {
            get {
                return ResourceManager.GetString("Replace", resourceCulture);
            }
        }
        
        internal static string ReplaceQuestion {
            get {
                return ResourceManager.GetString("ReplaceQuestion", resourceCulture);
            }
        }
        
        internal static string ReplaceTabs {
            get {
                return ResourceManager.GetString("ReplaceTabs", resourceCulture);
            }
        }
        
        internal static string ReplaceTabsTip {
            get {
                return ResourceManager.GetString("ReplaceTabsTip", resourceCulture);
            }
        }
        
        internal static string Reporting {
            get {
                return ResourceManager.GetString("Reporting", resourceCulture);
            }
        }
        
        internal static string requiredBodyTextTexts {
            get {
                return ResourceManager.GetString("requiredBodyTextTexts", resourceCulture);
            }
        }
        
        internal static string RequiresBitonal {
            get {
                return ResourceManager.GetString("RequiresBitonal", resourceCulture);
            }
        }
        
        internal static string RequiresColor {
            get {
                return ResourceManager.GetString("RequiresColor", resourceCulture);
            }
        }
        
        internal static string RequiresColorGrey {
            get {
                return ResourceManager.GetString("RequiresColorGrey", resourceCulture);
            }
        }
        
        internal static string Rescan {
            get {
                return ResourceManager.GetString("Rescan", resourceCulture);
            }
        }
        
        internal static string RescanConfirmationMessage {
            get {
                return ResourceManager.GetString("RescanConfirmationMessage", resourceCulture);
            }
        }
        
        internal static string RescanConfirmationTitle {
            get {
                return ResourceManager.GetString("RescanConfirmationTitle", resourceCulture);
            }
        }
        
        internal static string RescanPage {
            get {
                return ResourceManager.GetString("RescanPage", resourceCulture);
            }
        }
        
        internal static string RescanPageTip {
            get {
                return ResourceManager.GetString("RescanPageTip", resourceCulture);
            }
        }
        
        internal static string RescanParameter {
            get {
                return ResourceManager.GetString("RescanParameter", resourceCulture);
            }
        }
        
        internal static string ResendBatch {
            get {
                return ResourceManager.GetString("ResendBatch", resourceCulture);
            }
        }
        
        internal static string ResendBatchTip {
            get {
                return ResourceManager.GetString("ResendBatchTip", resourceCulture);
            }
        }
        
        internal static string Reset {
            get {
                return ResourceManager.GetString("Reset", resourceCulture);
            }
        }
        
        internal static string ResetCounters {
            get {
                return ResourceManager.GetString("ResetCounters", resourceCulture);
            }
        }
        
        internal static string ResetFormTip {
            get {
                return ResourceManager.GetString("ResetFormTip", resourceCulture);
            }
        }
        
        internal static string ResetProjects {
            get {
                return ResourceManager.GetString("ResetProjects", resourceCulture);
            }
        }
        
        internal static string ResetProjectsTitle {
            get {
                return ResourceManager.GetString("ResetProjectsTitle", resourceCulture);
            }
        }
        
        internal static string ResetToDefaultShortcuts {
            get {
                return ResourceManager.GetString("ResetToDefaultShortcuts", resourceCulture);
            }
        }
        
        internal static string ResetToDefaultShortcuts0 {
            get {
                return ResourceManager.GetString("ResetToDefaultShortcuts0", resourceCulture);
            }
        }
        
        internal static string ResetToFactorySettings {
            get {
                return ResourceManager.GetString("ResetToFactorySettings", resourceCulture);
            }
        }
        
        internal static string ResetToFactorySettingsQuestion {
            get {
                return ResourceManager.GetString("ResetToFactorySettingsQuestion", resourceCulture);
            }
        }
        
        internal static string Resize {
            get {
                return ResourceManager.GetString("Resize", resourceCulture);
            }
        }
        
        internal static string ResizeTip {
            get {
                return ResourceManager.GetString("ResizeTip", resourceCulture);
            }
        }
        
        internal static string Resolution {
            get {
                return ResourceManager.GetString("Resolution", resourceCulture);
            }
        }
        
        internal static string ResolutionPDF {
            get {
                return ResourceManager.GetString("ResolutionPDF", resourceCulture);
            }
        }
        
        internal static string ResolutionSimple {
            get {
                return ResourceManager.GetString("ResolutionSimple", resourceCulture);
            }
        }
        
        internal static string Resolve {
            get {
                return ResourceManager.GetString("Resolve", resourceCulture);
            }
        }
        
        internal static string ResourceKeyError {
            get {
                return ResourceManager.GetString("ResourceKeyError", resourceCulture);
            }
        }
        
        internal static string ResourceManagerError {
            get {
                return ResourceManager.GetString("ResourceManagerError", resourceCulture);
            }
        }
        
        internal static string RestartActivityTip {
            get {
                return ResourceManager.GetString("RestartActivityTip", resourceCulture);
            }
        }
        
        internal static string RestartNewFeatures {
            get {
                return ResourceManager.GetString("RestartNewFeatures", resourceCulture);
            }
        }
        
        internal static string RestartNewFeatures0 {
            get {
                return ResourceManager.GetString("RestartNewFeatures0", resourceCulture);
            }
        }
        
        internal static string RestartNow {
            get {
                return ResourceManager.GetString("RestartNow", resourceCulture);
            }
        }
        
        internal static string RestartServiceNeeded {
            get {
                return ResourceManager.GetString("RestartServiceNeeded", resourceCulture);
            }
        }
        
        internal static string RestartWithLanguage {
            get {
                return ResourceManager.GetString("RestartWithLanguage", resourceCulture);
            }
        }
        
        internal static string RestoreBackError {
            get {
                return ResourceManager.GetString("RestoreBackError", resourceCulture);
            }
        }
        
        internal static string RestoreDown {
            get {
                return ResourceManager.GetString("RestoreDown", resourceCulture);
            }
        }
        
        internal static string Result {
            get {
                return ResourceManager.GetString("Result", resourceCulture);
            }
        }
        
        internal static string Resume {
            get {
                return ResourceManager.GetString("Resume", resourceCulture);
            }
        }
        
        internal static string resumeInstallTexts {
            get {
                return ResourceManager.GetString("resumeInstallTexts", resourceCulture);
            }
        }
        
        internal static string RetainColorMode {
            get {
                return ResourceManager.GetString("RetainColorMode", resourceCulture);
            }
        }
    }
}
