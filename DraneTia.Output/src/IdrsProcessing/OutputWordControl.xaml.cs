/*
 * Edits a shared OutputWordSettings object through bindable flags, with the control serving as its
 * own data context. BeginEdit translates layout, column mode, image, graphics and colour settings
 * into flags, then calls Refresh. Checked reruns Refresh while the user edits. EndEdit translates
 * the flags back and finishes with UpdateOutputParameters(false). Refresh ties each option's
 * enabled state to the layout flags and resets any flag whose control it disables.
 */
using System.Windows;
using System.Windows.Controls;
using IDRSNET;
using RenvaVel;
using DraneTia;

namespace IdrsProcessing
{
	public partial class OutputWordControl : EditableControl
	{
		private bool _createBodyText;
		private bool _keepFormatting;
		private bool _recreateSource;
		private bool _useColumns;
		private bool _addBreaks;
		private bool _addImage;
		private bool _mergeLines;
		private bool _includeGraphics;
		private bool _retainColorText;
		private bool _retainColorBack;

		private OutputWordSettings settings;

		public bool CreateBodyText
		{
			get { return _createBodyText; }
			set
			{
				_createBodyText = value;
				OnPropertyChanged("CreateBodyText");
			}
		}

		public bool KeepFormatting
		{
			get { return _keepFormatting; }
			set
			{
				_keepFormatting = value;
				OnPropertyChanged("KeepFormatting");
			}
		}

		public bool RecreateSource
		{
			get { return _recreateSource; }
			set
			{
				_recreateSource = value;
				OnPropertyChanged("RecreateSource");
			}
		}

		public bool UseColumns
		{
			get { return _useColumns; }
			set
			{
				_useColumns = value;
				OnPropertyChanged("UseColumns");
			}
		}
		
		public bool AddBreaks
		{
			get { return _addBreaks; }
			set
			{
				_addBreaks = value;
				OnPropertyChanged("AddBreaks");
			}
		}

		public bool AddImage
		{
			get { return _addImage; }
			set
			{
				_addImage = value;
				OnPropertyChanged("AddImage");
			}
		}

		public bool MergeLines
		{
			get { return _mergeLines; }
			set
			{
				_mergeLines = value;
				OnPropertyChanged("MergeLines");
			}
		}

		public bool IncludeGraphics
		{
			get { return _includeGraphics; }
			set
			{
				_includeGraphics = value;
				OnPropertyChanged("IncludeGraphics");
			}
		}

		public bool RetainColorText
		{
			get { return _retainColorText; }
			set
			{
				_retainColorText = value;
				OnPropertyChanged("RetainColorText");
			}
		}

		public bool RetainColorBack
		{
			get { return _retainColorBack; }
			set
			{
				_retainColorBack = value;
				OnPropertyChanged("RetainColorBack");
			}
		}
		

		/// <summary>
		/// Setting DataContext to this before InitializeComponent lets the markup bindings target
		/// the flag properties of this instance.
		/// </summary>
		public OutputWordControl(OutputWordSettings settings)
		{
			this.settings = settings;

			DataContext = this;

			InitializeComponent();
		}

		public override void BeginEdit()
		{
			ctrlLanguages.SetLanguages(new[] { settings.PrimaryLanguage, settings.SecondaryLanguage, settings.ThirdLanguage, settings.FourthLanguage });

			// A Layout matching none of these three values leaves all three flags false.
			CreateBodyText = settings.Layout == eLayoutType.Word;
			RecreateSource = settings.Layout == eLayoutType.Plus;
			KeepFormatting = settings.Layout == eLayoutType.Formatting;

			// UseColumns is true for both column modes, while AddBreaks is true only for
			// ColumnAndBreaks.
			UseColumns = settings.OutputWordProcSettings.ColumnMode == eColumnMode.Column || settings.OutputWordProcSettings.ColumnMode == eColumnMode.ColumnAndBreaks;
			AddBreaks = settings.OutputWordProcSettings.ColumnMode == eColumnMode.ColumnAndBreaks;

			AddImage = settings.OutputCommonSettings.AddImageAsPageBackground;
			MergeLines = settings.OutputCommonSettings.MergeLinesIntoParagraphs;
			IncludeGraphics = settings.OutputCommonSettings.IncludeGraphics;
			// Mode2 turns on both colour flags and Mode1 only the text flag; Mode0 leaves both
			// off.
			RetainColorText = settings.OutputCommonSettings.RetainColorMode == eRetainColorMode.Mode1 || settings.OutputCommonSettings.RetainColorMode == eRetainColorMode.Mode2;
			RetainColorBack = settings.OutputCommonSettings.RetainColorMode == eRetainColorMode.Mode2;

			// Called after loading so disallowed combinations are reset. For example, with a
			// Formatting layout, any loaded UseColumns, AddBreaks and AddImage become false.
			Refresh();
		}

