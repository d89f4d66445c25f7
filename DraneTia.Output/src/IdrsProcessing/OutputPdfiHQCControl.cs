/*
 * Edits the settings for iHQC-compressed PDF output in a WPF control that acts as its own binding
 * source. The constructor fills the option lists, builds the UI and fills the permission and
 * certificate combo boxes. BeginEdit copies the shared OutputPdfSettings object into bindable
 * properties, turning library enums into display strings. EndEdit turns those strings back into
 * enums, reads the password and permission controls directly, and commits everything with
 * UpdateOutputParameters. Refresh, called by BeginEdit and by every event handler, keeps the
 * password-related controls enabled or disabled and highlighted to match the same rule CanAccept
 * checks.
 */
using RenvaVel;
using DraneTia;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;


namespace IdrsProcessing
{
	public partial class OutputPdfiHQCControl : EditableControl
	{
		/// <summary>
		/// Holds one of the strings in Types; BeginEdit maps the compression level to it and
		/// EndEdit maps it back by exact string comparison.
		/// </summary>
		private string _type;
		public	   string Type
		{
			get { return _type; }
			set { _type = value; OnPropertyChanged("Type"); }
		}

		/// <summary>
		/// Always starts with "Level I"; the three other levels are added only when the iHQC
		/// feature check in the constructor returns true.
		/// </summary>
		private readonly System.Collections.ObjectModel.ObservableCollection<string> _types = new System.Collections.ObjectModel.ObservableCollection<string>();
		public	   System.Collections.ObjectModel.ObservableCollection<string> Types { get { return _types; } }

		/// <summary>
		/// Holds one of the strings in Versions; the same strings are compared in BeginEdit,
		/// EndEdit and IsPdfa, so any rename must be made in all four places.
		/// </summary>
		private string _version;
		public	   string Version
		{
			get { return _version; }
			set { _version = value; OnPropertyChanged("Version"); }
		}

		private readonly System.Collections.ObjectModel.ObservableCollection<string> _versions = new System.Collections.ObjectModel.ObservableCollection<string>();
		public	   System.Collections.ObjectModel.ObservableCollection<string> Versions { get { return _versions; } }


		/// <summary>
		/// Quality uses a 1 to 9 scale with 5 as default; BeginEdit sets it from qf0..qf8 and
		/// EndEdit maps it back.
		/// </summary>
		private int _quality = 5;
		public	   int Quality
		{
			get { return _quality; }
			// QualityDisplay is derived from _quality, so its change is raised here too to refresh
			// the label.
			set { _quality = value; OnPropertyChanged("Quality"); OnPropertyChanged("QualityDisplay"); }
		}
		/// <summary>
		/// Maps 1 to 8 to their own localized texts; any other value, such as 9, 0 or a negative
		/// number, falls to the default and shows the "MaximalQuality" text.
		/// </summary>
		public string QualityDisplay
		{
			get
			{
				switch (_quality)
				{
					case 1:  return WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("MinimalSize");
					case 2:  return WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("VerySmallSize");
					case 3:  return WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("SmallSize");
					case 4:  return WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("FavorSizeOverQuality");
					case 5:  return WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Medium");
					case 6:  return WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("FavorQualityOverSize");
					case 7:  return WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("HighQuality");
					case 8:  return WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("VeryHighQuality");
					default: return WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("MaximalQuality");
				}
			}
		}


		private bool _imageOnly;
		public	   bool ImageOnly
		{
			get { return _imageOnly; }
			set { _imageOnly = value; OnPropertyChanged("ImageOnly"); }
		}


		private bool _createBookmarks = false;
		public	   bool CreateBookmarks
		{
			get { return _createBookmarks; }
			set { _createBookmarks = value; OnPropertyChanged("CreateBookmarks"); }
		}


		/// <summary>
		/// EndEdit casts this to byte, so in an unchecked context a value above 255 wraps, for
		/// example 300 becomes 44.
		/// </summary>
		private int _jpegQuality = 128;
		public	   int JpegQuality
		{
			get { return _jpegQuality; }
			set { _jpegQuality = value; OnPropertyChanged("JpegQuality"); }
		}


