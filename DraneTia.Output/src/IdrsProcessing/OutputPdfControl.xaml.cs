/*
 * Edits the PDF output options held in a DraneTia.OutputPdfSettings object through a WPF panel
 * that binds to its own properties. The constructor fills the fixed type and version lists and the
 * certificate list. BeginEdit copies values from the settings into the bindable properties and the
 * language control. EndEdit writes them back, translating between display strings and the
 * settings' codes and enums, and finishes with UpdateOutputParameters. Refresh runs after
 * BeginEdit and on every selection, check or password change: it enables controls by PDF type and
 * by whether the version is archival, forces dependent options to agree, and colors the password
 * boxes by the rules CanAccept enforces.
 */
using System.Linq;
using IDRSNET;
using RenvaVel;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace IdrsProcessing
{
    public partial class OutputPdfControl : EditableControl
    {
        /// <summary>
        /// Holds one of the four strings added to types in the constructor. BeginEdit, EndEdit and
        /// Refresh compare against those exact strings, so a renamed entry must be renamed in all
        /// four places.
        /// </summary>
        private string type;
        private ObservableCollection<string> types = new ObservableCollection<string>();
        public string Type
        {
            get { return type; }
            set { type = value; OnPropertyChanged("Type"); }
        }
        public ObservableCollection<string> Types { get { return types; } }

        /// <summary>
        /// Holds one of the strings in versions. As with type, BeginEdit, EndEdit and IsPdfa match
        /// these literal strings, so the list and those methods must stay in step.
        /// </summary>
        private string version;
        private ObservableCollection<string> versions = new ObservableCollection<string>();
        public string Version
        {
            get { return version; }
            set { version = value; OnPropertyChanged("Version"); }
        }
        public ObservableCollection<string> Versions { get { return versions; } }

        private bool createBookmarks;
        public bool CreateBookmarks
        {
            get { return createBookmarks; }
            set { createBookmarks = value; OnPropertyChanged("CreateBookmarks"); }
        }

        private bool jpeg2000Compression;
        public bool JPEG2000Compression
        {
            get { return jpeg2000Compression; }
            set { jpeg2000Compression = value; OnPropertyChanged("JPEG2000Compression"); }
        }

        private bool includeGraphics;
        public bool IncludeGraphics
        {
            get { return includeGraphics; }
            set { includeGraphics = value; OnPropertyChanged("IncludeGraphics"); }
        }

        private bool retainColorText;
        public bool RetainColorText
        {
            get { return retainColorText; }
            set { retainColorText = value; OnPropertyChanged("RetainColorText"); }
        }

        private bool embedFonts;
        public bool EmbedFonts
        {
            get { return embedFonts; }
            set { embedFonts = value; OnPropertyChanged("EmbedFonts"); }
        }

        /// <summary>
        /// Starts at 128 until BeginEdit loads the stored factor. EndEdit casts it to byte, so only
        /// values from 0 to 255 carry over to JpegQualityFactor unchanged.
        /// </summary>
        private int jpegQuality = 128;
        public int JpegQuality
        {
            get { return jpegQuality; }
            set { jpegQuality = value; OnPropertyChanged("JpegQuality"); }
        }
        
        private string title;
        public string Title
        {
            get { return title; }
            set { title = value; OnPropertyChanged("Title"); }
        }

        private string subject;
        public string Subject
        {
            get { return subject; }
            set { subject = value; OnPropertyChanged("Subject"); }
        }

        private string author;
        public string Author
        {
            get { return author; }
            set { author = value; OnPropertyChanged("Author"); }
        }

        private string keywords;
        public string Keywords
        {
            get { return keywords; }
            set { keywords = value; OnPropertyChanged("Keywords"); }
        }

        /// <summary>
        /// Filled by settings.GetCertificates in the constructor and used as the certificate
        /// combo's item source. EndEdit turns the combo's selected index into a call to
        /// SetCertificate.
        /// </summary>
        private ObservableCollection<string> certificates = new ObservableCollection<string>();
        public ObservableCollection<string> Certificates { get { return certificates; } }

        private DraneTia.OutputPdfSettings settings;
        public DraneTia.OutputPdfSettings Settings { get { return settings; } }

        /// <summary>
        /// The settings object is kept for the life of the control. Nothing is read into the bound
        /// properties here; that happens in BeginEdit.
        /// </summary>
        public OutputPdfControl(DraneTia.OutputPdfSettings settings)
        {
            this.settings = settings;

            types.Add("Image");
            types.Add("ImageText");
            types.Add("TextImage");
            types.Add("Text");

            versions.Add("1.4");
            versions.Add("1.4.A1a");
            versions.Add("1.4.A1b");
            versions.Add("1.5");
            versions.Add("1.6");
            versions.Add("1.7");
            versions.Add("1.7.A2a");
            versions.Add("1.7.A2b");
            versions.Add("1.7.3");
            versions.Add("1.7.5");
            versions.Add("1.7.8");

            // GetCertificates fills the list and returns the index to preselect. That index is
            // applied only after InitializeComponent, once ctlCertificate exists.
            int certificateIndex = settings.GetCertificates(ref certificates);

            // DataContext is set before InitializeComponent so the XAML bindings resolve against
            // this control's properties. Each combo gets its ItemsSource before its SelectedIndex,
            // so the index refers to the loaded items.
            DataContext = this;
            InitializeComponent();
            ctlPrintingAllowed.ItemsSource = settings.PrintingAllowedValues;
            ctlPrintingAllowed.SelectedIndex = settings.PrintingAllowed;
            ctlChangesAllowed.ItemsSource = settings.ChangesAllowedValues;
            ctlChangesAllowed.SelectedIndex = settings.ChangesAllowed;
            ctlCertificate.ItemsSource = certificates;
            ctlCertificate.SelectedIndex = certificateIndex;
        }

        public override void BeginEdit()
        {
            // The four language slots go to the language control in a fixed order. EndEdit reads
            // them back from the same control by name.
            ctrlLanguages.SetLanguages(new int[] { Settings.PrimaryLanguage, Settings.SecondaryLanguage, Settings.ThirdLanguage, Settings.FourthLanguage });

            // Both "imagetext" and "image_fast_text" are shown as ImageText. Any unrecognised code
            // falls back to TextImage. Because EndEdit writes ImageText back as "imagetext", a
            // stored "image_fast_text" becomes "imagetext" after an edit.
            if (Settings.PdfTypeEx.Code == "text")
            {
                Type = "Text";
            }else if (Settings.PdfTypeEx.Code == "image")
            {
                Type = "Image";
            }
            else if (Settings.PdfTypeEx.Code == "imagetext")
            {
                Type = "ImageText";
            }
            else if (Settings.PdfTypeEx.Code == "image_fast_text")
            {
                Type = "ImageText";
            }
            else
            {
                Type = "TextImage";
            }

            // Each enum value maps to the display string with the same position in versions. Any
            // value not listed here is shown as "1.7".
            if (Settings.Version == CPdfOutputParameters.ePdfVersion.ePdfVersion14)
            {
                Version = "1.4";
            }
            else if (Settings.Version == CPdfOutputParameters.ePdfVersion.ePdfVersion14A1a)
            {
                Version = "1.4.A1a";
            }
            else if (Settings.Version == CPdfOutputParameters.ePdfVersion.ePdfVersion14A1b)
            {
                Version = "1.4.A1b";
            }
            else if (Settings.Version == CPdfOutputParameters.ePdfVersion.ePdfVersion15)
            {
                Version = "1.5";
            }
            else if (Settings.Version == CPdfOutputParameters.ePdfVersion.ePdfVersion16)
            {
                Version = "1.6";
            }
            else if (Settings.Version == CPdfOutputParameters.ePdfVersion.ePdfVersion17)
            {
                Version = "1.7";
            }
            else if (Settings.Version == CPdfOutputParameters.ePdfVersion.ePdfVersion17A2a)
            {
                Version = "1.7.A2a";
            }
            else if (Settings.Version == CPdfOutputParameters.ePdfVersion.ePdfVersion17A2b)
            {
                Version = "1.7.A2b";
            }
            else if (Settings.Version == CPdfOutputParameters.ePdfVersion.ePdfVersion73)
            {
                Version = "1.7.3";
            }
            else if (Settings.Version == CPdfOutputParameters.ePdfVersion.ePdfVersion75)
            {
                Version = "1.7.5";
            }
            else if (Settings.Version == CPdfOutputParameters.ePdfVersion.ePdfVersion78)
            {
                Version = "1.7.8";
            }
            else
            {
                Version = "1.7";
            }

            // Only the TOC-only bookmark mode counts as checked. Any other stored mode loads as
            // unchecked, and EndEdit then writes either TOC-only or no bookmarks.
            CreateBookmarks = (Settings.BookmarksMode == eBookmarksMode.eBookmarksModeTocOnly);
            IncludeGraphics = Settings.OutputCommonSettings.IncludeGraphics;
            // RetainColorText is true only for the text retain mode. EndEdit maps false back to
            // the no-text mode.
            RetainColorText = (Settings.OutputCommonSettings.RetainColorMode == eRetainColorMode.eRetainColorModeText);
            EmbedFonts = Settings.EmbedFont;
            JpegQuality = Settings.OutputCommonSettings.JpegQualityFactor;
            JPEG2000Compression = Settings.UseJpeg2000;
            Title = Settings.OutputMetaDatasSettings.Title;
            Subject = Settings.OutputMetaDatasSettings.Subject;
            Author = Settings.OutputMetaDatasSettings.Author;
            Keywords = Settings.OutputMetaDatasSettings.Keywords;
            
            // Refresh runs after all properties are loaded, because it may override them. For
            // example, a stored PDF/A version forces EmbedFonts to true even if the setting was
            // off.
            Refresh();
        }

        /// <summary>
        /// Reads values from the bound properties and straight from named controls, then pushes
        /// them into Settings. UpdateOutputParameters is called last so it sees every assignment
        /// made above it.
        /// </summary>
        public override void EndEdit()
        {
            // "image" is the fallback when type matches none of the four strings, for example when
            // it is still null. The code is then looked up in PdfTypeEx.All, and FirstOrDefault
            // yields the default if no entry has that code.
            string pdfTypeEx = "image";
            if (type == "Image")
            {
                pdfTypeEx = "image";
            }else if (type == "ImageText")
            {
                pdfTypeEx = "imagetext";
            }
            else if (type == "TextImage")
            {
                pdfTypeEx = "textimage";
            }
            else if (type == "Text")
            {
                pdfTypeEx = "text";
            }
            Settings.PdfTypeEx = DraneTia.PdfTypeEx.All.FirstOrDefault(x => x.Code == pdfTypeEx);
            

            // A version string outside this chain leaves Settings.Version as it was.
            if (version == "1.4")
            {
                Settings.Version = CPdfOutputParameters.ePdfVersion.ePdfVersion14;
            }
            else if (version == "1.4.A1a")
            {
                Settings.Version = CPdfOutputParameters.ePdfVersion.ePdfVersion14A1a;
            }
            else if (version == "1.4.A1b")
            {
                Settings.Version = CPdfOutputParameters.ePdfVersion.ePdfVersion14A1b;
            }
            else if (version == "1.5")
            {
                Settings.Version = CPdfOutputParameters.ePdfVersion.ePdfVersion15;
            }
            else if (version == "1.6")
            {
                Settings.Version = CPdfOutputParameters.ePdfVersion.ePdfVersion16;
            }
            else if (version == "1.7")
            {
                Settings.Version = CPdfOutputParameters.ePdfVersion.ePdfVersion17;
            }
            else if (version == "1.7.A2a")
            {
                Settings.Version = CPdfOutputParameters.ePdfVersion.ePdfVersion17A2a;
            }
            else if (version == "1.7.A2b")
            {
                Settings.Version = CPdfOutputParameters.ePdfVersion.ePdfVersion17A2b;
            }
            else if (version == "1.7.3")
            {
                Settings.Version = CPdfOutputParameters.ePdfVersion.ePdfVersion73;
            }
            else if (version == "1.7.5")
            {
                Settings.Version = CPdfOutputParameters.ePdfVersion.ePdfVersion75;
            }
            else if (version == "1.7.8")
            {
                Settings.Version = CPdfOutputParameters.ePdfVersion.ePdfVersion78;
            }

            eBookmarksMode bookmarkMode = (CreateBookmarks ? eBookmarksMode.eBookmarksModeTocOnly : eBookmarksMode.eBookmarksModeNoBookmark);
            Settings.BookmarksMode = bookmarkMode;
            Settings.OutputCommonSettings.RetainColorMode = (RetainColorText ? eRetainColorMode.eRetainColorModeText : eRetainColorMode.eRetainColorModeNoText);
            Settings.OutputCommonSettings.IncludeGraphics = IncludeGraphics;
            Settings.EmbedFont = EmbedFonts;
            Settings.UseJpeg2000 = JPEG2000Compression;
            // The single quality value feeds both the JPEG 2000 compression value and the common
            // JPEG quality factor. Only the second is narrowed to a byte.
            Settings.J2kCompressionValue = JpegQuality;
            Settings.OutputCommonSettings.JpegQualityFactor = (byte)JpegQuality;
            // Passwords and the printing and changes permissions come directly from the controls
            // rather than from bound properties. The permission values are stored as combo
            // indices, matching how the constructor restores them.
            Settings.OpenPassword = ctlOpenPassword.Text;
            Settings.EditPassword = ctlEditPassword.Text;
            Settings.PrintingAllowed = ctlPrintingAllowed.SelectedIndex;
            Settings.ChangesAllowed = ctlChangesAllowed.SelectedIndex;

            // The combo index is shifted down by one before it is passed on. Selecting the first
            // entry therefore passes -1, and the second entry passes 0.
            Settings.SetCertificate(ctlCertificate.SelectedIndex - 1);

            // Metadata is read from OutputMetaDatasSettings in BeginEdit but written through
            // SetOption with these key strings.
            Settings.SetOption("MetaDatas.Title", Title);
            Settings.SetOption("MetaDatas.Subject", Subject);
            Settings.SetOption("MetaDatas.Author", Author);
            Settings.SetOption("MetaDatas.Keywords", Keywords);

            Settings.PrimaryLanguage = ctrlLanguages.PrimaryLanguage;
            Settings.SecondaryLanguage = ctrlLanguages.SecondaryLanguage;
            Settings.ThirdLanguage = ctrlLanguages.ThirdLanguage;
            Settings.FourthLanguage = ctrlLanguages.FourthLanguage;
            Settings.UpdateOutputParameters();
        }

        /// <summary>
        /// When a password checkbox is checked, its password must be non-empty and must differ from
        /// the other box's text. For example, with only the open box checked, "abc" in both boxes
        /// gives false, and "abc" with an empty edit box gives true. Refresh highlights the same
        /// conditions.
        /// </summary>
        public override bool CanAccept()
        {
            if (OpenPasswordEnabled.IsChecked.Value)
            {
                if (string.IsNullOrEmpty(ctlOpenPassword.Text))
                {
                    return false;
                }
                else if (ctlOpenPassword.Text == ctlEditPassword.Text)
                {
                    return false;
                }
            }
            if (EditPasswordEnabled.IsChecked.Value)
            {
                if (string.IsNullOrEmpty(ctlEditPassword.Text))
                {
                    return false;
                }
                else if (ctlOpenPassword.Text == ctlEditPassword.Text)
                {
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// True for the four archival entries in versions, which Refresh uses to disable passwords
        /// and to force font embedding.
        /// </summary>
        private bool IsPdfa()
        {
            return Version == "PDF/A" || Version == "1.4.A1a" || Version == "1.4.A1b" || Version == "1.7.A2a" || Version == "1.7.A2b";
        }

        /// <summary>
        /// Computes control enablement first and then forces values that those states or the type
        /// rule out. Setting a property raises PropertyChanged, so the bound controls update too.
        /// </summary>
        private void Refresh()
        {
            // These controls are null until InitializeComponent assigns them, so a call arriving
            // before then does nothing.
            if (ctlOpenPassword == null || ctlEditPassword == null)
            {
                return;
            }

            // JPEG 2000 is offered only for non-archival versions other than 1.4. For the Text
            // type it is offered only when graphics are included.
            ctlJPEG2000Compression.IsEnabled = !IsPdfa() && Version != "1.4" && ((Type != "Text") || (IncludeGraphics));

            // Graphics and colored-text choices are left to the user only for Text. The blocks
            // below fix their values for every other type.
            ctlIncludeGraphics.IsEnabled = Type == "Text";
            ctlRetainColorText.IsEnabled = Type == "Text";

            // The quality slider, box and label are disabled for Text and enabled for the three
            // image-based types.
            lblJpegQuality.IsEnabled = Type != "Text";
            txtJpegQuality.IsEnabled = Type != "Text";
            sldJpegQuality.IsEnabled = Type != "Text";

            // Font embedding can be switched only for the Text and TextImage types, and never for
            // archival versions.
            ctlEmbedFonts.IsEnabled = !IsPdfa() && (Type == "Text" || Type == "TextImage");

            // Options whose controls are now disabled are cleared. For example, switching the
            // version to 1.4 disables JPEG 2000 and sets JPEG2000Compression to false.
            if (!ctlCreateBookmarks.IsEnabled)
            {
                CreateBookmarks = false;
            }

            if (!ctlJPEG2000Compression.IsEnabled)
            {
                JPEG2000Compression = false;
            }

            // With an image part present, graphics are always included. TextImage forces colored
            // text on, Image and ImageText force it off, and Text keeps the user's choice.
            if (Type != "Text")
            {
                IncludeGraphics = true;
            }

            if ((Type == "Image") || (Type == "ImageText"))
            {
                RetainColorText = false;
            }

            if (Type == "TextImage")
            {
                RetainColorText = true;
            }

            // Archival versions force embedding on even though its checkbox is disabled. Otherwise
            // a disabled checkbox forces it off.
            if (IsPdfa())
            {
                EmbedFonts = true;
            }
            else if (!ctlEmbedFonts.IsEnabled)
            {
                EmbedFonts = false;
            }

            OpenPasswordEnabled.IsEnabled = !IsPdfa();
            EditPasswordEnabled.IsEnabled = !IsPdfa();

            // The password boxes follow the settings' enabled flags rather than the checkboxes,
            // and archival versions turn them off. The edit flag also governs the printing,
            // changes and text permission controls.
            bool openEnabled = (settings.OpenPasswordEnabled && !IsPdfa());
            bool editEnabled = (settings.EditPasswordEnabled && !IsPdfa());

            if (ctlOpenPassword != null)
            {
                ctlOpenPassword.IsEnabled = openEnabled;
            }
            if (ctlEditPassword != null)
            {
                ctlEditPassword.IsEnabled = editEnabled;
            }
            if (ctlChangesAllowed != null)
            {
                ctlChangesAllowed.IsEnabled = editEnabled;
            }
            if (ctlPrintingAllowed != null)
            {
                ctlPrintingAllowed.IsEnabled = editEnabled;
            }
            if (EnableText != null)
            {
                EnableText.IsEnabled = editEnabled;
                if (EnableCopy != null)
                {
                    // Copy can be enabled only while EnableText is checked. The Unchecked handler
                    // also clears EnableCopy when EnableText is unchecked.
                    EnableCopy.IsEnabled = editEnabled && EnableText.IsChecked.Value;
                }
            }

            // Each checked password box is painted with the InvalidValue resource when it is empty
            // or equal to the other box, mirroring CanAccept. Otherwise its background is
            // transparent.
            ctlOpenPassword.Background = ((OpenPasswordEnabled.IsChecked.Value && (string.IsNullOrEmpty(ctlOpenPassword.Text) || (ctlOpenPassword.Text == ctlEditPassword.Text))) ? (Brush)FindResource("InvalidValue") : Brushes.Transparent);
            ctlEditPassword.Background = ((EditPasswordEnabled.IsChecked.Value && (string.IsNullOrEmpty(ctlEditPassword.Text) || (ctlOpenPassword.Text == ctlEditPassword.Text))) ? (Brush)FindResource("InvalidValue") : Brushes.Transparent);

        }

        /// <summary>
        /// Every combo selection change reruns Refresh so enablement and forced values follow the
        /// new type or version.
        /// </summary>
        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Refresh();
        }
        private void Checked(object sender, RoutedEventArgs e)
        {
            Refresh();
        }
        /// <summary>
        /// Unchecking EnableText also unchecks EnableCopy before Refresh, so copying is never left
        /// checked after text access is removed.
        /// </summary>
        private void Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender == EnableText)
            {
                EnableCopy.IsChecked = false;
            }

            Refresh();
        }
        /// <summary>
        /// Runs on each keystroke so the password highlighting updates as the user types.
        /// </summary>
        private void PasswordChanged(object sender, TextChangedEventArgs e)
        {
            Refresh();
        }
    }
}
