/*
 * Edits a shared OutputRtfSettings object through bindable flags, with the control as its own data
 * context. BeginEdit copies the settings into the flags and calls Refresh. The Checked handler
 * reruns Refresh as options change. EndEdit maps the flags back into the settings and ends with
 * UpdateOutputParameters. Refresh enables the option controls from the current flags and clears
 * every flag whose control it disables, so EndEdit sees only combinations the form allows.
 */
using System.Windows;
using System.Windows.Controls;
using IDRSNET;
using RenvaVel;
using DraneTia;

namespace IdrsProcessing
{
	public partial class OutputRtfControl : EditableControl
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

		private OutputRtfSettings settings;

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
		/// The data context points at this control before InitializeComponent, so bindings declared
		/// in the markup read and write the flag properties below.
		/// </summary>
		public OutputRtfControl(OutputRtfSettings settings)
		{
			this.settings = settings;

			DataContext = this;

			InitializeComponent();
		}

		public override void BeginEdit()
		{
			ctrlLanguages.SetLanguages(new[] { settings.PrimaryLanguage, settings.SecondaryLanguage, settings.ThirdLanguage, settings.FourthLanguage });

			// At most one of these three flags comes out true; a layout other than these three
			// values leaves all of them false.
			CreateBodyText = settings.Layout == eLayoutType.Word;
			RecreateSource = settings.Layout == eLayoutType.Plus;
			KeepFormatting = settings.Layout == eLayoutType.Formatting;

			// Column sets only UseColumns; ColumnAndBreaks sets both flags; None leaves both
			// false.
			UseColumns = settings.OutputWordProcSettings.ColumnMode == eColumnMode.Column || settings.OutputWordProcSettings.ColumnMode == eColumnMode.ColumnAndBreaks;
			AddBreaks = settings.OutputWordProcSettings.ColumnMode == eColumnMode.ColumnAndBreaks;

			AddImage = settings.OutputCommonSettings.AddImageAsPageBackground;
			MergeLines = settings.OutputCommonSettings.MergeLinesIntoParagraphs;
			IncludeGraphics = settings.OutputCommonSettings.IncludeGraphics;
			// Mode1 sets RetainColorText only, Mode2 sets both flags, and Mode0 sets neither.
			RetainColorText = settings.OutputCommonSettings.RetainColorMode == eRetainColorMode.Mode1 || settings.OutputCommonSettings.RetainColorMode == eRetainColorMode.Mode2;
			RetainColorBack = settings.OutputCommonSettings.RetainColorMode == eRetainColorMode.Mode2;

			// Refresh runs last so that loaded values the form disallows are cleared. For example,
			// AddImage true with a Word layout becomes false, because ctlAddImage is enabled only
			// under RecreateSource.
			Refresh();
		}

		public override void EndEdit()
		{
			// RecreateSource is tested last, so it wins if both it and CreateBodyText are set.
			// With neither set, the layout stays Formatting; KeepFormatting itself is never read
			// here.
			eLayoutType layout = eLayoutType.Formatting;

			if (CreateBodyText)
				layout = eLayoutType.Word;

			if (RecreateSource)
				layout = eLayoutType.Plus;

			settings.Layout = layout;

			settings.OutputCommonSettings.MergeLinesIntoParagraphs = MergeLines;
			settings.OutputCommonSettings.IncludeGraphics = IncludeGraphics;
			settings.OutputCommonSettings.SetAddImageFilter(true, AddImage, false);

			// Starting from None means any non-Plus layout always stores None. AddBreaks is tested
			// after UseColumns, so with both set the result is ColumnAndBreaks, not Column.
			settings.OutputWordProcSettings.ColumnMode = eColumnMode.None;

			if (layout == eLayoutType.Plus)
			{
				if (UseColumns)
					settings.OutputWordProcSettings.ColumnMode = eColumnMode.Column;

				if (AddBreaks)
					settings.OutputWordProcSettings.ColumnMode = eColumnMode.ColumnAndBreaks;
			}

			// RetainColorBack counts only when RetainColorText is set: both give Mode2, text alone
			// gives Mode1, and back alone gives Mode0.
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

			settings.UpdateOutputParameters();
		}

		private void Refresh()
		{
			// Computed before any flag is cleared. AddImage is cleared only when RecreateSource is
			// false, and there this value is false anyway, so the order does not change the
			// result.
			bool isNotFormattedImage = (AddImage && RecreateSource);

			// Columns need RecreateSource without AddImage, and breaks also need UseColumns.
			// Because breaks share the column conditions, clearing UseColumns below never leaves
			// breaks enabled.
			ctlUseColumns.IsEnabled = RecreateSource && !AddImage;
			ctlAddBreaks.IsEnabled = RecreateSource && !AddImage && UseColumns;
			ctlAddImage.IsEnabled = RecreateSource;

			// Clearing a disabled option keeps its hidden value from reaching EndEdit.
			if (!ctlUseColumns.IsEnabled)
				UseColumns = false;

			if (!ctlAddBreaks.IsEnabled)
				AddBreaks = false;

			if (!ctlAddImage.IsEnabled)
				AddImage = false;

			// CreateBodyText, or an image added under RecreateSource, disables graphics and both
			// colour options; the background option also needs RetainColorText.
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
		/// Reruns Refresh whenever the element it is attached to raises the event, so enablement
		/// follows each toggle.
		/// </summary>
		private void Checked(object sender, RoutedEventArgs e)
		{
			Refresh();
		}
	}
}