		/// <summary>
		/// Title, Subject, Author and Keywords stay null until BeginEdit loads them from
		/// OutputMetaDatasSettings.
		/// </summary>
		private string _title = null;
		public  string Title
		{
			get { return _title; }
			set { _title = value; OnPropertyChanged("Title"); }
		}


		private string _subject = null;
		public	string Subject
		{
			get { return _subject; }
			set { _subject = value; OnPropertyChanged("Subject"); }
		}


		private string _author = null;
		public	string Author
		{
			get { return _author; }
			set { _author = value; OnPropertyChanged("Author"); }
		}


		private string _keywords = null;
		public	string Keywords
		{
			get { return _keywords; }
			set { _keywords = value; OnPropertyChanged("Keywords"); }
		}


		/// <summary>
		/// Filled by settings.GetCertificates through the ref argument; EndEdit passes the selected
		/// list position minus one to SetCertificate, so position 0 maps to -1.
		/// </summary>
		private System.Collections.ObjectModel.ObservableCollection<string> certificates = new System.Collections.ObjectModel.ObservableCollection<string>();
		public	   System.Collections.ObjectModel.ObservableCollection<string> Certificates { get { return certificates; } }


		private OutputPdfSettings settings = null;
		public	   OutputPdfSettings Settings { get { return settings; } }


		/// <summary>
		/// The option lists are filled before InitializeComponent, and the ctl* controls are used
		/// only after it, because those fields are assigned while the markup is loaded.
		/// </summary>
		public OutputPdfiHQCControl(OutputPdfSettings settings)
		{
			this.settings = settings;

			_types.Add("Level I");
			if (IPSxCore.Feature.HasIhqc())
			{
				_types.Add("Level II_a");
				_types.Add("Level II_b");
				_types.Add("Level III");
			}

			_versions.Add("1.4");
			_versions.Add("1.4.A1a");
			_versions.Add("1.4.A1b");
			_versions.Add("1.5");
			_versions.Add("1.6");
			_versions.Add("1.7");
			_versions.Add("1.7.A2a");
			_versions.Add("1.7.A2b");
			_versions.Add("1.7.3");
			_versions.Add("1.7.5");
			_versions.Add("1.7.8");

			// Fills the certificate list and returns the position to preselect in ctlCertificate.
			int index = settings.GetCertificates(ref certificates);

			DataContext = this;
			InitializeComponent();

			ctlPrintingAllowed.ItemsSource = settings.PrintingAllowedValues;
			ctlPrintingAllowed.SelectedIndex = settings.PrintingAllowed;

			ctlChangesAllowed.ItemsSource = settings.ChangesAllowedValues;
			ctlChangesAllowed.SelectedIndex = settings.ChangesAllowed;

			ctlCertificate.ItemsSource = certificates;
			ctlCertificate.SelectedIndex = index;
		}


