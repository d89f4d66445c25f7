using System.Linq;
using System.Windows.Controls;
using IPSxCore;
using IPSxCore.Expression;
using RenvaVel;
using SydaDor;
using WPFLocalizeExtension.Engine;

namespace IPSxDesigner
{
    /// <summary>
    /// Format of a field by its base type: the format pattern (e.g. "dd/MM/yyyy", "0.00") and the
    /// culture it is read and written in.
    /// </summary>
    public class FormatControl : DesignerPage
    {
        private readonly TextBox _format;
        private readonly TextBox _culture;

        public FormatControl(WizardControl wizard, string textKey) : base(wizard)
        {
            _format = AddText(textKey, _wizard.FieldDescriptor?.Format?.Expression);
            _culture = AddText("Culture", _wizard.FieldDescriptor?.Culture?.Name);
        }

        public override bool Validate()
        {
            var field = _wizard.FieldDescriptor;
            if (field == null) return true;
            field.Format = string.IsNullOrEmpty(_format.Text) ? null : new StringExpression(_format.Text);
            if (!string.IsNullOrEmpty(_culture.Text)) field.Culture = new Culture(_culture.Text);
            return true;
        }
    }

    public class FormatDateTimeControl : FormatControl { public FormatDateTimeControl(WizardControl wizard) : base(wizard, "WizardDateTimeFormat") { } }
    public class FormatNumberControl : FormatControl { public FormatNumberControl(WizardControl wizard) : base(wizard, "WizardNumberFormat") { } }
    public class FormatCurrencyControl : FormatControl { public FormatCurrencyControl(WizardControl wizard) : base(wizard, "WizardCurrencyFormat") { } }
    public class FormatPercentageControl : FormatControl { public FormatPercentageControl(WizardControl wizard) : base(wizard, "WizardPercentageFormat") { } }

    /// <summary>Name of the new zone; Next adds the zone's property pages.</summary>
    public class AddZoneControl : DesignerPage
    {
        private readonly bool _create;
        private readonly TextBox _name;

        public AddZoneControl(WizardControl wizard, bool create) : base(wizard)
        {
            _create = create;
            _name = AddText("Name", _wizard.Zone?.DisplayName);
        }

        public override bool Next()
        {
            if (_wizard.Zone != null && !string.IsNullOrWhiteSpace(_name.Text)) _wizard.Zone.DisplayName = _name.Text;
            _wizard.AddZoneProperties(_create);
            return true;
        }
    }

    /// <summary>
    /// The zone's text-finder settings: the keyword expressions that locate the text and the data
    /// expressions that read it, each editable in place.
    /// </summary>
    public class TextFinderProperties : WizardPageControl
    {
        private readonly Zone _zone;

        public TextFinderProperties(Zone zone)
        {
            _zone = zone;
            var panel = new StackPanel { Margin = new System.Windows.Thickness(4) };
            var settings = zone?.TextFinderSettings;
            if (settings != null)
            {
                AddList(panel, "TextFinderKeywords", settings.KeywordRegexs);
                AddList(panel, "TextFinderData", settings.DataRegexs);
            }
            Content = panel;
        }

        private static void AddList(Panel panel, string textKey, System.Collections.IEnumerable items)
        {
            panel.Children.Add(new TextBlock { Text = LocalizeDictionary.GetString(textKey), Margin = new System.Windows.Thickness(0, 4, 0, 2) });
            var box = new System.Windows.FrameworkElementFactory(typeof(TextBox));
            box.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("Regex") { Mode = System.Windows.Data.BindingMode.TwoWay, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
            panel.Children.Add(new ItemsControl { ItemsSource = items, ItemTemplate = new System.Windows.DataTemplate { VisualTree = box } });
        }

        public override bool IsValid() => _zone != null;
    }

    /// <summary>What to do with a zone found by the extraction: a separation or a condition.</summary>
    public class ZoneOperationControl : DesignerPage
    {
        private readonly RadioButton _batch = new RadioButton { Content = LocalizeDictionary.GetString("WizardChoiceAddBatchSeparationBasedOnZone"), IsChecked = true };
        private readonly RadioButton _document = new RadioButton { Content = LocalizeDictionary.GetString("WizardChoiceAddDocumentSeparationBasedOnZone") };
        private readonly RadioButton _page = new RadioButton { Content = LocalizeDictionary.GetString("WizardAddPageTypeCondition") };

        public ZoneOperationControl(WizardControl wizard) : base(wizard)
        {
            Panel.Children.Add(_batch);
            Panel.Children.Add(_document);
            Panel.Children.Add(_page);
        }

        public override bool Next()
        {
            if (_batch.IsChecked == true) { _wizard.Flow = WizardFlow.addBatchSeparationBasedOnZone; _wizard.AddSeparationBasedOnExtractData(false); }
            else if (_document.IsChecked == true) { _wizard.Flow = WizardFlow.addDocumentSeparationBasedOnZone; _wizard.AddSeparationBasedOnExtractData(false); }
            else _wizard.AddIdentificationBasedOnExtractData();
            return true;
        }
    }

    /// <summary>Base of the blob pages: the zone's blob settings as text.</summary>
    public class BlobFilteringControl : DesignerPage
    {
        public BlobFilteringControl(WizardControl wizard) : base(wizard)
        {
            Panel.Children.Add(new TextBlock { Text = _wizard.Zone?.DisplayName });
        }
    }

    public class BlobFormatControl : BlobFilteringControl
    {
        public BlobFormatControl(WizardControl wizard) : base(wizard) { }
    }