		public override void EndEdit()
		{
			// If CreateBodyText and RecreateSource are both true, the later RecreateSource check
			// gives Plus. KeepFormatting is not consulted; Formatting is simply the fallback.
			eLayoutType layout = eLayoutType.Formatting;

			if (CreateBodyText)
				layout = eLayoutType.Word;

			if (RecreateSource)
				layout = eLayoutType.Plus;

			settings.Layout = layout;

			settings.OutputCommonSettings.MergeLinesIntoParagraphs = MergeLines;
			settings.OutputCommonSettings.IncludeGraphics = IncludeGraphics;
			settings.OutputCommonSettings.SetAddImageFilter(true, AddImage, false);

			// Resetting to None first guarantees None for Word and Formatting layouts. Under Plus,
			// AddBreaks overrides the Column value set by UseColumns.
			settings.OutputWordProcSettings.ColumnMode = eColumnMode.None;

			if (layout == eLayoutType.Plus)
			{
				if (UseColumns)
					settings.OutputWordProcSettings.ColumnMode = eColumnMode.Column;

				if (AddBreaks)
					settings.OutputWordProcSettings.ColumnMode = eColumnMode.ColumnAndBreaks;
			}			

			// Both colour flags give Mode2 and text alone gives Mode1; RetainColorBack without
			// RetainColorText still yields Mode0.
			eRetainColorMode retain = eRetainColorMode.Mode0;

			if (RetainColorText)
			{
				if (RetainColorBack)
					retain = eRetainColorMode.Mode2;
				else
					retain = eRetainColorMode.Mode1;
			}

			settings.OutputCommonSettings.RetainColorMode = retain;
			
			settings.PrimaryLanguage = ctrlLanguages.PrimaryLanguage;
			settings.SecondaryLanguage = ctrlLanguages.SecondaryLanguage;
			settings.ThirdLanguage = ctrlLanguages.ThirdLanguage;
			settings.FourthLanguage = ctrlLanguages.FourthLanguage;

			settings.UpdateOutputParameters(false);
		}

		private void Refresh()
		{
			// Taken before the clearing steps; AddImage is cleared only when RecreateSource is
			// false, which already makes this value false.
			bool isNotFormattedImage = (AddImage && RecreateSource);

			// Column options require RecreateSource with no background image; breaks further
			// require UseColumns.
			ctlUseColumns.IsEnabled = RecreateSource && !AddImage;
			ctlAddBreaks.IsEnabled = RecreateSource && !AddImage && UseColumns;
			ctlAddImage.IsEnabled = RecreateSource;

			// Resetting disabled options stops stale values from being written in EndEdit.
			if (!ctlUseColumns.IsEnabled)
				UseColumns = false;

			if (!ctlAddBreaks.IsEnabled)
				AddBreaks = false;

			if (!ctlAddImage.IsEnabled)
				AddImage = false;

			// Body-text layout, or Plus with an image, disables graphics and colour. The
			// background colour option additionally depends on RetainColorText.
			ctlIncludeGraphics.IsEnabled = (!CreateBodyText && !isNotFormattedImage);
			ctlRetainColorText.IsEnabled = (!CreateBodyText && !isNotFormattedImage);
			ctlRetainColorBack.IsEnabled = (!CreateBodyText && !isNotFormattedImage && RetainColorText);

			if (!ctlIncludeGraphics.IsEnabled)
				IncludeGraphics = false;

			if (!ctlRetainColorText.IsEnabled)
				RetainColorText = false;

			if (!ctlRetainColorBack.IsEnabled)
				RetainColorBack = false;
		}

		/// <summary>
		/// Recomputes enablement each time the attached element raises the event.
		/// </summary>
		private void Checked(object sender, RoutedEventArgs e)
		{
			Refresh();
		}
	}
}