		/// <summary>
		/// Loads the current settings into the bound properties and language control, then runs
		/// Refresh so the password controls match the loaded version.
		/// </summary>
		public override void BeginEdit()
		{
			ctrlLanguages.SetLanguages(new int[] { settings.PrimaryLanguage,
												   settings.SecondaryLanguage,
												   settings.ThirdLanguage,
												   settings.FourthLanguage });

			// Any compression level not listed here falls back to "Level II_a".
			if (settings.OutputIhqcSettings.CompressionLevel == IDRSNET.CIhqcParameters.eCompressionLevel.Ihqc1)
			{ Type = "Level I"; }
			else if (settings.OutputIhqcSettings.CompressionLevel == IDRSNET.CIhqcParameters.eCompressionLevel.Ihqc2a)
			{ Type = "Level II_a"; }
			else if (settings.OutputIhqcSettings.CompressionLevel == IDRSNET.CIhqcParameters.eCompressionLevel.Ihqc2b)
			{ Type = "Level II_b"; }
			else if (settings.OutputIhqcSettings.CompressionLevel == IDRSNET.CIhqcParameters.eCompressionLevel.Ihqc3)
			{ Type = "Level III"; }
			else
			{ Type = "Level II_a"; }


			// Any version not listed here falls back to "1.7".
			if (settings.Version == IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v14)
			{ Version = "1.4"; }

			else if (settings.Version == IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v14_PDFA1a)
			{ Version = "1.4.A1a"; }

			else if (settings.Version == IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v14_PDFA1b)
			{ Version = "1.4.A1b"; }

			else if (settings.Version == IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v15)
			{ Version = "1.5"; }

			else if (settings.Version == IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v16)
			{ Version = "1.6"; }

			else if (settings.Version == IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v17)
			{ Version = "1.7"; }

			else if (settings.Version == IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v17_PDFA2a)
			{ Version = "1.7.A2a"; }

			else if (settings.Version == IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v17_PDFA2b)
			{ Version = "1.7.A2b"; }

			else if (settings.Version == IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v17_PDFX3)
			{ Version = "1.7.3"; }

			else if (settings.Version == IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v17_PDFX5)
			{ Version = "1.7.5"; }

			else if (settings.Version == IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v17_PDFX8)
			{ Version = "1.7.8"; }

			else
			{ Version = "1.7"; }


			// There is no default case, so a factor outside qf0..qf8 leaves Quality at its
			// previous value.
			switch (settings.OutputIhqcSettings.QualityFactor)
			{
				case IDRSNET.CIhqcParameters.eQualityFactor.qf0: Quality = 1; break;
				case IDRSNET.CIhqcParameters.eQualityFactor.qf1: Quality = 2; break;
				case IDRSNET.CIhqcParameters.eQualityFactor.qf2: Quality = 3; break;
				case IDRSNET.CIhqcParameters.eQualityFactor.qf3: Quality = 4; break;
				case IDRSNET.CIhqcParameters.eQualityFactor.qf4: Quality = 5; break;
				case IDRSNET.CIhqcParameters.eQualityFactor.qf5: Quality = 6; break;
				case IDRSNET.CIhqcParameters.eQualityFactor.qf6: Quality = 7; break;
				case IDRSNET.CIhqcParameters.eQualityFactor.qf7: Quality = 8; break;
				case IDRSNET.CIhqcParameters.eQualityFactor.qf8: Quality = 9; break;
			}

			// Only BM_Page_Bookmarks counts as checked; EndEdit writes BM_Nothing for unchecked,
			// so any other mode is replaced when saved.
			CreateBookmarks = settings.BookmarksMode == IDRSNET.eBookmarksMode.BM_Page_Bookmarks;
			ImageOnly = settings.ImageOnly;

			JpegQuality = settings.OutputCommonSettings.JpegQualityFactor;

			Title = settings.OutputMetaDatasSettings.Title;
			Subject = settings.OutputMetaDatasSettings.Subject;
			Author = settings.OutputMetaDatasSettings.Author;
			Keywords = settings.OutputMetaDatasSettings.Keywords;

			Refresh();
		}