    /// <summary>
    /// Batch (or document) separation for a new project: on a page type or on extracted data,
    /// optionally deleting the separator page; adds the matching page.
    /// </summary>
    public class CreateProjectSeparationControl : DesignerPage
    {
        private readonly bool _batch;
        private readonly RadioButton _none = new RadioButton { Content = LocalizeDictionary.GetString("None"), IsChecked = true };
        private readonly RadioButton _pageType = new RadioButton { Content = LocalizeDictionary.GetString("WizardAddSeparationBasedOnPageType") };
        private readonly RadioButton _extract = new RadioButton { Content = LocalizeDictionary.GetString("WizardAddSeparationBasedOnExtractData") };
        private readonly CheckBox _delete;

        public CreateProjectSeparationControl(WizardControl wizard, bool batch) : base(wizard)
        {
            _batch = batch;
            Panel.Children.Add(_none);
            Panel.Children.Add(_pageType);
            Panel.Children.Add(_extract);
            _delete = AddCheck("DeleteSeparator", false);
        }

        /// <summary>
        /// "batchSeparation" tells the page added next which separation it is for; the naming page
        /// reads the choice under "BatchSeparation" or "DocumentSeparation" ("Barcode": on a zone).
        /// </summary>
        public override bool Next()
        {
            _wizard.Options["batchSeparation"] = _batch.ToString();
            _wizard.Options[_batch ? "BatchSeparation" : "DocumentSeparation"] = _pageType.IsChecked == true ? "PageType" : _extract.IsChecked == true ? "Barcode" : "None";
            if (_pageType.IsChecked == true) _wizard.AddSeparationBasedOnPageType(_delete.IsChecked == true);
            else if (_extract.IsChecked == true) _wizard.AddSeparationBasedOnExtractData(_delete.IsChecked == true);
            return true;
        }
    }

    /// <summary>
    /// The separator page type: a page of that type starts a new batch (or document); the
    /// separator is deleted when asked.
    /// </summary>
    public class AddSeparationBasedOnPageTypeControl : SelectPageControl
    {
        // Taken when the page is added: a later separation page changes the wizard's option
        // before Validate runs at the finish.
        private readonly bool _batch;

        public AddSeparationBasedOnPageTypeControl(WizardControl wizard, bool deleteSeparator) : base(wizard)
        {
            DeleteSeparator = deleteSeparator;
            _batch = SeparatesBatches(wizard);
        }

        public bool DeleteSeparator { get; }

        public override bool Validate()
        {
            if (List.SelectedItem is PageDefinition page)
                _wizard.AddSeparation(_batch, "Page.Type == \"" + page.DisplayName + "\"", DeleteSeparator);
            return true;
        }

        internal static bool SeparatesBatches(WizardControl wizard) =>
            wizard.Flow == WizardFlow.addBatchSeparationBasedOnZone || wizard.Flow == WizardFlow.addBatchType || (wizard.Options != null && wizard.GetOptionAsBool("batchSeparation"));
    }

    /// <summary>
    /// The zone whose value separates: a page where the zone reads something starts a new batch
    /// (or document); the separator is deleted when asked.
    /// </summary>
    public class AddSeparationBasedOnExtractDataControl : DesignerPage
    {
        private readonly TextBox _zone;
        private readonly bool _batch;

        public AddSeparationBasedOnExtractDataControl(WizardControl wizard, bool deleteSeparator) : base(wizard)
        {
            DeleteSeparator = deleteSeparator;
            _batch = AddSeparationBasedOnPageTypeControl.SeparatesBatches(wizard);
            _zone = AddText("Zone", _wizard.Zone?.DisplayName);
        }

        public bool DeleteSeparator { get; }

        public override bool IsValid() => !string.IsNullOrWhiteSpace(_zone.Text);

        public override bool Validate()
        {
            _wizard.AddSeparation(_batch, "!IsNullOrEmpty(Image." + _zone.Text + ")", DeleteSeparator);
            return true;
        }
    }

    /// <summary>Name and folder of the new project.</summary>
    public class CreateProjectControl : DesignerPage
    {
        private readonly TextBox _name;

        public CreateProjectControl(WizardControl wizard) : base(wizard)
        {
            _name = AddText("Name", _wizard.Project?.DisplayName);
        }

        public override bool IsValid() => !string.IsNullOrWhiteSpace(_name.Text);

        public override bool Validate()
        {
            if (_wizard.Project != null) _wizard.Project.DisplayName = _name.Text;
            return true;
        }
    }

    /// <summary>
    /// The project's first output: its connector and that connector's pages. At the finish the
    /// chosen destination goes to the wizard's output type, which joins the new project's outputs.
    /// </summary>
    public class CreateProjectOutputControl : AddOutputTypeDestinationControl
    {
        public CreateProjectOutputControl(WizardControl wizard) : base(wizard) { }

        public override bool Validate()
        {
            if (_wizard.OutputDestination == null || _wizard.Project == null) return false;
            _wizard.OutputType.AddDestination(_wizard.OutputDestination);
            if (_wizard.OutputType.Parent == null) _wizard.OutputType.Parent = _wizard.Project.OutputTypes;
            return true;
        }
    }

    /// <summary>The image-processing settings of the project (operation stack) as a page.</summary>
    public class ImageProcessingControl : DesignerPage
    {
        public ImageProcessingControl(WizardControl wizard, Settings settings) : base(wizard)
        {
            var project = _wizard.Project ?? Project.Current;
            settings = settings ?? project?.Operations.OfType<DraneTia.OperationStackSettings>().FirstOrDefault();
            if (settings == null && project != null)
            {
                settings = PluginManager.CreateSettings("ImageProcessing");
                if (settings != null) settings.Parent = project.Operations;
            }
            var control = settings?.CreateUserInterface(null);
            if (control != null) Panel.Children.Add(control);
        }
    }
}
