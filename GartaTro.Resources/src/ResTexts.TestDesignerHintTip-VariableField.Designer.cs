namespace GartaTro.Resources {
    using System;
    
    
    /// <summary>
    ///   Classe de ressource fortement typée, destinée entre autres à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder.
    // à l'aide d'un outil, comme ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    internal partial class ResTexts {
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You can test the expression by copying it from the edition zone and pasting it in the test zone below.
        ///
        ///Hit &apos;F12&apos; to validate result on the selected image..
        /// </summary>
        internal static string TestDesignerHintTip {
            get {
                return ResourceManager.GetString("TestDesignerHintTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Test.
        /// </summary>
        internal static string TestExpression {
            get {
                return ResourceManager.GetString("TestExpression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hit &apos;F12&apos; Key to test expression on the selected image.
        /// </summary>
        internal static string TestFormTip {
            get {
                return ResourceManager.GetString("TestFormTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Test Function.
        /// </summary>
        internal static string TestFunction {
            get {
                return ResourceManager.GetString("TestFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Text.
        /// </summary>
        internal static string Text {
            get {
                return ResourceManager.GetString("Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Text anti-aliasing.
        /// </summary>
        internal static string TextAntiAlias {
            get {
                return ResourceManager.GetString("TextAntiAlias", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Text zone.
        /// </summary>
        internal static string TextBox {
            get {
                return ResourceManager.GetString("TextBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Text files.
        /// </summary>
        internal static string TextFiles {
            get {
                return ResourceManager.GetString("TextFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Text.
        /// </summary>
        internal static string TextFormat {
            get {
                return ResourceManager.GetString("TextFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Text not found.
        /// </summary>
        internal static string TextNotFound {
            get {
                return ResourceManager.GetString("TextNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Text.
        /// </summary>
        internal static string TextTXT {
            get {
                return ResourceManager.GetString("TextTXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Theme.
        /// </summary>
        internal static string Theme {
            get {
                return ResourceManager.GetString("Theme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Theme color.
        /// </summary>
        internal static string ThemeColor {
            get {
                return ResourceManager.GetString("ThemeColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Client not a portale..
        /// </summary>
        internal static string ThereforeClientError {
            get {
                return ResourceManager.GetString("ThereforeClientError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Please select a Therefore destination directory..
        /// </summary>
        internal static string ThereforeDestination {
            get {
                return ResourceManager.GetString("ThereforeDestination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The script must implements IClientScript..
        /// </summary>
        internal static string TheScriptMustImplement {
            get {
                return ResourceManager.GetString("TheScriptMustImplement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Thickness.
        /// </summary>
        internal static string Thickness {
            get {
                return ResourceManager.GetString("Thickness", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Thousand separator.
        /// </summary>
        internal static string ThousandSeparator {
            get {
                return ResourceManager.GetString("ThousandSeparator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dot.
        /// </summary>
        internal static string ThresholdDot {
            get {
                return ResourceManager.GetString("ThresholdDot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Simple.
        /// </summary>
        internal static string ThresholdSimple {
            get {
                return ResourceManager.GetString("ThresholdSimple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Threshold type.
        /// </summary>
        internal static string ThresholdTitle {
            get {
                return ResourceManager.GetString("ThresholdTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Value.
        /// </summary>
        internal static string ThresholdValue {
            get {
                return ResourceManager.GetString("ThresholdValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Thumbnail.
        /// </summary>
        internal static string Thumbnail {
            get {
                return ResourceManager.GetString("Thumbnail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Thumbnail size.
        /// </summary>
        internal static string ThumbnailSize {
            get {
                return ResourceManager.GetString("ThumbnailSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Thumbnails view.
        /// </summary>
        internal static string ThumbnailView {
            get {
                return ResourceManager.GetString("ThumbnailView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hit &apos;Ctrl+G&apos; key to insert divider at the pointer location or hit &apos;Ctrl+Backspace&apos; key to delete last divider..
        /// </summary>
        internal static string ThumbnailViewInsertDividerTip {
            get {
                return ResourceManager.GetString("ThumbnailViewInsertDividerTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Thumbnails can be navigated with arrow keys..
        /// </summary>
        internal static string ThumbnailViewTip {
            get {
                return ResourceManager.GetString("ThumbnailViewTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à G3 CCITT.
        /// </summary>
        internal static string TIFFG3Compression {
            get {
                return ResourceManager.GetString("TIFFG3Compression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à G4 CCITT.
        /// </summary>
        internal static string TIFFG4Compression {
            get {
                return ResourceManager.GetString("TIFFG4Compression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TIF Settings.
        /// </summary>
        internal static string TIFFileTypeSettings {
            get {
                return ResourceManager.GetString("TIFFileTypeSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TIF Import.
        /// </summary>
        internal static string TIFFImport {
            get {
                return ResourceManager.GetString("TIFFImport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à JPEG.
        /// </summary>
        internal static string TIFFJPEGCompression {
            get {
                return ResourceManager.GetString("TIFFJPEGCompression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TIF Settings.
        /// </summary>
        internal static string TIFFSettings {
            get {
                return ResourceManager.GetString("TIFFSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TIF Multi-page Settings.
        /// </summary>
        internal static string TIFMultiPageFileTypeSettings {
            get {
                return ResourceManager.GetString("TIFMultiPageFileTypeSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TIF Single-page Settings.
        /// </summary>
        internal static string TIFSinglePageFileTypeSettings {
            get {
                return ResourceManager.GetString("TIFSinglePageFileTypeSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TIF single-page to folder.
        /// </summary>
        internal static string TIFToFolder {
            get {
                return ResourceManager.GetString("TIFToFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Please take notice that &apos;TIF image to folder complete&apos; image type will output every single-page TIF into a sub-folder in the defined directory..
        /// </summary>
        internal static string TIFToFolderDescription {
            get {
                return ResourceManager.GetString("TIFToFolderDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tiles.
        /// </summary>
        internal static string Tiles {
            get {
                return ResourceManager.GetString("Tiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tuiles.
        /// </summary>
        internal static string TilesFR {
            get {
                return ResourceManager.GetString("TilesFR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tile size.
        /// </summary>
        internal static string TileSize {
            get {
                return ResourceManager.GetString("TileSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Time.
        /// </summary>
        internal static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DD.MM.YYYY.
        /// </summary>
        internal static string TimeFormatDDMMYYYY {
            get {
                return ResourceManager.GetString("TimeFormatDDMMYYYY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DDMMYYYY.
        /// </summary>
        internal static string TimeFormatDDMMYYYYSimple {
            get {
                return ResourceManager.GetString("TimeFormatDDMMYYYYSimple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DD MM YYYY.
        /// </summary>
        internal static string TimeFormatDDMMYYYYSpace {
            get {
                return ResourceManager.GetString("TimeFormatDDMMYYYYSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DD Month YY.
        /// </summary>
        internal static string TimeFormatDDMonthYYSpace {
            get {
                return ResourceManager.GetString("TimeFormatDDMonthYYSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DD MMMM YYYY.
        /// </summary>
        internal static string TimeFormatDDMonthYYYY {
            get {
                return ResourceManager.GetString("TimeFormatDDMonthYYYY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à HH:MM.
        /// </summary>
        internal static string TimeFormatHHMM {
            get {
                return ResourceManager.GetString("TimeFormatHHMM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à HH-MM.
        /// </summary>
        internal static string TimeFormatHHMMDash {
            get {
                return ResourceManager.GetString("TimeFormatHHMMDash", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à HH MM.
        /// </summary>
        internal static string TimeFormatHHMMSpace {
            get {
                return ResourceManager.GetString("TimeFormatHHMMSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à HH:MM:SS.
        /// </summary>
        internal static string TimeFormatHHMMSS {
            get {
                return ResourceManager.GetString("TimeFormatHHMMSS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à HH-MM-SS.
        /// </summary>
        internal static string TimeFormatHHMMSSDash {
            get {
                return ResourceManager.GetString("TimeFormatHHMMSSDash", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à HH:MM:SS.mmm.
        /// </summary>
        internal static string TimeFormatHHMMSSmmm {
            get {
                return ResourceManager.GetString("TimeFormatHHMMSSmmm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à HH-MM-SS.mmm.
        /// </summary>
        internal static string TimeFormatHHMMSSmmmDash {
            get {
                return ResourceManager.GetString("TimeFormatHHMMSSmmmDash", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à HH MM SS.mmm.
        /// </summary>
        internal static string TimeFormatHHMMSSmmmSpace {
            get {
                return ResourceManager.GetString("TimeFormatHHMMSSmmmSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à HH MM SS.
        /// </summary>
        internal static string TimeFormatHHMMSSSpace {
            get {
                return ResourceManager.GetString("TimeFormatHHMMSSSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à MM.DD.YYYY.
        /// </summary>
        internal static string TimeFormatMMDDYYYY {
            get {
                return ResourceManager.GetString("TimeFormatMMDDYYYY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à MMDDYYYY.
        /// </summary>
        internal static string TimeFormatMMDDYYYYSimple {
            get {
                return ResourceManager.GetString("TimeFormatMMDDYYYYSimple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à MM DD YYYY.
        /// </summary>
        internal static string TimeFormatMMDDYYYYSpace {
            get {
                return ResourceManager.GetString("TimeFormatMMDDYYYYSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Month DD YY.
        /// </summary>
        internal static string TimeFormatMonthDDYYSpace {
            get {
                return ResourceManager.GetString("TimeFormatMonthDDYYSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Month DD YYYY.
        /// </summary>
        internal static string TimeFormatMonthDDYYYY {
            get {
                return ResourceManager.GetString("TimeFormatMonthDDYYYY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à YYYY.MM.DD.
        /// </summary>
        internal static string TimeFormatYYYYMMDD {
            get {
                return ResourceManager.GetString("TimeFormatYYYYMMDD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à YYYYMMDD.
        /// </summary>
        internal static string TimeFormatYYYYMMDDSimple {
            get {
                return ResourceManager.GetString("TimeFormatYYYYMMDDSimple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à YYYY MM DD.
        /// </summary>
        internal static string TimeFormatYYYYMMDDSpace {
            get {
                return ResourceManager.GetString("TimeFormatYYYYMMDDSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à YYYY Month DD.
        /// </summary>
        internal static string TimeFormatYYYYMonthDD {
            get {
                return ResourceManager.GetString("TimeFormatYYYYMonthDD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Time of scan.
        /// </summary>
        internal static string TimeOfScan {
            get {
                return ResourceManager.GetString("TimeOfScan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Timeout (s).
        /// </summary>
        internal static string Timeout {
            get {
                return ResourceManager.GetString("Timeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à We were unable to start the license mutex before the connection timeout elapsed..
        /// </summary>
        internal static string TimeoutMutexError {
            get {
                return ResourceManager.GetString("TimeoutMutexError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Timer.
        /// </summary>
        internal static string Timer {
            get {
                return ResourceManager.GetString("Timer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Timer[UNITS].
        /// </summary>
        internal static string TimerDot {
            get {
                return ResourceManager.GetString("TimerDot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Units.
        /// </summary>
        internal static string TimerUnits {
            get {
                return ResourceManager.GetString("TimerUnits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tiny.
        /// </summary>
        internal static string Tiny {
            get {
                return ResourceManager.GetString("Tiny", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Select a field and click on change unit button..
        /// </summary>
        internal static string TipChangeUnit {
            get {
                return ResourceManager.GetString("TipChangeUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Select a field and click on change unit button..
        /// </summary>
        internal static string TipChangeUnitShort {
            get {
                return ResourceManager.GetString("TipChangeUnitShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Select an acquired image. Drag&apos;n drop a field on the image to initialize zone properties from field properties..
        /// </summary>
        internal static string TipDropZoneOnIndexingField {
            get {
                return ResourceManager.GetString("TipDropZoneOnIndexingField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Select an acquired image. Drag&apos;n drop a field on the image to initialize zone..
        /// </summary>
        internal static string TipDropZoneOnIndexingFieldShort {
            get {
                return ResourceManager.GetString("TipDropZoneOnIndexingFieldShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hit &apos;F12&apos; key to test expression in the selected image..
        /// </summary>
        internal static string TipF12Key {
            get {
                return ResourceManager.GetString("TipF12Key", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Try &apos;F12&apos;.
        /// </summary>
        internal static string TipF12KeyShort {
            get {
                return ResourceManager.GetString("TipF12KeyShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Select more than two fields and click on merge button..
        /// </summary>
        internal static string TipMerge {
            get {
                return ResourceManager.GetString("TipMerge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Select more than two fields and click on merge horizontally button..
        /// </summary>
        internal static string TipMergeHorizontally {
            get {
                return ResourceManager.GetString("TipMergeHorizontally", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Select more than two fields and click on merge vertically button..
        /// </summary>
        internal static string TipMergeVertically {
            get {
                return ResourceManager.GetString("TipMergeVertically", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à change page standard size [metric only]..
        /// </summary>
        internal static string TipPageSize {
            get {
                return ResourceManager.GetString("TipPageSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Use Crop, Rotate and Save buttons to edit the current selected image..
        /// </summary>
        internal static string TipPaneEditImage {
            get {
                return ResourceManager.GetString("TipPaneEditImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tips and Tricks.
        /// </summary>
        internal static string TipsAndTricks {
            get {
                return ResourceManager.GetString("TipsAndTricks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Don&apos;t show any more..
        /// </summary>
        internal static string TipsDontShow {
            get {
                return ResourceManager.GetString("TipsDontShow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enable.
        /// </summary>
        internal static string TipsEnable {
            get {
                return ResourceManager.GetString("TipsEnable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Title.
        /// </summary>
        internal static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Title detection.
        /// </summary>
        internal static string TitleDetection {
            get {
                return ResourceManager.GetString("TitleDetection", resourceCulture);
            }
        }
        
        internal static string TitleDetectionTip {
            get {
                return ResourceManager.GetString("TitleDetectionTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Titles.
        /// </summary>
        internal static string Titles {
            get {
                return ResourceManager.GetString("Titles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Title.
        /// </summary>
        internal static string TitleSimple {
            get {
                return ResourceManager.GetString("TitleSimple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à to.
        /// </summary>
        internal static string To {
            get {
                return ResourceManager.GetString("To", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TODAY.
        /// </summary>
        internal static string Today {
            get {
                return ResourceManager.GetString("Today", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à today.
        /// </summary>
        internal static string TodayLowercase {
            get {
                return ResourceManager.GetString("TodayLowercase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à To grid.
        /// </summary>
        internal static string ToGrid {
            get {
                return ResourceManager.GetString("ToGrid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Token request impossible..
        /// </summary>
        internal static string TokenError {
            get {
                return ResourceManager.GetString("TokenError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Token not found..
        /// </summary>
        internal static string TokenSourceError {
            get {
                return ResourceManager.GetString("TokenSourceError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Difference.
        /// </summary>
        internal static string Tolerance {
            get {
                return ResourceManager.GetString("Tolerance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à tomorrow.
        /// </summary>
        internal static string TomorrowLowercase {
            get {
                return ResourceManager.GetString("TomorrowLowercase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ellipse.
        /// </summary>
        internal static string ToolEllipse {
            get {
                return ResourceManager.GetString("ToolEllipse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Click once on an image and drag the pointer to draw a new ellipse..
        /// </summary>
        internal static string ToolEllipseTip {
            get {
                return ResourceManager.GetString("ToolEllipseTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Filled Ellipse.
        /// </summary>
        internal static string ToolFilledEllipse {
            get {
                return ResourceManager.GetString("ToolFilledEllipse", resourceCulture);
            }
        }
        
        internal static string ToolFilledEllipseTip {
            get {
                return ResourceManager.GetString("ToolFilledEllipseTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Filled Rectangle.
        /// </summary>
        internal static string ToolFilledRectangle {
            get {
                return ResourceManager.GetString("ToolFilledRectangle", resourceCulture);
            }
        }
        
        internal static string ToolFilledRectangleTip {
            get {
                return ResourceManager.GetString("ToolFilledRectangleTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Line.
        /// </summary>
        internal static string ToolLine {
            get {
                return ResourceManager.GetString("ToolLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Click once on an image and drag the pointer to draw new line..
        /// </summary>
        internal static string ToolLineTip {
            get {
                return ResourceManager.GetString("ToolLineTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rectangle.
        /// </summary>
        internal static string ToolRectangle {
            get {
                return ResourceManager.GetString("ToolRectangle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Click once on an image and drag the pointer to draw a new rectangle..
        /// </summary>
        internal static string ToolRectangleTip {
            get {
                return ResourceManager.GetString("ToolRectangleTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rounded Rectangle.
        /// </summary>
        internal static string ToolRoundedRectangle {
            get {
                return ResourceManager.GetString("ToolRoundedRectangle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Click once on an image and drag the pointer to draw a new rounded rectangle..
        /// </summary>
        internal static string ToolRoundedRectangleTip {
            get {
                return ResourceManager.GetString("ToolRoundedRectangleTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tools.
        /// </summary>
        internal static string Tools {
            get {
                return ResourceManager.GetString("Tools", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Too many of you moulds are batch&apos;s fields. A scan type can contains 512 fields at the most..
        /// </summary>
        internal static string TooManyFieldsError {
            get {
                return ResourceManager.GetString("TooManyFieldsError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Top.
        /// </summary>
        internal static string Top {
            get {
                return ResourceManager.GetString("Top", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Top left.
        /// </summary>
        internal static string TopLeft {
            get {
                return ResourceManager.GetString("TopLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Top right.
        /// </summary>
        internal static string TopRight {
            get {
                return ResourceManager.GetString("TopRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tops.
        /// </summary>
        internal static string Tops {
            get {
                return ResourceManager.GetString("Tops", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Top to bottom.
        /// </summary>
        internal static string TopToBottom {
            get {
                return ResourceManager.GetString("TopToBottom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Total disk space.
        /// </summary>
        internal static string TotalDiskSpace {
            get {
                return ResourceManager.GetString("TotalDiskSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Total images scanned.
        /// </summary>
        internal static string TotalImagesScanned {
            get {
                return ResourceManager.GetString("TotalImagesScanned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Total physical pages scanned.
        /// </summary>
        internal static string TotalPhysicalPagesScanned {
            get {
                return ResourceManager.GetString("TotalPhysicalPagesScanned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Traditional chinese.
        /// </summary>
        internal static string TraditionalChinese {
            get {
                return ResourceManager.GetString("TraditionalChinese", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Train.
        /// </summary>
        internal static string Train {
            get {
                return ResourceManager.GetString("Train", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Transform buttons in menu items.
        /// </summary>
        internal static string TransformButtonInMenuItem {
            get {
                return ResourceManager.GetString("TransformButtonInMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Transform menu items in buttons.
        /// </summary>
        internal static string TransformMenuItemInButton {
            get {
                return ResourceManager.GetString("TransformMenuItemInButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à License has expired.
        /// </summary>
        internal static string TrialExpired {
            get {
                return ResourceManager.GetString("TrialExpired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à days remaining.
        /// </summary>
        internal static string TrialTitlePlur {
            get {
                return ResourceManager.GetString("TrialTitlePlur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à day remaining.
        /// </summary>
        internal static string TrialTitleSing {
            get {
                return ResourceManager.GetString("TrialTitleSing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Trigger.
        /// </summary>
        internal static string Trigger {
            get {
                return ResourceManager.GetString("Trigger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à True color.
        /// </summary>
        internal static string TrueColor {
            get {
                return ResourceManager.GetString("TrueColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Access.
        /// </summary>
        internal static string TryAccess {
            get {
                return ResourceManager.GetString("TryAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Do you want to try again ?.
        /// </summary>
        internal static string tryAgainTexts {
            get {
                return ResourceManager.GetString("tryAgainTexts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Move.
        /// </summary>
        internal static string TryMove {
            get {
                return ResourceManager.GetString("TryMove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Read.
        /// </summary>
        internal static string TryRead {
            get {
                return ResourceManager.GetString("TryRead", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Write.
        /// </summary>
        internal static string TryWrite {
            get {
                return ResourceManager.GetString("TryWrite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Two pages.
        /// </summary>
        internal static string TwoPages {
            get {
                return ResourceManager.GetString("TwoPages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Requires two pages in one physical document in order to start scanning process..
        /// </summary>
        internal static string TwoPagesTip {
            get {
                return ResourceManager.GetString("TwoPagesTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TXT Settings.
        /// </summary>
        internal static string TXTFileTypeSettings {
            get {
                return ResourceManager.GetString("TXTFileTypeSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Type.
        /// </summary>
        internal static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Type message.
        /// </summary>
        internal static string TypeMessage {
            get {
                return ResourceManager.GetString("TypeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à incorrect data type..
        /// </summary>
        internal static string TypeMismatch {
            get {
                return ResourceManager.GetString("TypeMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Type.
        /// </summary>
        internal static string TypeSimple {
            get {
                return ResourceManager.GetString("TypeSimple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Field with empty identificator..
        /// </summary>
        internal static string UidNotSet {
            get {
                return ResourceManager.GetString("UidNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unable to load the batch to an exclusive lock mode..
        /// </summary>
        internal static string UnableLockBatch {
            get {
                return ResourceManager.GetString("UnableLockBatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unable to load the project to an exclusive lock mode..
        /// </summary>
        internal static string UnableLockProject {
            get {
                return ResourceManager.GetString("UnableLockProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unable to create the path {0}, the path is an invalid path name..
        /// </summary>
        internal static string UnableToCreatePathWithDetail {
            get {
                return ResourceManager.GetString("UnableToCreatePathWithDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unable to load the module {0}..
        /// </summary>
        internal static string UnableToLoadModule {
            get {
                return ResourceManager.GetString("UnableToLoadModule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unable to merge fields, adjust size and color from one one field to an other..
        /// </summary>
        internal static string UnableToMerge {
            get {
                return ResourceManager.GetString("UnableToMerge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unable to release exclusive lock mode of the loaded batch..
        /// </summary>
        internal static string UnableUnlockBatch {
            get {
                return ResourceManager.GetString("UnableUnlockBatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Volume access error. Contact your system administrator..
        /// </summary>
        internal static string UnauthorizedAccess {
            get {
                return ResourceManager.GetString("UnauthorizedAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unauthorized file access..
        /// </summary>
        internal static string UnauthorizedAccess0 {
            get {
                return ResourceManager.GetString("UnauthorizedAccess0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Server not available..
        /// </summary>
        internal static string UnavailableServer {
            get {
                return ResourceManager.GetString("UnavailableServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unable to start scan on %0.
        ///Error: %1.
        ///Code:%2..
        /// </summary>
        internal static string UnbaleToStartScan {
            get {
                return ResourceManager.GetString("UnbaleToStartScan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Uncheck.
        /// </summary>
        internal static string Uncheck {
            get {
                return ResourceManager.GetString("Uncheck", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Uncompressed.
        /// </summary>
        internal static string Uncompressed {
            get {
                return ResourceManager.GetString("Uncompressed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Undelete.
        /// </summary>
        internal static string Undelete {
            get {
                return ResourceManager.GetString("Undelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Select deleted images and click on undelete button..
        /// </summary>
        internal static string UndeleteTip {
            get {
                return ResourceManager.GetString("UndeleteTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Underlined.
        /// </summary>
        internal static string Underlined {
            get {
                return ResourceManager.GetString("Underlined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Undo.
        /// </summary>
        internal static string Undo {
            get {
                return ResourceManager.GetString("Undo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Undo modification of the last scan.
        /// </summary>
        internal static string UndoRescan {
            get {
                return ResourceManager.GetString("UndoRescan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hit &apos;Ctrl + R&apos; key to undo last scan..
        /// </summary>
        internal static string UndoRescanTip {
            get {
                return ResourceManager.GetString("UndoRescanTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hit &apos;Ctrl + Z&apos; key to undo last modification..
        /// </summary>
        internal static string UndoTip {
            get {
                return ResourceManager.GetString("UndoTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Uninstall.
        /// </summary>
        internal static string UninstallTitle {
            get {
                return ResourceManager.GetString("UninstallTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Units.
        /// </summary>
        internal static string Units {
            get {
                return ResourceManager.GetString("Units", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 1 Unit = 1/600 s.
        ///.
        /// </summary>
        internal static string UnitSeconds {
            get {
                return ResourceManager.GetString("UnitSeconds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unknown culture..
        /// </summary>
        internal static string UnknownCulture {
            get {
                return ResourceManager.GetString("UnknownCulture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unlimited volume.
        /// </summary>
        internal static string UnlimitedVolumeLicenseStatus {
            get {
                return ResourceManager.GetString("UnlimitedVolumeLicenseStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Release mode.
        /// </summary>
        internal static string Unlock {
            get {
                return ResourceManager.GetString("Unlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Release exclusive load mode.
        /// </summary>
        internal static string UnlockBatch {
            get {
                return ResourceManager.GetString("UnlockBatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unable to unlock the batch : {0}.
        /// </summary>
        internal static string UnlockBatchError {
            get {
                return ResourceManager.GetString("UnlockBatchError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Clear window from exclusive lock mode..
        /// </summary>
        internal static string UnlockBatchTip {
            get {
                return ResourceManager.GetString("UnlockBatchTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unable to unlock the project: {0}.
        /// </summary>
        internal static string UnlockProjectError {
            get {
                return ResourceManager.GetString("UnlockProjectError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unrecognized.
        /// </summary>
        internal static string Unrecognized {
            get {
                return ResourceManager.GetString("Unrecognized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unrecognized char.
        /// </summary>
        internal static string UnrecognizedChar {
            get {
                return ResourceManager.GetString("UnrecognizedChar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Click to assign the unrecognized char type to the field..
        /// </summary>
        internal static string UnrecognizedCharTip {
            get {
                return ResourceManager.GetString("UnrecognizedCharTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Select all images of all threads..
        /// </summary>
        internal static string UnselectAll {
            get {
                return ResourceManager.GetString("UnselectAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unsorted.
        /// </summary>
        internal static string Unsorted {
            get {
                return ResourceManager.GetString("Unsorted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Update.
        /// </summary>
        internal static string Update {
            get {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Update agent message not found ...
        /// </summary>
        internal static string UpdateAgentMessageNotFound {
            get {
                return ResourceManager.GetString("UpdateAgentMessageNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Download finished..
        /// </summary>
        internal static string UpdateDownloadFinished {
            get {
                return ResourceManager.GetString("UpdateDownloadFinished", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Set new field Row / Column value.
        ///Hit &apos;Enter&apos; to submit entered values..
        /// </summary>
        internal static string UpdateFieldValueTip {
            get {
                return ResourceManager.GetString("UpdateFieldValueTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à An update is available..
        /// </summary>
        internal static string UpdateReady {
            get {
                return ResourceManager.GetString("UpdateReady", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Download completed. Restart and install ?.
        /// </summary>
        internal static string UpdateReadyQuestion {
            get {
                return ResourceManager.GetString("UpdateReadyQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Download completed..
        /// </summary>
        internal static string UpdateReadyToInstall {
            get {
                return ResourceManager.GetString("UpdateReadyToInstall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Updates.
        /// </summary>
        internal static string Updates {
            get {
                return ResourceManager.GetString("Updates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Update settings.
        /// </summary>
        internal static string UpdateSettings {
            get {
                return ResourceManager.GetString("UpdateSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Update.
        /// </summary>
        internal static string updateTextTexts {
            get {
                return ResourceManager.GetString("updateTextTexts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Uploading.
        /// </summary>
        internal static string Uploading {
            get {
                return ResourceManager.GetString("Uploading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Use as BTC document separator.
        /// </summary>
        internal static string UseAsBtcSeparator {
            get {
                return ResourceManager.GetString("UseAsBtcSeparator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Use as document separator.
        /// </summary>
        internal static string UseAsDocSeparator {
            get {
                return ResourceManager.GetString("UseAsDocSeparator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Use columns iso. frames.
        /// </summary>
        internal static string UseColumnsInsteadOfFrames {
            get {
                return ResourceManager.GetString("UseColumnsInsteadOfFrames", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Use Dot.
        /// </summary>
        internal static string UseDot {
            get {
                return ResourceManager.GetString("UseDot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Use full page zone.
        /// </summary>
        internal static string UseFullPageZone {
            get {
                return ResourceManager.GetString("UseFullPageZone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Use head. &amp; foot..
        /// </summary>
        internal static string UseHeadFoot {
            get {
                return ResourceManager.GetString("UseHeadFoot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Use Odbc.
        /// </summary>
        internal static string UseOdbc {
            get {
                return ResourceManager.GetString("UseOdbc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à User.
        /// </summary>
        internal static string User {
            get {
                return ResourceManager.GetString("User", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à User cancelled authentication.
        /// </summary>
        internal static string UserCancelled {
            get {
                return ResourceManager.GetString("UserCancelled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à User collection type not supported.
        /// </summary>
        internal static string UserCollectionTypeError {
            get {
                return ResourceManager.GetString("UserCollectionTypeError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Description.
        /// </summary>
        internal static string UserDescription {
            get {
                return ResourceManager.GetString("UserDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à User.
        /// </summary>
        internal static string UserException {
            get {
                return ResourceManager.GetString("UserException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à All UI elements will be updated on next scan.
        ///Please note that setting collection elements might be affected if their associated language whether exists..
        /// </summary>
        internal static string UserLanguageColorChange {
            get {
                return ResourceManager.GetString("UserLanguageColorChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à User login.
        /// </summary>
        internal static string UserLogin {
            get {
                return ResourceManager.GetString("UserLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à User management.
        /// </summary>
        internal static string UserManagement {
            get {
                return ResourceManager.GetString("UserManagement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Username.
        /// </summary>
        internal static string Username {
            get {
                return ResourceManager.GetString("Username", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à User name.
        /// </summary>
        internal static string UsernameSimple {
            get {
                return ResourceManager.GetString("UsernameSimple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The user can not delete the first version..
        /// </summary>
        internal static string UserProjectFirstVersionError {
            get {
                return ResourceManager.GetString("UserProjectFirstVersionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unable to delete project version: the load project and the last version are different..
        /// </summary>
        internal static string UserProjectLastVersionError {
            get {
                return ResourceManager.GetString("UserProjectLastVersionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Users.
        /// </summary>
        internal static string Users {
            get {
                return ResourceManager.GetString("Users", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à User settings.
        /// </summary>
        internal static string UserSettingsTitle {
            get {
                return ResourceManager.GetString("UserSettingsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à User change request completed.
        /// </summary>
        internal static string UserSuccessfullyChanged {
            get {
                return ResourceManager.GetString("UserSuccessfullyChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à User type not supported.
        /// </summary>
        internal static string UserTypeError {
            get {
                return ResourceManager.GetString("UserTypeError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unknown error..
        /// </summary>
        internal static string UserUnknownError {
            get {
                return ResourceManager.GetString("UserUnknownError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Use SSL.
        /// </summary>
        internal static string UseSSL {
            get {
                return ResourceManager.GetString("UseSSL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Use SSL.
        /// </summary>
        internal static string UseSslSimple {
            get {
                return ResourceManager.GetString("UseSslSimple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Using literal.
        /// </summary>
        internal static string UsingLiteral {
            get {
                return ResourceManager.GetString("UsingLiteral", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Using pointer operator.
        /// </summary>
        internal static string UsingOperator {
            get {
                return ResourceManager.GetString("UsingOperator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Using variable.
        /// </summary>
        internal static string UsingVariable {
            get {
                return ResourceManager.GetString("UsingVariable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Validate.
        /// </summary>
        internal static string Validate {
            get {
                return ResourceManager.GetString("Validate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Validated by user..
        /// </summary>
        internal static string ValidatedByUser0 {
            get {
                return ResourceManager.GetString("ValidatedByUser0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Validation date.
        /// </summary>
        internal static string ValidationDate {
            get {
                return ResourceManager.GetString("ValidationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Workspace name can not be empty.
        /// </summary>
        internal static string ValidationErrorWorkspaceNameNull {
            get {
                return ResourceManager.GetString("ValidationErrorWorkspaceNameNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Workspace name can not contain space..
        /// </summary>
        internal static string ValidationWorkspaceNameSpaceError {
            get {
                return ResourceManager.GetString("ValidationWorkspaceNameSpaceError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Validity.
        /// </summary>
        internal static string Validity {
            get {
                return ResourceManager.GetString("Validity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Value.
        /// </summary>
        internal static string Value {
            get {
                return ResourceManager.GetString("Value", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Values.
        /// </summary>
        internal static string Values {
            get {
                return ResourceManager.GetString("Values", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Variable.
        /// </summary>
        internal static string Variable {
            get {
                return ResourceManager.GetString("Variable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Documents count.
        /// </summary>
        internal static string VariableBatchCount {
            get {
                return ResourceManager.GetString("VariableBatchCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Documents counter.
        /// </summary>
        internal static string VariableBatchCounter {
            get {
                return ResourceManager.GetString("VariableBatchCounter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Document index.
        /// </summary>
        internal static string VariableBatchIndex {
            get {
                return ResourceManager.GetString("VariableBatchIndex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Exported batch.
        /// </summary>
        internal static string VariableBatchIsExported {
            get {
                return ResourceManager.GetString("VariableBatchIsExported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Batch name.
        /// </summary>
        internal static string VariableBatchName {
            get {
                return ResourceManager.GetString("VariableBatchName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Document mould.
        /// </summary>
        internal static string VariableBatchType {
            get {
                return ResourceManager.GetString("VariableBatchType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pages count.
        /// </summary>
        internal static string VariableDocumentCount {
            get {
                return ResourceManager.GetString("VariableDocumentCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pages counter.
        /// </summary>
        internal static string VariableDocumentCounter {
            get {
                return ResourceManager.GetString("VariableDocumentCounter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Page index.
        /// </summary>
        internal static string VariableDocumentIndex {
            get {
                return ResourceManager.GetString("VariableDocumentIndex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Exported document.
        /// </summary>
        internal static string VariableDocumentIsExported {
            get {
                return ResourceManager.GetString("VariableDocumentIsExported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Document name.
        /// </summary>
        internal static string VariableDocumentName {
            get {
                return ResourceManager.GetString("VariableDocumentName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Page mould.
        /// </summary>
        internal static string VariableDocumentType {
            get {
                return ResourceManager.GetString("VariableDocumentType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Variable.
        /// </summary>
        internal static string VariableField {
            get {
                return ResourceManager.GetString("VariableField", resourceCulture);
            }
        }
    }
}