		/// <summary>
		/// Writes the edited values back into settings and commits them; PdfTypeEx becomes the
		/// entry with code "ihqc", or null if none exists.
		/// </summary>
		public override void EndEdit()
		{
			settings.PdfTypeEx = PdfTypeEx.All.FirstOrDefault(x => x.Code == "ihqc");

			// No else branch here: a version string that matches none of these leaves
			// settings.Version unchanged.
			if (_version == "1.4")
			{ settings.Version = IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v14; }

			else if (_version == "1.4.A1a")
			{ settings.Version = IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v14_PDFA1a; }

			else if (_version == "1.4.A1b")
			{ settings.Version = IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v14_PDFA1b; }

			else if (_version == "1.5")
			{ settings.Version = IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v15; }

			else if (_version == "1.6")
			{ settings.Version = IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v16; }

			else if (_version == "1.7")
			{ settings.Version = IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v17; }

			else if (_version == "1.7.A2a")
			{ settings.Version = IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v17_PDFA2a; }

			else if (_version == "1.7.A2b")
			{ settings.Version = IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v17_PDFA2b; }

			else if (_version == "1.7.3")
			{ settings.Version = IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v17_PDFX3; }

			else if (_version == "1.7.5")
			{ settings.Version = IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v17_PDFX5; }

			else if (_version == "1.7.8")
			{ settings.Version = IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v17_PDFX8; }


			// Starts at Ihqc1, so "Level I" or any unmatched type string stays at level one.
			IDRSNET.CIhqcParameters.eCompressionLevel iqclevel = IDRSNET.CIhqcParameters.eCompressionLevel.Ihqc1;

			if (_type == "Level II_a")
			{ iqclevel = IDRSNET.CIhqcParameters.eCompressionLevel.Ihqc2a; }

			if (_type == "Level II_b")
			{ iqclevel = IDRSNET.CIhqcParameters.eCompressionLevel.Ihqc2b; }

			if (_type == "Level III")
			{ iqclevel = IDRSNET.CIhqcParameters.eCompressionLevel.Ihqc3; }

			// Runs after the version has been written so it sees the new value: a PDF/A-1b version
			// forces Ihqc1 whatever the type, for example "Level III" with "1.4.A1b" stores Ihqc1.
			if (settings.Version == IDRSNET.CPdfOutputParameters.ePdfVersion.pdf_v14_PDFA1b)
			{ iqclevel = IDRSNET.CIhqcParameters.eCompressionLevel.Ihqc1; }


			settings.OutputIhqcSettings.CompressionLevel = iqclevel;


			IDRSNET.CIhqcParameters.eQualityFactor qflevel;

			// Reverses the BeginEdit mapping: Quality n becomes qf(n-1) for 1 to 8, and every
			// other value becomes qf8.
			switch (_quality)
			{
				case 1:
					qflevel = IDRSNET.CIhqcParameters.eQualityFactor.qf0;
					break;
				case 2:
					qflevel = IDRSNET.CIhqcParameters.eQualityFactor.qf1;
					break;
				case 3:
					qflevel = IDRSNET.CIhqcParameters.eQualityFactor.qf2;
					break;
				case 4:
					qflevel = IDRSNET.CIhqcParameters.eQualityFactor.qf3;
					break;
				case 5:
					qflevel = IDRSNET.CIhqcParameters.eQualityFactor.qf4;
					break;
				case 6:
					qflevel = IDRSNET.CIhqcParameters.eQualityFactor.qf5;
					break;
				case 7:
					qflevel = IDRSNET.CIhqcParameters.eQualityFactor.qf6;
					break;
				case 8:
					qflevel = IDRSNET.CIhqcParameters.eQualityFactor.qf7;
					break;
				default:
					qflevel = IDRSNET.CIhqcParameters.eQualityFactor.qf8;
					break;
			}


			settings.OutputIhqcSettings.QualityFactor = qflevel;


			IDRSNET.eBookmarksMode bookmarks = CreateBookmarks ? IDRSNET.eBookmarksMode.BM_Page_Bookmarks : IDRSNET.eBookmarksMode.BM_Nothing;
			settings.BookmarksMode = bookmarks;

			settings.ImageOnly = ImageOnly;

			settings.OutputCommonSettings.JpegQualityFactor = (byte)JpegQuality;

			// Passwords and permissions are read straight from the controls, since no bound
			// properties exist for them.
			settings.OpenPassword = ctlOpenPassword.Text;
			settings.EditPassword = ctlEditPassword.Text;

			settings.PrintingAllowed = ctlPrintingAllowed.SelectedIndex;
			settings.ChangesAllowed = ctlChangesAllowed.SelectedIndex;
	
			settings.SetCertificate(ctlCertificate.SelectedIndex - 1);

			// Metadata is written through option keys even though BeginEdit reads it from
			// OutputMetaDatasSettings.
			settings.SetOption("MetaDatas.Title", Title);
			settings.SetOption("MetaDatas.Subject", Subject);
			settings.SetOption("MetaDatas.Author", Author);
			settings.SetOption("MetaDatas.Keywords", Keywords);


			settings.PrimaryLanguage = ctrlLanguages.PrimaryLanguage;
			settings.SecondaryLanguage = ctrlLanguages.SecondaryLanguage;
			settings.ThirdLanguage = ctrlLanguages.ThirdLanguage;
			settings.FourthLanguage = ctrlLanguages.FourthLanguage;

			// Called last so the output parameters are rebuilt from every field set above.
			settings.UpdateOutputParameters();
		}


