/*
 * Edits a shared OutputXpsSettings object, offering four output type names through Types and
 * mapping the chosen Type to and from XpsType codes. BeginEdit loads the settings and calls
 * Refresh. SelectionChanged reruns Refresh when the selection changes. EndEdit writes the values
 * back and calls UpdateOutputParameters. Refresh enables or forces options from Type alone.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IDRSNET;
using RenvaVel;
using DraneTia;

namespace IdrsProcessing
{
	public partial class OutputXpsControl : EditableControl
	{
		private string type;
		private bool createBookmarks;
		private bool includeGraphics;
		private bool retainColorText;

		private OutputXpsSettings settings;

		/// <summary>
		/// Holds the four display names added in the constructor; Type holds one of them, and the
		/// code matches each by exact string.
		/// </summary>
		private ObservableCollection<string> types = new ObservableCollection<string>();
		/// <summary>
		/// Only a starting value; BeginEdit overwrites it from the settings.
		/// </summary>
		private int jpegQuality = 128;

		public string Type
		{
			get { return type; }
			set
			{
				type = value;
				OnPropertyChanged("Type");
			}
		}

		public ObservableCollection<string> Types
		{
			get { return types; }
		}
		
		public bool CreateBookmarks
		{
			get { return createBookmarks; }
			set
			{
				createBookmarks = value;
				OnPropertyChanged("CreateBookmarks");
			}
		}

		public bool IncludeGraphics
		{
			get { return includeGraphics; }
			set
			{
				includeGraphics = value;
				OnPropertyChanged("IncludeGraphics");
			}
		}

		public bool RetainColorText
		{
			get { return retainColorText; }
			set
			{
				retainColorText = value;
				OnPropertyChanged("RetainColorText");
			}
		}

		public int JpegQuality
		{
			get { return jpegQuality; }
			set
			{
				jpegQuality = value;
				OnPropertyChanged("JpegQuality");
			}
		}


		public OutputXpsControl(OutputXpsSettings settings)
		{
			this.settings = settings;

			types.Add("Image");
			types.Add("ImageText");
			types.Add("TextImage");
			types.Add("Text");

			DataContext = this;

			InitializeComponent();
		}

		public override void BeginEdit()
		{
			ctrlLanguages.SetLanguages(new[] { settings.PrimaryLanguage, settings.SecondaryLanguage, settings.ThirdLanguage, settings.FourthLanguage });

			// Codes match case-sensitively. image_fast_text also shows as ImageText, and any other
			// code shows as TextImage. Since EndEdit writes imagetext for ImageText,
			// image_fast_text comes back as imagetext.
			if (settings.XpsType.Code == "text")
				Type = "Text";
			else if (settings.XpsType.Code == "image")
				Type = "Image";
			else if (settings.XpsType.Code == "imagetext")
				Type = "ImageText";
			else if (settings.XpsType.Code == "image_fast_text")
				Type = "ImageText";
			else
				Type = "TextImage";

			CreateBookmarks = settings.CreateBookmark;
			IncludeGraphics = settings.OutputCommonSettings.IncludeGraphics;
			// Only Mode1 checks the box; Mode2 reads as unchecked.
			RetainColorText = settings.OutputCommonSettings.RetainColorMode == eRetainColorMode.Mode1;
			JpegQuality = settings.OutputCommonSettings.JpegQualityFactor;

			Refresh();
		}

		public override void EndEdit()
		{
			// If Type matches none of the four names, for example null, the code stays image.
			string xpsType = "image";

			if (type == "Image")
				xpsType = "image";
			else if (type == "ImageText")
				xpsType = "imagetext";
			else if (type == "TextImage")
				xpsType = "textimage";
			else if (type == "Text")
				xpsType = "text";

			// FirstOrDefault yields null when no entry of XpsType.All has this code.
			settings.XpsType = XpsType.All.FirstOrDefault(x => x.Code == xpsType);
			settings.CreateBookmark = CreateBookmarks;
			settings.OutputCommonSettings.RetainColorMode = RetainColorText ? eRetainColorMode.Mode1 : eRetainColorMode.Mode0;
			settings.OutputCommonSettings.IncludeGraphics = IncludeGraphics;
			// The cast keeps only the low 8 bits, so 300 would store 44; values 0 to 255 pass
			// unchanged.
			settings.OutputCommonSettings.JpegQualityFactor = (byte) JpegQuality;

			settings.PrimaryLanguage = ctrlLanguages.PrimaryLanguage;
			settings.SecondaryLanguage = ctrlLanguages.SecondaryLanguage;
			settings.ThirdLanguage = ctrlLanguages.ThirdLanguage;
			settings.FourthLanguage = ctrlLanguages.FourthLanguage;

			settings.UpdateOutputParameters();
		}

		private void Refresh()
		{
			// Image disables and clears bookmarks; the graphics and colour checkboxes are enabled
			// only for Text.
			ctlCreateBookmarks.IsEnabled = (Type != "Image");
			ctlIncludeGraphics.IsEnabled = (Type == "Text");
			ctlRetainColorText.IsEnabled = (Type == "Text");

			if (!ctlCreateBookmarks.IsEnabled)
				CreateBookmarks = false;

			// Outside Text, the flags are forced rather than just cleared. IncludeGraphics becomes
			// true; RetainColorText becomes false for Image and ImageText and true for TextImage.
			// Text keeps the user's choices.
			if (Type != "Text")
				IncludeGraphics = true;

			if (Type == "Image" || Type == "ImageText")
				RetainColorText = false;

			if (Type == "TextImage")
				RetainColorText = true;
		}

		private void SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Refresh();
		}
	}
}