		/// <summary>
		/// A checked password must be non-empty and must differ from the other password box, even
		/// if the other box's checkbox is unchecked; for example, open password "x" checked and
		/// edit box also holding "x" returns false.
		/// </summary>
		public override Boolean CanAccept()
		{
			if (OpenPasswordEnabled.IsChecked.Value)
			{
				if (string.IsNullOrEmpty(ctlOpenPassword.Text) || ctlOpenPassword.Text == ctlEditPassword.Text)
					return false;
			}

			if (EditPasswordEnabled.IsChecked.Value)
			{
				if (string.IsNullOrEmpty(ctlEditPassword.Text) || ctlOpenPassword.Text == ctlEditPassword.Text)
					return false;
			}


			return true;
		}


		/// <summary>
		/// True for the four PDF/A entries in Versions and for the literal "PDF/A".
		/// </summary>
		private bool IsPdfa()
		{
			return (Version == "PDF/A" ||
					Version == "1.4.A1a" ||
					Version == "1.4.A1b" ||
					Version == "1.7.A2a" ||
					Version == "1.7.A2b");
		}


		/// <summary>
		/// Returns early while the password boxes are still null, that is, before
		/// InitializeComponent has created them.
		/// </summary>
		private void Refresh()
		{
			if (ctlOpenPassword == null || ctlEditPassword == null)
				return;

			// PDF/A versions disable both password checkboxes.
			OpenPasswordEnabled.IsEnabled = !IsPdfa();
			EditPasswordEnabled.IsEnabled = !IsPdfa();

			// The enabled state comes from the flags stored in settings combined with the PDF/A
			// test, not from the checkboxes' current state.
			bool IsOpenPssChecked = settings.OpenPasswordEnabled && !IsPdfa();
			bool IsEditPssChecked = settings.EditPasswordEnabled && !IsPdfa();

			if (ctlOpenPassword != null)
				ctlOpenPassword.IsEnabled = IsOpenPssChecked;
			if (ctlEditPassword != null)
				ctlEditPassword.IsEnabled = IsEditPssChecked;

			// The permission combos and the text and copy options are usable only when the edit
			// password is active.
			if (ctlChangesAllowed != null)	
				ctlChangesAllowed.IsEnabled = IsEditPssChecked;
			if (ctlPrintingAllowed != null)
				ctlPrintingAllowed.IsEnabled = IsEditPssChecked;

			if (EnableText != null)
			{
				EnableText.IsEnabled = IsEditPssChecked;

				// Copy is enabled only when text is also checked; the cast assumes
				// EnableText.IsChecked is not null.
				if (EnableCopy != null)
					EnableCopy.IsEnabled = IsEditPssChecked && (bool)EnableText.IsChecked;
			}


			// Uses the same condition as CanAccept, so a box is highlighted with the
			// "InvalidValue" brush exactly when it would make CanAccept return false.
			ctlOpenPassword.Background =
			(OpenPasswordEnabled.IsChecked.Value && (string.IsNullOrEmpty(ctlOpenPassword.Text) || ctlOpenPassword.Text == ctlEditPassword.Text) ?
			(Brush)FindResource("InvalidValue") : Brushes.Transparent);

			ctlEditPassword.Background =
			(EditPasswordEnabled.IsChecked.Value && (string.IsNullOrEmpty(ctlEditPassword.Text) || ctlOpenPassword.Text == ctlEditPassword.Text) ?
			(Brush)FindResource("InvalidValue") : Brushes.Transparent);
		}


		/// <summary>
		/// Each UI event handler below ends by calling Refresh so enabled states and highlights
		/// follow every change.
		/// </summary>
		private void SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{ Refresh(); }

		private void Checked(object sender, RoutedEventArgs e)
		{ Refresh(); }

		/// <summary>
		/// Unchecking EnableText also clears EnableCopy before refreshing, so copy never stays
		/// checked while text is off.
		/// </summary>
		private void Unchecked(object sender, RoutedEventArgs e)
		{ if (sender == EnableText) EnableCopy.IsChecked = false; Refresh(); }

		private void PasswordChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{ Refresh(); }
	}
}
