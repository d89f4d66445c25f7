/*
 * Runs a modal, step-by-step wizard whose pages (WizardPage items in Pages) are picked by a
 * constructor or entry method for one task, such as creating a project, adding a zone, a
 * condition, a naming expression, an input type, an output destination or a data source, or
 * reviewing auto-learning results. Setting Step selects and loads a page. With a dialog, each
 * page's Load, Save and finishing Save run on a worker thread through delegate BeginInvoke, and
 * AsyncCallback brings every result back to the UI thread to move forward, go back or finish.
 * Public methods such as SelectPageType or AddZoneProperties insert pages right after the current
 * one while the wizard runs, and a snapshot of the page list per step lets Back drop those
 * insertions. On finishing, onFinish validates the pages and, depending on Flow, attaches the
 * wizard's new or edited objects to the project and updates the designer tree.
 */
using RenvaVel;
using IPSxCore;
using IPSxCore.Barcodes;
using IPSxCore.Expression;
using DraneTia;
using SydaDor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Expression = IPSxCore.Expression;
using InputType = SydaDor.InputType;
using Settings = IPSxCore.Settings;

namespace IPSxDesigner
{
    public partial class WizardControl : UserControl, IWizard, IWizardController, INotifyPropertyChanged, AsyncController
    {
        /// <summary>
        /// When true, clicking an entry in the step list jumps to that page through
        /// btnStep_MouseDown; when false, those clicks are ignored.
        /// </summary>
        public bool AllowGoto;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for bindings such as Description and Step; with no handler
        /// attached it does nothing.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Shared XML writer settings: UTF-16 text, indented, each attribute on its own line. Being
        /// a public static mutable field, a change made through it affects every user of it.
        /// </summary>
        public static XmlWriterSettings XmlWriterSettings = new XmlWriterSettings()
        {
            Encoding = System.Text.Encoding.Unicode,
            Indent = true,
            NewLineOnAttributes = true
        };

        #region Public Static Functions

        /// <summary>
        /// Single wizard created by Register with the parameterless constructor, so it has no pages
        /// and no built XAML; it only serves Show, which builds a new WizardControl for each
        /// dialog.
        /// </summary>
        private static WizardControl instance;
        /// <summary>
        /// Creates the shared instance on the first call and reuses it afterwards, so repeated
        /// calls install the same object as Core.Wizard.
        /// </summary>
        public static void Register()
        {
            if (instance == null)
                instance = new WizardControl();

            Core.Wizard = instance;
        }

        /// <summary>
        /// Dispatches on the runtime type of source. An expression with a non-null type returns the
        /// edited ExpressionBase.Expression after OK, otherwise null; a FieldDescriptor returns
        /// whether the dialog ended with OK; a Zone returns null for the "TextFinder" type and
        /// otherwise true or false; any other source gives null. For a Zone, parameter must be a
        /// boxed bool, because the unboxing cast throws on null or any other type.
        /// </summary>
        public object Show(object source, string type, object parameter)
        {
            if (source is Expression.ExpressionBase)
            {
                if (type != null)
                {
                    #region Expression operations
                    WizardControl dialog = new WizardControl(source as Expression.ExpressionBase, type, parameter);
                    // ShowDialog returns bool?, so comparing with true treats both false and null
                    // as a cancel.
                    if (dialog.ShowDialog() == true)
                        return dialog.ExpressionBase.Expression;
                    #endregion
                }
            }
            else if (source is FieldDescriptor)
            {
                WizardControl dialog = new WizardControl(source as FieldDescriptor);
                return dialog.ShowDialog() == true;
            }
            else if (source is Zone)
            {
                #region Zone operations
                WizardControl dialog;
                // The text-finder editor's dialog result is not used: the call blocks until the
                // window closes and then always returns null.
                if (type == "TextFinder")
                {
                    dialog = new WizardControl(source as Zone, (bool)parameter, true);
                    dialog.ShowDialog();
                    return null;
                }
                else
                {
                    dialog = new WizardControl(source as Zone, (bool)parameter);
                    if (dialog.ShowDialog() == true)
                    {
                        // Only after OK does each page hosting a ZoneProperties control get
                        // EndEdit; a cancelled dialog skips this loop and returns false.
                        foreach (var page in dialog.Pages)
                        {
                            if (page.Control is ZoneProperties)
                            {
                                (page.Control as ZoneProperties)?.EndEdit();
                            }
                        }
                        return true;
                    }
                    else
                        return false;
                }
                #endregion
            }
            return null;
        }

        #endregion

        #region Public Fields
        // User interface fields
        public WizardDialog Dialog { get; private set; }
        /// <summary>
        /// Ordered list of the wizard's pages; the page at index Step is the current one.
        /// Constructors and Initialize create it, and the Add and Insert methods grow it while the
        /// wizard runs.
        /// </summary>
        public ObservableCollection<WizardPage> Pages { get; private set; }
        /// <summary>
        /// False both when Pages was never created (parameterless constructor, or the early return
        /// of the auto-learning constructor) and when it is empty.
        /// </summary>
        public bool HasPages { get { return Pages != null && Pages.Count > 0; } }
        /// <summary>
        /// The zone-operation constructor stores its extractSettings argument here.
        /// </summary>
        public ExtractSettings ExtractSettings;

        #endregion
        #region Private Static Fields
        /// <summary>
        /// One ZoneProperties control shared by every wizard in the process; AddZoneProperties
        /// creates it once, then re-targets it with Set and detaches it from its previous host.
        /// </summary>
        private static ZoneProperties _zoneProperties;
        #endregion

        #region Public Properties
        /// <summary>
        /// Initialize sets this to true. When true, onFinish expands and selects the new item in
        /// the designer project tree, and ShowDialog does not offer the add-image choice.
        /// </summary>
        public bool FromDesigner { get; set; }
        /// <summary>
        /// Source image file copied by AddSampleImage; when set and FromDesigner is false,
        /// ShowDialog offers the add-image choice.
        /// </summary>
        public string PathOnDisk { get; set; }

        private string _description;
        /// <summary>
        /// Raises a change notice on every set, even when the new value equals the old one.
        /// </summary>
        public string Description
        {
            get { return this._description; }
            set
            {
                this._description = value;
                this.OnPropertyChanged("Description");
            }
        }

        // History of pages for back button
        private Dictionary<int, ObservableCollection<WizardPage>> _history = new Dictionary<int, ObservableCollection<WizardPage>>();

        /// <summary>
        /// Backing value for Step; it is a private auto-property, so assigning it directly skips
        /// page selection, loading and the change notice.
        /// </summary>
        private int _step { get; set; }
        /// <summary>
        /// Every set selects and loads the target page and notifies bindings, even when the value
        /// is unchanged, so Step = 0 in ShowDialog is what loads the first page. Values past the
        /// last page are accepted: no page is marked selected and loading returns early, which
        /// AsyncCallback relies on when Step++ passes the end just before finishing.
        /// </summary>
        public int Step
        {
            get { return _step; }
            set
            {
                _step = value;
                SetSelectedPage();
                loadSelectedPage();
                OnPropertyChanged("Step");
            }
        }

        /// <summary>
        /// Renames every page with the localized "WizardStep" format and its 1-based number (the
        /// third page gets 3), re-marks the selection and, when Step is in range, shows the current
        /// page's control, the error box and the page title. Called after each change to Pages and
        /// at the end of every async result.
        /// </summary>
        public void Refresh()
        {
            for (int i = 0; i < Pages.Count; i++)
            {
                Pages[i].Name = String.Format(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("WizardStep"), i + 1);
            }
            SetSelectedPage();
            // Past the end, after finishing, names and selection are still updated but the content
            // area keeps showing the last page.
            if (Step >= Pages.Count) return;
            PageControl.Content = Pages[Step].Control;
            // A page without a control hides the content area rather than collapsing it, so the
            // dialog layout keeps the space.
            PageControl.Visibility = PageControl.Content != null ? Visibility.Visible : Visibility.Hidden;
            // errorMessage holds the message from the last Load or Save of a page; an empty or
            // null message collapses the box.
            ErrorBox.Visibility = String.IsNullOrEmpty(errorMessage) ? Visibility.Collapsed : Visibility.Visible;
            ErrorBox.Message = errorMessage;
            var title = Pages[Step].Title;
            ctlTitle.Text = title;
            // A page with no title collapses the title text so it takes no space.
            ctlTitle.Visibility = String.IsNullOrEmpty(title) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Items keyed by Code and searched with FindSummaryItem; AddSummaryItem only adds values
        /// to items already present, so an item must be put into this list directly before values
        /// can be added to it.
        /// </summary>
        public List<WizardControlSummaryItem> Summary = new List<WizardControlSummaryItem>();
        #endregion
        #region Private Fields
        /// <summary>
        /// Written through the out parameter of WizardPage.Load and Save on the worker thread, then
        /// shown by Refresh on the UI thread.
        /// </summary>
        private string errorMessage;
        /// <summary>
        /// Set once finishing has run; OnFinish then ignores further requests, so onFinish cannot
        /// run a second time for this wizard. Nothing here resets it.
        /// </summary>
        private bool onFinishing;
        /// <summary>
        /// Copy of Pages taken before AddInputTypeSettings (with increment) or
        /// AddOutputTypeDestination (during project creation) inserts pages; when the next load
        /// fails, AsyncCallback puts it back and clears it.
        /// </summary>
        private readonly List<WizardPage> oldPages = new List<WizardPage>();
        /// <summary>
        /// Target collection for a new page type, taken from the parameter of Initialize for the
        /// addPageType flow; when null, onFinish uses the project's Pages.
        /// </summary>
        private PageDefinitionCollection pageDefinitionCollection;

        /// <summary>
        /// Batch type found by the zone constructor from the node or data hierarchy; it enables the
        /// batch separation-by-zone choice and is that choice's target in onFinish.
        /// </summary>
        private BatchDefinition selectedBatchDefinition;
        /// <summary>
        /// Document type found the same way; it enables the document separation-by-zone choice and
        /// is its target in onFinish.
        /// </summary>
        private DocumentDefinition selectedDocumentDefinition;
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves the control unbuilt: no Initialize, no InitializeComponent, Pages null. The
        /// shared instance behind Register uses it and only forwards to Show.
        /// </summary>
        public WizardControl()
        {

        }

        /// <summary>
        /// Prepares the start-choice wizard for a zone selected in the designer: the batch and
        /// document types enclosing the zone become the targets of the separation-by-zone choices.
        /// No page is added here, so ShowDialog builds the choice page.
        /// </summary>
        public WizardControl(Zone zone, Node node, IHierarchicalData data = null)
        {
            Initialize();
            Flow = WizardFlow.addCondition;
            Zone = zone;
            Node = node;

            // Climbs from the node up to the project node. Each batch or document ancestor
            // overwrites the result with the project definition whose DisplayName equals the
            // item's Kind, or with null when none matches, so the outermost ancestor of each kind
            // decides.
            while (node != null && node.Type != ItemType.Project)
            {
                var item = node.Item as ItemWithFields;
                if (item != null)
                {
                    if (node.Type == ItemType.Batch)
                        selectedBatchDefinition = Project.Current.Batches.FirstOrDefault(b => b.DisplayName.Equals(item.Kind));
                    if (node.Type == ItemType.Document)
                        selectedDocumentDefinition = Project.Current.Documents.FirstOrDefault(d => d.DisplayName.Equals(item.Kind));
                }
                node = node.Parent;
            }
            // Then the data hierarchy is walked the same way; any definition found there replaces
            // the node walk's result, again with the outermost one winning.
            while (data != null)
            {
                if (data is BatchDefinition)
                    selectedBatchDefinition = (BatchDefinition)data;
                if (data is DocumentDefinition)
                    selectedDocumentDefinition = (DocumentDefinition)data;
                data = data.Parent;
            }
            // Without an open project the new definitions from Initialize are not given unique
            // names.
            if (Project.Current == null) return;
            // Names that do not clash with existing project items are set in advance on the
            // wizard's own new definitions.
            PageDefinition.DisplayName = Project.Current.GetUniquePageDefinitionName(null);
            BatchDefinition.DisplayName = Project.Current.GetUniqueBatchDefinitionName(null);
            DocumentDefinition.DisplayName = Project.Current.GetUniqueDocumentDefinitionName(null);
        }

        public WizardControl(Zone zone, ExtractSettings extractSettings)
        {
            Initialize();
            Flow = WizardFlow.zoneOperation;
            // The separation choices go through GetBatchDefinition/GetDocumentDefinition, which
            // read Project and fall back to the project's first type only without a definition of
            // the wizard's own (Initialize makes new ones, which would be added as new types).
            Project = Project.Current;
            BatchDefinition = null;
            DocumentDefinition = null;
            Zone = zone;
            ExtractSettings = extractSettings;
            // The wizard starts with the single zone-operation page.
            AddPage(new ZoneOperationControl(this), "WizardZoneOperation");
            Refresh();
        }

        /// <summary>
        /// Chooses the flow from type, compared ignoring case; the naming branches also require
        /// wizardObject to have the matching runtime type. An unknown type falls through to a
        /// generic expression page for expressionBase. Each branch stores the edited object in its
        /// property and adds its page, then Refresh numbers the pages.
        /// </summary>
        public WizardControl(Expression.ExpressionBase expressionBase, string type, object wizardObject)
        {
            Initialize();
            ExpressionBase = expressionBase;
            if (type.Equals("OutputNaming", StringComparison.InvariantCultureIgnoreCase) && wizardObject is OutputType)
            {
                // Initialize(flow) runs the parameterless Initialize again and then adds the
                // naming page for this flow as the only page.
                Initialize(WizardFlow.addOutputTypeNaming);
                OutputType = (wizardObject as OutputType);
                // Naming starts from the result of Clone on the output type's file-name
                // expression; the as cast yields null if Clone returns another type.
                Naming = OutputType.Filename.Clone() as StringExpression;
            }
            else if (type.Equals("BatchNaming", StringComparison.InvariantCultureIgnoreCase) && wizardObject is BatchDefinition)
            {
                Initialize(WizardFlow.addBatchNaming);
                BatchDefinition = (wizardObject as BatchDefinition);
                Naming = BatchDefinition.IndexingType.Naming.Clone() as StringExpression;
            }
            else if (type.Equals("DocumentNaming", StringComparison.InvariantCultureIgnoreCase) && wizardObject is DocumentDefinition)
            {
                Initialize(WizardFlow.addDocumentNaming);
                DocumentDefinition = (wizardObject as DocumentDefinition);
                Naming = DocumentDefinition.IndexingType.Naming.Clone() as StringExpression;
            }
            else if (type.Equals("PageTypeCondition", StringComparison.InvariantCultureIgnoreCase))
            {
                // wizardObject is not type-checked in the condition branches; a mismatch leaves
                // the target property null.
                PageDefinition = (wizardObject as PageDefinition);
                AddPage(new AddPageTypeConditionControl(this), "WizardAddPageTypeCondition");
                Flow = WizardFlow.addPageTypeCondition;
            }
            else if (type.Equals("BatchTypeCondition", StringComparison.InvariantCultureIgnoreCase))
            {
                BatchDefinition = (wizardObject as BatchDefinition);
                AddPage(new AddBatchTypeConditionControl(this), "WizardAddBatchTypeCondition");
                Flow = WizardFlow.addBatchTypeCondition;
            }
            else if (type.Equals("DocumentTypeCondition", StringComparison.InvariantCultureIgnoreCase))
            {
                DocumentDefinition = (wizardObject as DocumentDefinition);
                AddPage(new AddDocumentTypeConditionControl(this), "WizardAddDocumentTypeCondition");
                Flow = WizardFlow.addDocumentTypeCondition;
            }
            else if (type.Equals("OutputTypeCondition", StringComparison.InvariantCultureIgnoreCase))
            {
                OutputType = (wizardObject as OutputType);
                AddPage(new AddOutputTypeConditionControl(this), "WizardAddOutputTypeCondition");
                Flow = WizardFlow.addOutputTypeCondition;
            }
            else if (type.Equals("SettingsCondition", StringComparison.InvariantCultureIgnoreCase))
            {
                Settings = (wizardObject as Settings);
                AddPage(new AddSettingsConditionControl(this), "WizardAddSettingsCondition");
                Flow = WizardFlow.addSettingsCondition;
            }
            else if (type.Equals("BlobFiltering", StringComparison.InvariantCultureIgnoreCase))
            {
                // Zone must not be null here, since IsText is read right away; text zones get a
                // second page for the blob format.
                Zone = (wizardObject as Zone);
                AddPage(new BlobFilteringControl(this), "WizardBlobFiltering");
                if (Zone.IsText)
                {
                    AddPage(new BlobFormatControl(this), "WizardBlobFormat");
                }
                Flow = WizardFlow.blobFiltering;
            }
            else
            {
                // Any other type opens one generic expression page for expressionBase, titled with
                // the "WizardCreateProject" key.
                AddPage(new AddExpressionControl(this, expressionBase, type), "WizardCreateProject");
            }
           
            Refresh();
        }

        /// <summary>
        /// Edits the destinations of an existing output type: OutputDestination starts null, and
        /// onFinish adds it to OutputType only if it has been set by then.
        /// </summary>
        public WizardControl(OutputType outputType)
        {
            Initialize();
            OutputType = outputType;
            OutputDestination = null;
            AddPage(new AddOutputTypeDestinationControl(this), "WizardAddOutputTypeDestination");
            Flow = WizardFlow.addOutputTypeDestination;
            Refresh();
        }

        /// <summary>
        /// Starts directly on the pages of the given destination; with create true its settings
        /// first receive the "reset" option.
        /// </summary>
        public WizardControl(OutputDestination outputDestination, bool create)
        {
            Initialize();
            AddOutputTypeDestination(outputDestination, false, create);
            Flow = WizardFlow.addOutputTypeDestination;
            Refresh();
        }

        public Expression.StringExpression Naming { get; set; }
        public BooleanExpression Condition { get; set; }
        public PageDefinition PageDefinition { get; set; }
        public BatchDefinition BatchDefinition { get; set; }

        /// <summary>
        /// Resolves a batch type: the wizard's own BatchDefinition, else the project's first batch
        /// type, else a new one with a unique name; any result without a parent is attached to
        /// Project.Batches. Project must be set, because Project.Batches is read first. For
        /// example, with BatchDefinition null and a project holding two batch types, the first is
        /// returned.
        /// </summary>
        public BatchDefinition GetBatchDefinition()
        {
           
            var definition = BatchDefinition;
            if (definition == null && Project.Batches.Count > 0)
                definition = Project.Batches[0];
            if (definition == null)
            {
                definition = new BatchDefinition(null, Project.Batches);
                definition.DisplayName = Project.GetUniqueBatchDefinitionName(null);
            }
            // Setting Parent here is what ties a parentless definition, such as a new one from
            // Initialize, to the project's batch types.
            if (definition.Parent == null)
                definition.Parent = Project.Batches;
            return definition;
        }

        public DocumentDefinition DocumentDefinition { get; set; }

        /// <summary>
        /// Same resolution as GetBatchDefinition for document types: own definition, else the
        /// project's first, else a new uniquely named one, attached to Project.Documents when it
        /// has no parent.
        /// </summary>
        public DocumentDefinition GetDocumentDefinition()
        {
            var definition = DocumentDefinition;
            if (definition == null && Project.Documents.Count > 0)
                definition = Project.Documents[0];
            if (definition == null)
            {
                definition = new DocumentDefinition(Project.Documents);
                definition.DisplayName = Project.GetUniqueDocumentDefinitionName(null);
            }
            if (definition.Parent == null && Project != null)
                definition.Parent = Project.Documents;
            return definition;
        }
        public InputType InputType { get; set; }
        public OutputType OutputType { get; set; }
        public OutputDestination OutputDestination { get; set; }
        public DataSourceType DataSourceType { get; set; }
        public Expression.ExpressionBase ExpressionBase { get; set; }
        public FieldDescriptor FieldDescriptor { get; set; }
        public Culture Culture { get; set; }
        /// <summary>
        /// Selects what onFinish applies to the project and how CanNext behaves; set by each
        /// constructor or entry method.
        /// </summary>
        public WizardFlow Flow { get; set; }
        #endregion

        #region Private Methods
        /// <summary>
        /// Opens directly on the settings pages of the given input type, inserted from the current
        /// step with increment false, so no oldPages copy is taken and no "reset" option is set.
        /// </summary>
        public WizardControl(InputType inputType, bool create)
        {
            Initialize();
            Flow = WizardFlow.addInputType;
            AddInputTypeSettings(inputType, false);
        }

        /// <summary>
        /// Single operation page for the given settings collection.
        /// </summary>
        public WizardControl(SettingsCollection settingsCollection)
        {
            Initialize();
            Flow = WizardFlow.addCondition;
            AddPage(new AddOperationPageControl(this, settingsCollection), "WizardAddOperation");
            Refresh();
        }
        /// <summary>
        /// Single image-operation page for the given settings; CreateProject builds the same
        /// control with true instead of false.
        /// </summary>
        public WizardControl(Settings settings)
        {
            Initialize();
            Flow = WizardFlow.addCondition;
            Settings = settings;
            AddPage(new AddImageOperationControl(this, false), "WizardAddImageOperation");
            Refresh();
        }

        /// <summary>
        /// Builds the auto-learning review pages from the analysed sample batch in context.Summary.
        /// A first pass finds the first blank page, the first colour page and the rotation pattern;
        /// pages are then added in a fixed order: binarize, rotation, blank page, then patch-code
        /// and barcode pages in batch order. With Storage or Summary null it returns before
        /// Initialize, leaving Pages null and the XAML unbuilt.
        /// </summary>
        public WizardControl(AutoLearningContext context)
        {
            if (context.Storage == null || context.Summary == null) return;
            int blankIndex = -1;
            int colorIndex = -1;
            int lastRotation = 0;
            bool differentPageAngles = false;
            var batch = context.Summary;
            // lastRotation holds the last nonzero angle seen. Unrotated pages are skipped, so
            // angles 90, 0, 180 count as different, while 90, 90 gives a single rotation page for
            // 90.
            for (int i = 0; i < batch.Pages.Count; i++)
            {
                var page = batch.Pages[i];
                if (page.Angle > 0)
                {
                    if (lastRotation > 0 && lastRotation != page.Angle)
                    {
                        differentPageAngles = true;
                    }
                    lastRotation = page.Angle;
                }
                // Only the first blank page and first colour page are recorded; -1 means none, and
                // the blank-page control receives that first blank index.
                if (page.IsBlank && blankIndex < 0)
                    blankIndex = i;
                if (page.IsColor && colorIndex < 0)
                    colorIndex = i;
            }

            // Initialize and define wizard flow
            Initialize();
            Flow = WizardFlow.autoLearning;
            // Any colour page anywhere in the batch leads to the binarize page.
            if (colorIndex > -1)
                AddPage(new AutoLearningBinarizeControl(context), "WizardAutoLearningBinarize");
            // Mixed angles lead to the automatic-rotation page, a single nonzero angle to the
            // fixed-rotation page, and no rotation to neither.
            if (differentPageAngles)
            {
                AddPage(new AutoLearningAutoRotateControl(context), "WizardAutoLearningAutoRotate");
            }
            else if (lastRotation > 0)
                AddPage(new AutoLearningRotationControl(context), "WizardAutoLearningRotation");

            if (blankIndex > -1)
                AddPage(new AutoLearningBlankPageControl(context, blankIndex), "WizardAutoDetectionBlankPage");

            // barcodePatchMask gets bit n once a page exists for patch code n, so each patch code
            // gives one page at its first occurrence; barcodePatchCounter is that page's running
            // index among patch pages.
            int barcodePatchCounter = 0;
            int barcodePatchMask = 0;
            List<AdvancedBarcodeType> barcodes = new List<AdvancedBarcodeType>();
            for (int i = 0; i < batch.Pages.Count; i++)
            {
                var page = batch.Pages[i];
                if (page.BarCodes.Count > 0)
                {
                    foreach (var result in page.BarCodes)
                    {
                        if (result.Patch < 0)
                        {
                            // Patch codes arrive as negative values; for example Patch -3 gives
                            // code 3, tested and recorded as mask bit 8.
                            int code = -result.Patch;
                            if ((barcodePatchMask & (1 << code)) == 0)
                            {
                                // The title format receives the 1-based page number, so a patch
                                // found on the first sample page reports page 1.
                                string title = String.Format(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("WizardAutoDetectionPatchCodeTitle"),
                                i + 1);
                                AddPage(new AutoLearningPatchCodeControl(context, code, i, barcodePatchCounter, result.BoundingRect),
                                WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("WizardAutoDetectionPatchCode"), title);
                                barcodePatchMask |= (1 << code);
                                barcodePatchCounter++;
                            }
                        }
                        // Every result whose Type differs from the enum default gets its own page,
                        // even repeats of one symbology; barcodes.Count before the Add is that
                        // page's running barcode index. One result can yield both a patch page and
                        // a barcode page.
                        if (result.Type != default(IDRSNET.BarcodeType)) 
                        {
                            AdvancedBarcodeType type = AdvancedBarcodeTypes.Find(result.Type);
                            string symbol = type.Name;
                            // A named type becomes its name in parentheses, e.g. name X gives
                            // "(X)"; a type without a name gives an empty string.
                            symbol = String.IsNullOrEmpty(symbol) ? "" : "(" + symbol + ")";
                            string title = String.Format(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("WizardAutoDetectionBarcodeTitle"),
                                symbol, i + 1);
                            AddPage(new AutoLearningBarcodeControl(context, result.Type, i, barcodes.Count, result.BoundingRect),
                                WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("WizardAutoDetectionBarcode"), title);
                            barcodes.Add(type);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Either the text-finder editor alone, when editTextFinder is true, or the add-zone page
        /// for the same Zone.
        /// </summary>
        public WizardControl(Zone zone, bool create, bool editTextFinder = false)
        {
            Initialize();
            Zone = zone;
            if (editTextFinder)
            {
                AddPage(new TextFinderProperties(zone), "TextFinder");
            }
            else
            {
                AddPage(new AddZoneControl(this, create), "WizardAddZone");
            }
            Refresh();
        }

        /// <summary>
        /// Opens on the data-source pages for dataSourceType, inserted from index 0 because Pages
        /// is still empty.
        /// </summary>
        public WizardControl(DataSourceType dataSourceType)
        {
            Initialize();
            AddDataSource(dataSourceType);
        }

        /// <summary>
        /// Appends at the end without Refresh; the constructors call Refresh once after adding all
        /// their pages.
        /// </summary>
        private void AddPage(WizardPageControl control, string textKey)
        {
            this.Pages.Add(new WizardPage(control, textKey));
        }

        /// <summary>
        /// Variant with a ready description and a separate title, used by the auto-learning pages
        /// whose titles carry page numbers.
        /// </summary>
        private void AddPage(WizardPageControl control, string description, string title)
        {
            Pages.Add(new WizardPage(control, description, title));
        }
        /// <summary>
        /// Inserts right after the current page and refreshes, so a page inserted while the current
        /// one is being completed becomes the next one. Two calls in a row both insert at Step + 1,
        /// so the later page ends up first.
        /// </summary>
        private void InsertPage(WizardPageControl control, string textKey)
        {
            this.Pages.Insert(this.Step + 1, new WizardPage(control, textKey));
            Refresh();
        }
        /// <summary>
        /// One format page chosen by the field's base type; any other base type adds no page, so
        /// ShowDialog falls back to the start-choice page.
        /// </summary>
        public WizardControl(FieldDescriptor fieldDescriptor)
        {
            Initialize();
            Flow = WizardFlow.addCondition;
            FieldDescriptor = fieldDescriptor;
            if (fieldDescriptor.Type.BaseType == BaseType.DateTime)
                AddPage(new FormatDateTimeControl(this), "WizardDateTimeFormat");
            else
            if (fieldDescriptor.Type.BaseType == BaseType.Number)
                AddPage(new FormatNumberControl(this), "WizardNumberFormat");
            else
            if (fieldDescriptor.Type.BaseType == BaseType.Currency)
                AddPage(new FormatCurrencyControl(this), "WizardCurrencyFormat");
            else
            if (fieldDescriptor.Type.BaseType == BaseType.Percentage)
                AddPage(new FormatPercentageControl(this), "WizardPercentageFormat");
            Refresh();
        }

        /// <summary>
        /// Resets the wizard to a blank state: new parentless definitions, string expression, data
        /// source and output type, an empty page list and options, no dialog, FromDesigner true,
        /// and DataContext set to itself for bindings. Step, the back history, Summary, Zone and
        /// Flow are not reset. InitializeComponent loads the XAML, so lstPages, PageControl,
        /// ErrorBox and ctlTitle exist only after this runs.
        /// </summary>
        private void Initialize()
        {
            PageDefinition = new PageDefinition(null, null);
            BatchDefinition = new BatchDefinition(null, null);
            DocumentDefinition = new DocumentDefinition(null, null);
            ExpressionBase = new Expression.StringExpression();
            DataSourceType = new DataSourceType(null);
            OutputType = new OutputType(null);
            Pages = new ObservableCollection<WizardPage>();
            Dialog = null;
            FromDesigner = true;
            PathOnDisk = null;
            DataContext = this;
            Options = new Dictionary<string, string>();

            InitializeComponent();
        }

        /// <summary>
        /// Blank state plus the first page for the given flow; flows not listed add no page,
        /// leaving the start-choice page to ShowDialog. parameter is read only for addPageType
        /// (target collection) and the batch and document naming flows (definition to edit), and is
        /// ignored when it has another type.
        /// </summary>
        public void Initialize(WizardFlow flow, object parameter = null)
        {
            Initialize();
            Flow = flow;

            if (flow == WizardFlow.addPageType)
            {
                pageDefinitionCollection = parameter as PageDefinitionCollection;
                AddPage(new AddPageTypeControl(this), "WizardAddPageType");
            }
            if (flow == WizardFlow.addBatchNaming)
            {
                var definition = parameter as BatchDefinition;
                if (definition != null)
                {
                    BatchDefinition = definition;
                }
                AddPage(new AddNamingControl(this, flow), "WizardAddBatchNaming");
            }
            if (flow == WizardFlow.addDocumentNaming)
            {
                var definition = parameter as DocumentDefinition;
                if (definition != null)
                {
                    DocumentDefinition = definition;
                }
                AddPage(new AddNamingControl(this, flow), "WizardAddDocumentNaming");
            }
            if (flow == WizardFlow.addOutputTypeNaming)
            {
                AddPage(new AddNamingControl(this, flow), "WizardAddOutputNaming");
            }
            if (flow == WizardFlow.addDataSourceType)
            {
                AddPage(new AddDataSourceTypeControl(this), "WizardAddDataSourceType");
            }
        }

        #endregion

        #region Options

        /// <summary>
        /// String options; CreateProject fills them from the project, and Initialize replaces them
        /// with an empty dictionary.
        /// </summary>
        public Dictionary<string, string> Options { get; set; }
        /// <summary>
        /// Returns null both for a missing key and when Options is null, so a stored null value
        /// looks the same as a missing key.
        /// </summary>
        public string GetOption(string key)
        {
            if (Options == null || !Options.ContainsKey(key)) return null;
            return Options[key];
        }

        /// <summary>
        /// A missing option returns the given default, but a present value that Boolean.TryParse
        /// rejects returns false, not the default. For example, with value = true, no key gives
        /// true, "True" gives true and "yes" gives false.
        /// </summary>
        public bool GetOptionAsBool(string key, bool value = false)
        {
            var option = GetOption(key);
            if (option == null)
                return value;
            else
            {          
                bool parsed;
                return Boolean.TryParse(option, out parsed) && parsed;
            }
        }
        #endregion

        #region Dialog
        /// <summary>
        /// Project the wizard works on; CreateProject sets it, while ShowDialog and the
        /// zone-operation constructor fall back to Project.Current. Other methods here use Project
        /// ?? Project.Current or Project.Current directly.
        /// </summary>
        public Project Project { get; set; }

        /// <summary>
        /// The owner defaults to the main window. "WizardImage" is looked up in the application's
        /// resources, where the desktop program's App puts it.
        /// </summary>
        private void CreateDialog(int width = 640, int height = 480, Window owner = null)
        {
            if (owner == null)
                owner = Application.Current.MainWindow;

            Dialog = new WizardDialog(this, this, "", ScrollBarVisibility.Auto, ScrollBarVisibility.Auto)
            {
                Owner = owner,
                Title = WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Wizard"),
                Width = width,
                Height = height,
            };
            // For the build whose AssemblyName matches, the icon comes from the resource named by
            // SystemVariables.Icon; TryFindResource gives null when that key is absent, whereas
            // FindResource throws.
            if(IPSxCore.SystemVariables.AssemblyName != "IPSxForXtract")
                Dialog.Icon = Application.Current.FindResource("WizardImage") as System.Windows.Media.Imaging.BitmapImage;
            else
                Dialog.Icon = this.TryFindResource(IPSxCore.SystemVariables.Icon) as ImageSource;
        }

        /// <summary>
        /// Creates the dialog, adds the start-choice page only when no page exists yet, selects
        /// step 0, which starts loading that page, and blocks until the window closes. It returns
        /// true only when finishing has set DialogResult.
        /// </summary>
        public bool? ShowDialog(int width = 640, int height = 540, Window owner = null)
        {
            CreateDialog(width, height, owner);

            if (Pages.Count < 1)
            {
                // The choice page works against a project, so Project falls back to the open one
                // when unset.
                if (Project == null)
                    Project = Project.Current;
                var choiceControl = new ChoiceControl(this);
                // Adding a sample image is offered only with a source file and outside the
                // designer.
                if (!String.IsNullOrEmpty(PathOnDisk) && !FromDesigner)
                {
                    choiceControl.Choices.Add(new RenvaVel.WizardChoice("addImage", WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("WizardChoiceAddImage"), "SamplesImage"));
                }
                choiceControl.Choices.Add(new RenvaVel.WizardChoice("addOperation", WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("WizardChoiceAddOperation"), "OperationsImage"));
                choiceControl.Choices.Add(new RenvaVel.WizardChoice("addImageOperation", WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("WizardChoiceAddImageOperation"), "OperationGreenImage"));
                choiceControl.Choices.Add(new RenvaVel.WizardChoice("addPageType", WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("WizardChoiceAddPageType"), "PageSmallImage"));
                choiceControl.Choices.Add(new RenvaVel.WizardChoice("addDocumentType", WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("WizardChoiceAddDocumentType"), "DocumentOpenSmallImage"));
                // The separation-by-zone choices need a barcode or patch zone plus an enclosing
                // document or batch type found by the zone constructor.
                if (Zone != null && Zone.IsBarcodeOrPatch && selectedDocumentDefinition != null)
                {
                    choiceControl.Choices.Add(new RenvaVel.WizardChoice("addDocumentSeparationBasedOnZone", WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("WizardChoiceAddDocumentSeparationBasedOnZone"), "DocumentOpenSmallImage"));
                }
                choiceControl.Choices.Add(new RenvaVel.WizardChoice("addBatchType", WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("WizardChoiceAddBatchType"), "BatchTypeImage"));
                if (Zone != null && Zone.IsBarcodeOrPatch && selectedBatchDefinition != null)
                {
                    choiceControl.Choices.Add(new RenvaVel.WizardChoice("addBatchSeparationBasedOnZone", WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("WizardChoiceAddBatchSeparationBasedOnZone"), "BatchTypeImage"));
                }
                choiceControl.Choices.Add(new RenvaVel.WizardChoice("addOutputType", WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("WizardChoiceAddOutputType"), "OutputsImage"));
                choiceControl.Choices.Add(new RenvaVel.WizardChoice("addDataSource", WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("WizardChoiceAddDataSource"), "DataSourceImage"));

                AddPage(choiceControl, "WizardChoice");
            }

            // Step is set after CreateDialog, so with Dialog present the first page loads
            // asynchronously under the loading indicator.
            Step = 0;
            return Dialog.ShowDialog();
        }

        /// <summary>
        /// Runs a wizard to pick a new input type and returns the InputType property after OK, or
        /// null after a cancel; AddInputTypeSettings is what sets that property. No start-choice
        /// page is built here.
        /// </summary>
        public InputType AddInputType(int width = 640, int height = 480, Window owner = null)
        {
            Initialize();
            CreateDialog(width, height, owner);
            Flow = WizardFlow.addInputType;
            AddPage(new AddInputTypeControl(this), "WizardChoice");
            Step = 0;
            var result = Dialog.ShowDialog();
            if (result != true)
                return null;
            return InputType;
        }

        /// <summary>
        /// Runs the new-project wizard on project and returns ShowDialog's result; since pages are
        /// added here first, ShowDialog builds no start-choice page.
        /// </summary>
        public bool? CreateProject(Project project, int width = 640, int height = 540, Window owner = null)
        {
            Initialize();
            Flow = WizardFlow.createProject;
            Project = project;

            // The naming and separation pages go to the project's first batch and document types
            // (a template's); Initialize's new ones become the types only of a project without any.
            if (project.Batches.Count > 0)
                BatchDefinition = project.Batches[0];
            if (project.Documents.Count > 0)
                DocumentDefinition = project.Documents[0];
            // For a project not marked WizardBased, existing operations are cleared and its first
            // output type, if any, is edited instead of the new one from Initialize.
            if (!Project.WizardBased)
            {
                if (Project.Operations != null)
                    Project.Operations.Clear();
                if (Project.OutputTypes.Count > 0)
                    OutputType = Project.OutputTypes[0];
            }

            // The wizard's own dictionary is emptied and the project's options are copied into it
            // key by key.
            Options.Clear();
            foreach (var key in project.Options.Keys)
                Options[key] = project.Options[key];

            AddPage(new CreateProjectControl(this), "WizardCreateProject");
            // Auto-learning projects skip the image-operation, separation and naming pages here
            // and the summary page further down.
            if (!project.AutoLearning)
            {
                // The extra image-processing page is added only when that SystemVariables check
                // returns true.
                if (SystemVariables.IRISmart())
                {
                    AddPage(new ImageProcessingControl(this, null), "WizardAddImageOperation");
                }
                AddPage(new AddImageOperationControl(this, true), "WizardAddImageOperation");
                AddPage(new CreateProjectSeparationControl(this, true), "WizardBatchSeparation");
                AddPage(new AddNamingControl(this, WizardFlow.addBatchNamingOnCreate), "WizardAddBatchNaming");
                AddPage(new CreateProjectSeparationControl(this, false), "WizardDocumentSeparation");
                AddPage(new AddNamingControl(this, WizardFlow.addDocumentNamingOnCreate), "WizardAddDocumentNaming");
            }
            if (!(IPSxCore.SystemVariables.AssemblyName == "IPSxForXtract") ) // Do not display if IPSx for Xtract
            AddPage(new CreateProjectOutputControl(this), "WizardCreateProjectOutput");
            if (!project.AutoLearning)
                AddPage(new CreateProjectSummaryControl(this), "WizardCreateProjectSummary");


            Refresh();
            return ShowDialog();
        }

        /// <summary>
        /// Runs a two-page selection wizard and, after OK, returns the first value of the summary
        /// item coded "selectonceconnector" (ignoring case); null after a cancel or when no such
        /// item exists.
        /// </summary>
        public string SelectOnce(int width = 640, int height = 540, Window owner = null)
        {
            Initialize();
            CreateDialog(width, height, owner);
            Flow = WizardFlow.selectOnce;
            AddPage(new SelectOnceControl(this), "WizardSelectOnce");
            AddPage(new SelectOnceSummaryControl(this), "WizardSelectOnceSummary");
            Step = 0;
            var result = Dialog.ShowDialog();
            if (result == true)
                return FindSummaryItem("selectonceconnector")?.Values[0];
            return null;
        }
        #endregion

        #region User interface



        public void SetFocus()
        {
        }

        /// <summary>
        /// Marks only the page at Step as selected; with Step past the end, none is. Clearing and
        /// re-assigning ItemsSource makes the step list regenerate its items from the current Pages
        /// and IsSelected values. Refresh calls this too, so lstPages must exist.
        /// </summary>
        private void SetSelectedPage()
        {
            if (Pages == null) return;
            for (var i = 0; i < Pages.Count; i++)
            {
                Pages[i].IsSelected = (i == Step);
            }
            lstPages.ItemsSource = null;
            lstPages.ItemsSource = Pages;
        }

        /// <summary>
        /// True when the collection holds settings named "ExtractBlank", and then the whole
        /// collection is also enabled; otherwise nothing changes and false is returned.
        /// </summary>
        public bool CheckExtractBlank(SettingsCollection settingsCollection)
        {
            var extract = settingsCollection.FirstOrDefault(s => s.Name == "ExtractBlank");
            if (extract == null)
                return false;
            settingsCollection.IsEnabled = true;
            return true;
        }
        #endregion

        #region IAsyncController Members

        /// <summary>
        /// Always true: load, save and finish results arrive later through AsyncCallback rather
        /// than as return values.
        /// </summary>
        public bool IsAsynchronous()
        {
            return true;
        }
        #endregion

        #region Load/Save page
        /// <summary>
        /// Signature of the worker-thread load; BeginInvoke on it runs loadAsyncDelegate on a
        /// thread-pool thread.
        /// </summary>
        private delegate bool LoadAsyncDelegate();

        /// <summary>
        /// With a dialog, shows the loading state and runs the page's Load off the UI thread, with
        /// the result routed to AsyncCallback("load"). Without a dialog, the page's Next is called
        /// directly instead of loading. Pages must not be null.
        /// </summary>
        private void loadSelectedPage()
        {
            if (Step > Pages.Count - 1) return;
            PageControl.Focus();

            if (Dialog != null)
            {
                Dialog.BeginLoading("Loading");
                LoadAsyncState state = new LoadAsyncState() { dlgt = loadAsyncDelegate, controller = this };
                state.dlgt.BeginInvoke(loadCallback, state);
            }
            else
            {
                Pages[Step].Next();
            }
        }

        /// <summary>
        /// Runs on the worker thread; an out-of-range Step reports failure instead of throwing. The
        /// Dispatcher is passed so the page can reach UI objects, and errorMessage is written from
        /// this thread.
        /// </summary>
        private bool loadAsyncDelegate()
        {
            if (Step < 0 || Step > Pages.Count - 1)
                return false;
            return Pages[Step].Load(Dispatcher, out errorMessage);
        }

        /// <summary>
        /// Called on the worker thread when loading ends; EndInvoke returns Load's result or
        /// rethrows its exception here, and AsyncCallback then moves to the UI thread.
        /// </summary>
        private void loadCallback(IAsyncResult ar)
        {
            LoadAsyncState state = (LoadAsyncState)ar.AsyncState;
            bool success = state.dlgt.EndInvoke(ar);
            state.controller.AsyncCallback("load", success);
        }




        private delegate bool SaveAsyncDelegate();

        /// <summary>
        /// Worker-thread Save of the current page, started by OnNext; an out-of-range Step reports
        /// failure.
        /// </summary>
        private bool saveAsyncDelegate()
        {
            if (Step < 0 || Step > Pages.Count - 1)
                return false;
            return Pages[Step].Save(Dispatcher, out errorMessage);
        }
        /// <summary>
        /// Same pattern as loadCallback, reporting the save result under "save".
        /// </summary>
        private void saveCallback(IAsyncResult ar)
        {
            SaveAsyncState state = (SaveAsyncState)ar.AsyncState;
            bool success = state.dlgt.EndInvoke(ar);
            state.controller.AsyncCallback("save", success);
        }

        /// <summary>
        /// Worker-thread Save for finishing; it has no range check of its own and depends on
        /// OnFinish having checked Step &lt; Pages.Count.
        /// </summary>
        private bool finishAsyncDelegate()
        {
            return Pages[Step].Save(Dispatcher, out errorMessage);
        }
        /// <summary>
        /// Same pattern as loadCallback, reporting the result under "finish".
        /// </summary>
        private void finishCallback(IAsyncResult ar)
        {
            FinishAsyncState state = (FinishAsyncState)ar.AsyncState;
            bool success = state.dlgt.EndInvoke(ar);
            state.controller.AsyncCallback("finish", success);
        }

        /// <summary>
        /// Single UI-thread handler for the three async results. Called from a worker thread, it
        /// re-enters itself through Dispatcher.Invoke, which blocks that thread until the UI work
        /// ends. result must be a boxed bool for all three names, and Refresh runs at the end in
        /// every case.
        /// </summary>
        public void AsyncCallback(string eventName, object result)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() =>
                {
                    AsyncCallback(eventName, result);
                });
                return;
            }
            if (eventName == "load")
            {
                var loaded = (bool)result;
                // A failed load of pages that AddInputTypeSettings or AddOutputTypeDestination
                // inserted puts back the page list saved before the insertion.
                if (!loaded && oldPages.Count > 0)
                {
                    Pages.Clear();
                    foreach (var wizardPage in oldPages)
                        Pages.Add(wizardPage);
                    oldPages.Clear();
                }
                // Then goes one step back; OnBack sets Step, which starts loading the previous
                // page again.
                if (!loaded && Step > 0)
                    OnBack();
                // Focus is given only while Step is in range, since a restored list may be
                // shorter.
                if (Step < Pages.Count)
                    Pages[Step].SetFocus();
                if (Dialog != null)
                    Dialog.EndLoading();
            }
            if (eventName == "save")
            {
                // Save must succeed and the page must still be valid before the wizard moves on;
                // either failure just ends the loading state and stays on the page.
                if ((bool)result && Pages[Step].IsValid())
                {
                    // On the first pass through this step, the page list is saved under this step
                    // if the entry is missing; a later visit keeps the earlier copy.
                    if (!_history.ContainsKey(Step))
                    {
                        var collection = new ObservableCollection<WizardPage>();
                        foreach (var item in Pages)
                            collection.Add(item);
                        _history[Step] = collection;
                    }
                    // Next lets the page complete its step and may insert pages through InsertPage
                    // before Step moves; false keeps the wizard on this page.
                    if (Pages[Step].Next())
                    {
                        // Step++ selects and loads the following page; passing the last page
                        // leaves Step equal to Pages.Count and finishes instead.
                        Step++;
                        if (Step < Pages.Count)
                        {
                            // Saves the list as it stands on entering the new step, so Back from
                            // the step after it returns to exactly this list. Example: page 1's
                            // Next inserts page X, the wizard enters step 2 and saves that list;
                            // back at step 1 the list saved on entering step 1 is restored,
                            // without X.
                            var collection = new ObservableCollection<WizardPage>();
                            foreach (var item in Pages)
                                collection.Add(item);
                            _history[Step] = collection;
                        }
                        else
                        {
                            // onFinish runs before DialogResult is set, so the project changes
                            // happen while the dialog is still open; setting DialogResult on the
                            // modal window closes it.
                            onFinish();
                            onFinishing = true;
                            Dialog.DialogResult = true;
                        }
                    }
                    else
                    {
                        if (Dialog != null)
                            Dialog.EndLoading();
                    }
                }
                else
                {
                    if (Dialog != null)
                        Dialog.EndLoading();
                }
            }
            // Applies the pages only when the current page is valid and its save succeeded; in any
            // case the loading state then ends.
            if (eventName == "finish")
            {
                if (Pages[Step].IsValid() && (bool)result)
                {
                    onFinish();
                    onFinishing = true;
                    Dialog.DialogResult = true;
                }
                if (Dialog != null)
                    Dialog.EndLoading();
            }
            Refresh();
        }
        #endregion

        #region IWizardController Members

        /// <summary>
        /// Restores the page list saved for the previous step, if any, before moving back, so the
        /// page that loads next sees that list. At step 0 there is no entry for -1 and nothing
        /// changes.
        /// </summary>
        public void OnBack()
        {
            if (_history.ContainsKey(Step - 1))
            {
                Pages.Clear();
                foreach (var item in _history[Step - 1])
                    Pages.Add(item);
            }
            if (Step > 0) 
                Step--;
        }

        /// <summary>
        /// Starts the asynchronous save of a valid current page; the move forward happens later in
        /// AsyncCallback("save"). Returns false only when Step is past the end, and true otherwise,
        /// including when the page is invalid and nothing starts. Dialog must be set.
        /// </summary>
        public bool OnNext()
        {
            if (Step > Pages.Count - 1)
                return false;
            if (Pages[Step].IsValid())
            {
                Dialog.BeginLoading("Loading");
                SaveAsyncState state = new SaveAsyncState() { dlgt = saveAsyncDelegate, controller = this };
                state.dlgt.BeginInvoke(saveCallback, state);
            }
            return true;
        }

        /// <summary>
        /// Calls Cancel on every page in the list, visited or not.
        /// </summary>
        public void OnCancel()
        {
            foreach (var page in Pages)
                page.Cancel();
            Close();
        }

        /// <summary>
        /// Ignored after finishing has run or with Step past the end; otherwise, when the current
        /// page is valid and allows finishing, its Save runs on the worker thread and
        /// AsyncCallback("finish") completes it.
        /// </summary>
        public void OnFinish()
        {
            if (onFinishing) return;
            if (Step >= Pages.Count) return;
            if (Pages[Step].IsValid() && Pages[Step].CanFinish())
            {
                Dialog.BeginLoading("Loading");
                FinishAsyncState state = new FinishAsyncState() { dlgt = finishAsyncDelegate, controller = this };
                state.dlgt.BeginInvoke(finishCallback, state);
            }
        }

        public string ImageName { get; set; }

        /// <summary>
        /// Copies PathOnDisk into the project's samples folder and returns the new path, or null
        /// when there is nothing to copy.
        /// </summary>
        public string AddSampleImage()
        {
            return AddSampleImage(Guid.NewGuid().ToString());
        }

        public string AddSampleImage(string prefix)
        {
            return AddSampleImage(prefix, PathOnDisk);
        }

        /// <summary>
        /// Copies the image into the "samples" folder under Project.Current.Path, creating it when
        /// missing, and returns the new path; returns null when pathOnDisk is empty or not an
        /// existing file. The name is always a newly generated GUID plus the source extension; if
        /// taken, a counter is appended, e.g. g.tif, then g1.tif, then g2.tif.
        /// </summary>
        public string AddSampleImage(string prefix, string pathOnDisk)
        {
            prefix = Guid.NewGuid().ToString();
            if (String.IsNullOrEmpty(pathOnDisk))
                return null;
            if (!File.Exists(pathOnDisk))
                return null;
            var extension = Path.GetExtension(pathOnDisk);
            var name = prefix + extension;
            var path = Path.Combine(Project.Current.Path, "samples");
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            var newPath = Path.Combine(path, name);
            var duplicate = 1;
            while (File.Exists(newPath))
            {
                name = String.Format("{0}{1}{2}", prefix, duplicate++, extension);
                newPath = Path.Combine(Project.Current.Path, "samples", name);
            }
            // With overwrite false, File.Copy throws if a file with the chosen name appears
            // between the existence check and the copy.
            File.Copy(pathOnDisk, newPath, false);
            return newPath;
        }

        /// <summary>
        /// Enables the project's operation list and the operation named name, creating it from its
        /// plugin factory when the project has none; Refactor runs only after a new one is created.
        /// An unknown plugin name leaves the list enabled but adds nothing.
        /// </summary>
        private void AddOperation(string name)
        {
            var project = Project ?? Project.Current;
            if (project == null) return;
            project.Operations.IsEnabled = true;
            var settings = project.Operations.FirstOrDefault(s => s.Name == name);
            if (settings != null)
            {
                settings.IsEnabled = true;
            }
            else
            {
                var factory = PluginManager.GetFactory(name);
                if (factory == null) return;
                settings = factory.CreateSettings();
                // The new settings are attached to the project's operation list by setting Parent.
                settings.Parent = project.Operations;
                project.Refactor();
            }
        }

        public void AddExtractBlank()
        {
            AddOperation("ExtractBlank");
        }

        public void AddExtractFingerPrint()
        {
            AddOperation("ExtractFingerprint");
        }

        /// <summary>
        /// Instance form that uses the wizard's Project, or the open project when it is unset.
        /// </summary>
        private void AddSeparationBasedOnZone(Zone zone, IndexingDefinition parent, bool addField = true)
        {
            AddSeparationBasedOnZone(Project ?? Project.Current, zone, parent, addField);
        }

        /// <summary>
        /// The zone joins the project's ExtractData operation (made, with a Binarize image
        /// operation, when missing) and its value separates the parent's items; also the
        /// auto-learning barcode and patch-code pages.
        /// </summary>
        public static void AddSeparationBasedOnZone(Project project, Zone zone, IndexingDefinition parent, bool addField = true)
        {
            if (project == null) return;
            // The first OperationStackSettings among the operations serves as the image-processing
            // stack; one is created from the "ImageProcessing" plugin when there is none.
            OperationStackSettings imageProcessing = project.Operations.OfType<OperationStackSettings>().FirstOrDefault();

            if (imageProcessing == null)
            {
                imageProcessing = PluginManager.CreateSettings("ImageProcessing") as OperationStackSettings;
                if (imageProcessing != null)
                    imageProcessing.Parent = project.Operations;
            }
            // Without an image-processing stack, the zone and the parent are left untouched.
            if (imageProcessing == null) return;

            // Binarize is added only when no element in the stack has that name.
            if (imageProcessing.Stack.Elements.FirstOrDefault(element => element.Settings.Name == "Binarize") == null)
            {
                imageProcessing.Stack.Add("Binarize", true);
            }

            ExtractSettings extractData = project.Operations.OfType<ExtractSettings>().FirstOrDefault();
            if (extractData == null)
            {
                extractData = PluginManager.CreateSettings("ExtractData") as ExtractSettings;
                if (extractData != null)
                    extractData.Parent = project.Operations;
            }
            if (extractData != null)
            {
                // The zone moves into the ExtractData zones when it has no parent or is still
                // temporary; a permanent zone with a parent keeps it.
                if (zone.Parent == null || zone.IsTemporary)
                {
                    zone.Parent = extractData.Zones;
                }
            }
            // A temporary zone gets a generated name within its parent and stops being the
            // selection's temporary zone, so the name used below is its final one.
            if (zone.IsTemporary)
            {
                zone.GenerateName("Zone", zone.Parent);
                zone.IsTemporary = false;
                Selection.Instance.CurrentTemporaryZone = null;
            }
            // For a zone named Zone1, the parent's condition becomes
            // "!IsNullOrEmpty(Image.Zone1)", replacing any earlier one, and the new field, also
            // named Zone1, gets the formula "Image.Zone1".
            var condition = new BooleanExpression("!IsNullOrEmpty(Image." + zone.DisplayName + ")");
            FieldDescriptor field = null;
            if (addField)
            {
                field = new FieldDescriptor(zone.DisplayName, null) { DisplayName = zone.DisplayName };
                field.Formula = new StringExpression("Image." + zone.DisplayName);
            }
            // With a null parent the zone is still registered but no condition is set and no field
            // is attached.
            if (parent != null)
            {
                parent.Condition = condition;
                if (field != null)
                    field.Parent = parent.Fields;
            }
            project.Refactor();
        }

        #endregion

        #region Finishing
        /// <summary>
        /// Applies the finished wizard to the project according to Flow: each branch attaches the
        /// wizard's new or edited objects to the right project collection by setting Parent,
        /// expands and selects them in the designer tree when FromDesigner is true, and records an
        /// achievement for first-time additions.
        /// </summary>
        private void onFinish()
        {
            if (Flow == WizardFlow.autoLearning)
            {
                // Auto-learning calls Validate only on pages up to and including Step and returns
                // before the Refactor at the end.
                for (int i = 0; i < Pages.Count && i < Step + 1; i++)
                {
                    Pages[i].Validate();
                }
                return;
            }

            // Every page is validated, in order, before the flow's changes are applied.
            foreach (var page in Pages)
                page.Validate();

            // The sample image is copied into the project and added to its image list when a
            // source file exists.
            if (Flow == WizardFlow.addImage)
            {
                var path = AddSampleImage();
                if (path != null)
                {
                    Project.Current.Images.AddImage(path);
                }
                if (FromDesigner)
                {
                    DesignerHelper.ProjectTree.Tree.ExpandItem(Project.Current.Images);
                }
            }
            // Same copy for a page type, added to that page type's current images.
            if (Flow == WizardFlow.addImageToPage)
            {
                var path = AddSampleImage();
                if (path != null)
                {
                    PageDefinition.CurrentImages.AddImage(path);
                }
                if (FromDesigner)
                {
                    DesignerHelper.ProjectTree.Tree.ExpandItem(Project.Current.Pages);
                    DesignerHelper.ProjectTree.Tree.ExpandItem(PageDefinition);
                    DesignerHelper.ProjectTree.Tree.SelectItem(PageDefinition.CurrentImages);
                }
            }
            if (Flow == WizardFlow.addImageToBatch)
            {
                var path = AddSampleImage();
                if (path != null)
                {
                    BatchDefinition.CurrentImages.AddImage(path);
                }
                if (FromDesigner)
                {
                    DesignerHelper.ProjectTree.Tree.ExpandItem(Project.Current.Batches);
                    DesignerHelper.ProjectTree.Tree.ExpandItem(BatchDefinition);
                    DesignerHelper.ProjectTree.Tree.SelectItem(BatchDefinition.CurrentImages);
                }
            }
            if (Flow == WizardFlow.addImageToDocument)
            {
                var path = AddSampleImage();
                if (path != null)
                {
                    DocumentDefinition.CurrentImages.AddImage(path);
                }
                if (FromDesigner)
                {
                    DesignerHelper.ProjectTree.Tree.ExpandItem(Project.Current.Documents);
                    DesignerHelper.ProjectTree.Tree.ExpandItem(DocumentDefinition);
                    DesignerHelper.ProjectTree.Tree.SelectItem(DocumentDefinition.CurrentImages);
                }
            }
            // Condition replaces the page type's condition only when one was set; the page type
            // then joins the chosen collection or the project's pages.
            if (Flow == WizardFlow.addPageType)
            {
                if (Condition != null)
                    PageDefinition.Condition = Condition;
                var parent = (IHierarchicalData)pageDefinitionCollection ?? Project.Current.Pages;
                PageDefinition.Parent = parent;
                if (FromDesigner)
                {
                    DesignerHelper.ProjectTree.Tree.ExpandItem(parent);
                    DesignerHelper.ProjectTree.Tree.SelectItem(PageDefinition);
                }
                // A page type with fingerprints enabled resets the project's fingerprint data.
                if (Project.Current != null && PageDefinition.EnableFingerPrint) Project.Current.ResetFingerPrint();
                UserSettings.Current.Achieve("AchievementFirstPageType");
            }
            // The new batch type receives a copy of the sample image when available, the naming
            // and condition collected by the wizard (either may be null), and then joins the
            // project's batches.
            if (Flow == WizardFlow.addBatchType)
            {
                var path = AddSampleImage(BatchDefinition.DisplayName);
                if (path != null)
                {
                    BatchDefinition.CurrentImages.AddImage(path);
                }
                BatchDefinition.IndexingType.Naming = Naming;
                BatchDefinition.Condition = Condition;
                BatchDefinition.Parent = Project.Current.Batches;
                if (FromDesigner)
                {
                    DesignerHelper.ProjectTree.Tree.ExpandItem(Project.Current.Batches);
                    DesignerHelper.ProjectTree.Tree.SelectItem(BatchDefinition);
                }
                UserSettings.Current.Achieve("AchievementFirstBatchType");
            }
            // Needs both the batch type found by the zone constructor and a zone; otherwise this
            // flow changes nothing.
            if (Flow == WizardFlow.addBatchSeparationBasedOnZone && selectedBatchDefinition != null && Zone != null)
            {
                AddSeparationBasedOnZone(Zone, selectedBatchDefinition);
            }
            // Same steps as the batch-type branch, for a new document type.
            if (Flow == WizardFlow.addDocumentType)
            {
                var path = AddSampleImage(DocumentDefinition.DisplayName);
                if (path != null)
                {
                    DocumentDefinition.CurrentImages.AddImage(path);
                }
                DocumentDefinition.IndexingType.Naming = Naming;
                DocumentDefinition.Condition = Condition;
                DocumentDefinition.Parent = Project.Current.Documents;
                if (FromDesigner)
                {
                    DesignerHelper.ProjectTree.Tree.ExpandItem(Project.Current.Documents);
                    DesignerHelper.ProjectTree.Tree.SelectItem(DocumentDefinition);
                }
                UserSettings.Current.Achieve("AchievementFirstDocumentType");
            }
            if (Flow == WizardFlow.addDocumentSeparationBasedOnZone && selectedDocumentDefinition != null && Zone != null)
            {
                AddSeparationBasedOnZone(Zone, selectedDocumentDefinition);
            }
            // OutputType joins the project's output types, and OutputDestination is added to it
            // only when one was chosen.
            if (Flow == WizardFlow.addOutputType)
            {
                this.OutputType.Parent = Project.Current.OutputTypes;
                if (OutputType != null && OutputDestination != null)
                {
                    OutputType.AddDestination(OutputDestination);
                }
                if (FromDesigner)
                {
                    DesignerHelper.ProjectTree.Tree.ExpandItem(Project.Current.OutputTypes);
                    DesignerHelper.ProjectTree.Tree.SelectItem(OutputType);
                }
                UserSettings.Current.Achieve("AchievementFirstOutputType");
            }
            // Adds the chosen destination; for a destination named "ConnectorDrareNo", the open
            // project's data sources are also updated.
            if (Flow == WizardFlow.addOutputTypeDestination && OutputType != null && OutputDestination != null)
            {
                OutputType.AddDestination(OutputDestination);
                if (OutputDestination.Name == "ConnectorDrareNo" && Project.Current != null)
                {
                    Project.Current.UpdateDataSources(true);
                }
            }
            // All data-source flows refresh the project's data context; for the edit flow Parent
            // is left unchanged.
            if (Flow == WizardFlow.addDataSourceList || Flow == WizardFlow.addDataSourceOdbc || Flow == WizardFlow.addDataSourceExcel || Flow == WizardFlow.addDataSourceFolders || Flow == WizardFlow.addDataSourceDrareNo || Flow == WizardFlow.editDataSourceDrareNo || Flow == WizardFlow.addDataSourceType) 
            {
                if (Flow != WizardFlow.editDataSourceDrareNo)  //Extra guard
                    DataSourceType.Parent = Project.Current.DataSourceTypes;
                Project.Current.UpdateDataContext();
                if (FromDesigner)
                {
                    DesignerHelper.ProjectTree.Tree.ExpandItem(Project.Current.DataSourceTypes);
                    DesignerHelper.ProjectTree.Tree.SelectItem(DataSourceType);
                }
                UserSettings.Current.Achieve("AchievementFirstDataSource");
            }
            // Every flow except auto-learning ends with a project Refactor when a project is open.
            if (Project.Current != null)
                Project.Current.Refactor();
        }

        #endregion

        private static void Close()
        {

        }

        /// <summary>
        /// Back is offered on every page after the first.
        /// </summary>
        public bool CanBack()
        {
            return Step > 0;
        }

        /// <summary>
        /// For auto-learning and the batch and document naming flows, Next is allowed on every page
        /// but the last, whatever its validity. In other flows the last page decides with its own
        /// CanNext and earlier pages need IsValid. False once Step is past the end.
        /// </summary>
        public bool CanNext()
        {
            if (Step > Pages.Count - 1)
                return false;
            if (Flow == WizardFlow.autoLearning || Flow == WizardFlow.addBatchNaming || Flow == WizardFlow.addDocumentNaming)
                return Step < Pages.Count - 1;
            if (Step >= Pages.Count - 1)
                return Pages[Step].CanNext();
            else
                return Pages[Step].IsValid();
        }

        /// <summary>
        /// Finishing needs the current page to allow it and every page, visited or not, to be
        /// valid; e.g. on page 2 of 5, an invalid page 4 blocks it.
        /// </summary>
        public bool CanFinish()
        {
            if (Step > Pages.Count - 1)
                return false;
            if (!Pages[Step].CanFinish())
                return false;
            return Pages.All(page => page.IsValid());
        }

        /// <summary>
        /// Cancel is always offered.
        /// </summary>
        public bool CanCancel()
        {
            return true;
        }

        #region SummaryItems

        /// <summary>
        /// First item whose Code equals code ignoring case, or null; each item checked must have a
        /// non-null Code.
        /// </summary>
        public WizardControlSummaryItem FindSummaryItem(string code)
        {
            return Summary.FirstOrDefault(summaryItem => summaryItem.Code.Equals(code, StringComparison.InvariantCultureIgnoreCase));
        }
        /// <summary>
        /// Adds value to the matching item's values; an unknown code is ignored, not created.
        /// </summary>
        public void AddSummaryItem(string code, string value)
        {
            if(FindSummaryItem(code)!=null)
                FindSummaryItem(code).Values.Add(value);
        }
        #endregion

        /// <summary>
        /// Called while the wizard runs; this and the Select and Add methods below each insert one
        /// page right after the current one.
        /// </summary>
        public void AddOperationTarget()
        {
            InsertPage(new AddOperationTargetPageControl(this), "WizardAddOperationTarget");
        }

        /// <summary>
        /// Builds one BooleanExpression from the text and stores it as both Condition and
        /// ExpressionBase, so onFinish and Show see the same object.
        /// </summary>
        public void SetCondition(string condition)
        {
            ExpressionBase = Condition = new BooleanExpression(condition);
        }

        public void SelectPageType()
        {
            InsertPage(new SelectPageControl(this), "WizardSelectPage");
        }

        public void SelectBatchType()
        {
            InsertPage(new SelectBatchControl(this), "WizardSelectBatch");
        }

        public void SelectDocumentType()
        {
            InsertPage(new SelectDocumentControl(this), "WizardSelectDocument");
        }

        public Settings Settings { get; set; }
        public Zone Zone { get; set; }
        public Node Node { get; set; }
        public IHierarchicalData Data { get; set; }
        /// <summary>
        /// Inserts the zone properties page, preceded in call order by a text-finder page for
        /// text-finder zones. Both go to Step + 1, so properties end up first: at step 2 the
        /// text-finder page is inserted at 3, then properties at 3, pushing text finder to 4. Zone
        /// must be set.
        /// </summary>
        public void AddZoneProperties(bool create)
        {
            if(Zone.IsTextFinder)
            {
                AddTextFinderPage();
            }
            if (_zoneProperties == null)
            {
                _zoneProperties = new ZoneProperties(Zone, create);
            }
            else
            {
                // The shared control may still be the content of an earlier page host; a WPF
                // element can have only one logical parent, so it is detached before reuse.
                var host = _zoneProperties.Parent as ContentControl;
                if (host != null)
                    host.Content = null;
                _zoneProperties.Set(Zone, create);
            }
            InsertPage(_zoneProperties, "WizardAddZoneProperties");
        }
        public void AddTextFinderPage()
        {
            InsertPage(new TextFinderProperties(Zone), "TextFinder");
        }

        public void AddSeparationBasedOnPageType(bool deleteSeparator)
        {
            InsertPage(new AddSeparationBasedOnPageTypeControl(this, deleteSeparator), "WizardAddSeparationBasedOnPageType");
        }

        public void AddSeparationBasedOnExtractData(bool deleteSeparator)
        {
            InsertPage(new AddSeparationBasedOnExtractDataControl(this, deleteSeparator), "WizardAddSeparationBasedOnExtractData");
        }

        public void AddIdentificationBasedOnExtractData()
        {
            InsertPage(new AddIdentificationBasedOnExtractDataControl(this), "WizardAddPageTypeCondition");
        }
        public void AddOutputTypeCondition()
        {
            InsertPage(new AddOutputTypeConditionControl(this), "WizardAddOutputTypeCondition");
        }

        /// <summary>
        /// Inserts the settings pages of an input type and makes it the InputType property. With
        /// increment true the current list is saved in oldPages, pages go after the current step
        /// and the settings get the "reset" option; with false they go from the current step
        /// itself.
        /// </summary>
        public void AddInputTypeSettings(InputType inputType, bool increment = true)
        {
            int index = Step;
            if (increment)
            {
                this.oldPages.Clear();
                foreach (var wizardPage in Pages)
                {
                    this.oldPages.Add(wizardPage);
                }
                index++;
                inputType.Settings.SetOption("reset", "true");
            }
            InputType = inputType;
            // The file and scanner checks use Plugin, the others DisplayName; all are separate
            // ifs, so a type matching several gets all their pages in this order.
            if (inputType.Plugin.Equals("InputFile", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(inputType.Settings.CreateUserInterface("InputFileWizardControl") as WizardPageControl, "WizardInputFile"));
            }
            if (inputType.Plugin.StartsWith("InputScan", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(inputType.Settings.CreateUserInterface("ScannerOptionsMiniControl") as WizardPageControl, "WizardInputScan"));
            }
            if (inputType.DisplayName.Equals("Box", StringComparison.InvariantCultureIgnoreCase) ||
                inputType.DisplayName.Equals("Box.Net", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(inputType.Settings.CreateUserInterface("FolderSelection") as WizardPageControl, "WizardSelectFolder"));
            }
            if (inputType.DisplayName.Equals("DropBox", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(inputType.Settings.CreateUserInterface("FolderSelection") as WizardPageControl, "WizardSelectFolder"));
            }
            if (inputType.DisplayName.Equals("EvvaTro", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(inputType.Settings.CreateUserInterface("ConnectToEvvaTro") as WizardPageControl, "WizardSelectFolder"));
            }
            if (inputType.DisplayName.Equals("IRISDocumentServer", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(inputType.Settings.CreateUserInterface("ConnectToIRISDocumentServer") as WizardPageControl, "WizardConnectTo"));
            }
            if (inputType.DisplayName.Equals("GoogleDocs", StringComparison.InvariantCultureIgnoreCase) ||
                inputType.DisplayName.Equals("GoogleDrive", StringComparison.InvariantCultureIgnoreCase) ||
                inputType.DisplayName.Equals("Google Drive", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(inputType.Settings.CreateUserInterface("FolderSelection") as WizardPageControl, "WizardSelectFolder"));
            }
            if (inputType.DisplayName.Equals("OneDrive", StringComparison.InvariantCultureIgnoreCase) ||
                inputType.DisplayName.Equals("SkyDrive", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(inputType.Settings.CreateUserInterface("FolderSelection") as WizardPageControl, "WizardSelectFolder"));
            }
            // The last check inserts four pages in a row, from connection through folder to
            // content type, each from a different user interface of the same settings.
            if (inputType.DisplayName.Equals("SharePoint", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(inputType.Settings.CreateUserInterface("ConnectToSharePoint") as WizardPageControl, "WizardConnectToSharePoint"));
                Pages.Insert(index++, new WizardPage(inputType.Settings.CreateUserInterface("DatabaseSelection") as WizardPageControl, "WizardSelectLibrary"));
                Pages.Insert(index++, new WizardPage(inputType.Settings.CreateUserInterface("FolderSelection") as WizardPageControl, "WizardSelectFolder"));
                Pages.Insert(index++, new WizardPage(inputType.Settings.CreateUserInterface("InputObjectTypeSelection") as WizardPageControl, "WizardSelectContentType"));
            }
            // Refresh renumbers the pages after the inserts.
            Refresh();
        }

        /// <summary>
        /// Inserts the pages for an output destination and makes it OutputDestination; with create
        /// true its settings first get the "reset" option.
        /// </summary>
        public void AddOutputTypeDestination(OutputDestination destination, bool createProject, bool create)
        {
            if (create)
            {
                destination.Settings.SetOption("reset", "true");
            }
            OutputDestination = destination;
            // Pages go right after the current page, or from index 0 when the list is empty, as in
            // the destination constructor.
            int index = Pages.Count > 0 ? Step + 1 : 0;
            // During project creation the current list is saved so a failed load can restore it,
            // and the field-mapping pages below are left out.
            if (createProject)
            {
                oldPages.Clear();
                foreach (var wizardPage in Pages)
                {
                    oldPages.Add(wizardPage);
                }
            }
            // The checks form one else-if chain, so exactly one branch runs; every check ignores
            // case except the "DrareNo" one.
            var name = destination.DisplayName;
            if (name.Equals("Box", StringComparison.InvariantCultureIgnoreCase) ||
                name.Equals("Box.Net", StringComparison.InvariantCultureIgnoreCase))
            {
                // The connect page appears only when SystemVariables.ShowDestinationsInNavigation
                // is true; the folder page is always added.
                if (SystemVariables.ShowDestinationsInNavigation) { Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ConnectToCloud") as WizardPageControl, "WizardConnectToCloud")); }
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("FolderSelection") as WizardPageControl, "WizardSelectFolder"));
            }
            else if (name.Equals("DropBox", StringComparison.InvariantCultureIgnoreCase))
            {
                if (SystemVariables.ShowDestinationsInNavigation) { Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ConnectToCloud") as WizardPageControl, "WizardConnectToCloud")); }
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("FolderSelection") as WizardPageControl, "WizardSelectFolder"));
            }
            else if (name.Equals("Evernote", StringComparison.InvariantCultureIgnoreCase))
            {
                if (SystemVariables.ShowDestinationsInNavigation) { Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ConnectToCloud") as WizardPageControl, "WizardConnectToCloud")); }
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("FolderSelection") as WizardPageControl, "WizardSelectFolder"));
            }
            else if (name.Equals("EvvaTro", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ConnectToEvvaTro") as WizardPageControl, "WizardSelectFolder"));
            }
            else if (name.Equals("IRISDocumentServer", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ConnectToIRISDocumentServer") as WizardPageControl, "WizardConnectTo"));
            }
            else if (name.Equals("GoogleDocs", StringComparison.InvariantCultureIgnoreCase) ||
                name.Equals("GoogleDrive", StringComparison.InvariantCultureIgnoreCase) ||
                name.Equals("Google Drive", StringComparison.InvariantCultureIgnoreCase))
            {
                if (SystemVariables.ShowDestinationsInNavigation) { Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ConnectToCloud") as WizardPageControl, "WizardConnectToCloud")); }
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("FolderSelection") as WizardPageControl, "WizardSelectFolder"));
            }
            else if (name.Equals("OneDrive", StringComparison.InvariantCultureIgnoreCase) ||
                name.Equals("SkyDrive", StringComparison.InvariantCultureIgnoreCase))
            {
                if (SystemVariables.ShowDestinationsInNavigation) { Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ConnectToCloud") as WizardPageControl, "WizardConnectToCloud")); }
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("FolderSelection") as WizardPageControl, "WizardSelectFolder"));
            }
            else if (name.Equals("Therefore", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ConnectToTherefore") as WizardPageControl, "WizardConnectTo"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ObjectTypeSelection") as WizardPageControl, "WizardSelectCategory"));
                if (!createProject)
                    Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("FieldsSelection") as WizardPageControl, "WizardFieldsMapping"));
            }
            else if (name.Equals("SharePoint", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ConnectToSharePoint") as WizardPageControl, "WizardConnectToSharePoint"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("DatabaseSelection") as WizardPageControl, "WizardSelectLibrary"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("FolderSelection") as WizardPageControl, "WizardSelectFolder"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ObjectTypeSelection") as WizardPageControl, "WizardSelectContentType"));
                if (!createProject)
                    Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("FieldsSelection") as WizardPageControl, "WizardFieldsMapping"));
            }
            else if (name.Equals("FileNet", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ConnectToFileNet") as WizardPageControl, "WizardConnectToSharePoint"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("DatabaseSelection") as WizardPageControl, "WizardSelectLibrary"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("FolderSelection") as WizardPageControl, "WizardSelectFolder"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ObjectTypeSelection") as WizardPageControl, "WizardSelectObjectType"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ObjectClassSelection") as WizardPageControl, "WizardSelectObjectClass"));
                if (!createProject)
                    Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("FieldsSelection") as WizardPageControl, "WizardFieldsMapping"));
            }
            else if (name.Equals("TorroVan", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ConnectToTorroVan") as WizardPageControl, "WizardConnectToSharePoint"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("FolderSelection") as WizardPageControl, "WizardSelectFolder"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ObjectTypeSelection") as WizardPageControl, "WizardSelectObjectType"));
                if (!createProject)
                    Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("FieldsSelection") as WizardPageControl, "WizardFieldsMapping"));
            }
            else if (name.Equals("LanvaLio", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ConnectToTorroVan") as WizardPageControl, "WizardConnectToSharePoint"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("FolderSelection") as WizardPageControl, "WizardSelectFolder"));
            }
            else if (name.Equals("CMIS", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ConnectToCMIS") as WizardPageControl, "WizardConnectToSharePoint"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("DatabaseSelection") as WizardPageControl, "WizardSelectLibrary"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("FolderSelection") as WizardPageControl, "WizardSelectFolder"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ObjectTypeSelection") as WizardPageControl, "WizardSelectObjectType"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ObjectClassSelection") as WizardPageControl, "WizardSelectObjectClass"));
                if (!createProject)
                    Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("FieldsSelection") as WizardPageControl, "WizardFieldsMapping"));
            }
            else if (name.Equals("M-Files", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ConnectToMFiles") as WizardPageControl, "WizardConnectToSharePoint"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("DatabaseSelection") as WizardPageControl, "WizardSelectVault"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ObjectTypeSelection") as WizardPageControl, "WizardSelectObjectType"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ObjectClassSelection") as WizardPageControl, "WizardSelectObjectClass"));
                if (!createProject)
                    Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("FieldsSelection") as WizardPageControl, "WizardFieldsMapping"));
            }
            else if (name.Equals("FTP", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ConnectToFTP") as WizardPageControl, "WizardConnectToSharePoint"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("FolderSelection") as WizardPageControl, "WizardSelectFolder"));
            }
            else if (name.Equals("FTPS", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ConnectToFTPS") as WizardPageControl, "WizardConnectToSharePoint"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("FolderSelection") as WizardPageControl, "WizardSelectFolder"));
            }
            else if (name.Equals("SFTP", StringComparison.InvariantCultureIgnoreCase))
            {
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("ConnectToSFTP") as WizardPageControl, "WizardConnectToSharePoint"));
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("FolderSelection") as WizardPageControl, "WizardSelectFolder"));
            }
            else if (name.Equals("DrareNo")) 
            {

            }
            else
            {
                // Any other destination gets one page from its "Template" user interface; only the
                // title key depends on the name: folder, printer and eMail have their own keys,
                // the rest use "WizardConnectTo".
                string wizard = "WizardConnectTo";
                if (name.Equals("folder", StringComparison.InvariantCultureIgnoreCase)) { wizard = "WizardSelectFolder"; }
                else if (name.Equals("printer", StringComparison.InvariantCultureIgnoreCase)) { wizard = "WizardSelectPrinter"; }
                else if (name.Equals("eMail", StringComparison.InvariantCultureIgnoreCase)) { wizard = "WizardSelectRecipient"; }
                Pages.Insert(index++, new WizardPage(destination.Settings.CreateUserInterface("Template") as WizardPageControl, wizard));
            }
            Refresh();
        }
        /// <summary>
        /// Inserts three data-source pages after the current one, or from index 0 when the list is
        /// empty, then renumbers.
        /// </summary>
        public void AddDataSource(DataSourceType dataSourceType)
        {
            int index = Pages.Count > 0 ? Step + 1 : 0;
            Pages.Insert(index++, new WizardPage(dataSourceType.Settings.CreateUserInterface("ConnectToMFiles") as WizardPageControl, "WizardConnectToSharePoint"));
            Pages.Insert(index++, new WizardPage(dataSourceType.Settings.CreateUserInterface("DatabaseSelection") as WizardPageControl, "WizardSelectVault"));
            Pages.Insert(index++, new WizardPage(dataSourceType.Settings.CreateUserInterface("DataSourceSelection") as WizardPageControl, "WizardAddDataSourceTypeMFiles"));
            Refresh();
        }

        /// <summary>
        /// Inserts one generic expression page for each non-null term, right after the current
        /// page, term1 first.
        /// </summary>
        public void AddExpression(ExpressionBase term1, ExpressionBase term2, string type)
        {
            int index = Step + 1;
            if (term1 != null)
            {
                Pages.Insert(index++, new WizardPage(new AddExpressionControl(this, term1, type), "WizardCreateProject"));
            }
            if (term2 != null)
            {
                Pages.Insert(index++, new WizardPage(new AddExpressionControl(this, term2, type), "WizardCreateProject"));
            }
            Refresh();
        }
        /// <summary>
        /// Gives each parameter of the variable's function a fresh expression of its declared type
        /// and one page after the current page, in parameter order.
        /// </summary>
        public void AddExpression(Variable variable)
        {
            int index = Step + 1;

            for (int i = 0; i < variable.Function.Parameters.Count; i++)
            {
                ExpressionBase argument = null;
                string type = variable.Function.Parameters[i].Type;
                // A parameter type other than the four listed leaves argument null, which is still
                // stored and still gets a page.
                if (type.Equals("Boolean", StringComparison.InvariantCultureIgnoreCase))
                {
                    argument = new BooleanExpression();
                }
                else if (type.Equals("Integer", StringComparison.InvariantCultureIgnoreCase))
                {
                    argument = new IntegerExpression();
                }
                else if (type.Equals("Double", StringComparison.InvariantCultureIgnoreCase))
                {
                    argument = new DoubleExpression();
                }
                else if (type.Equals("String", StringComparison.InvariantCultureIgnoreCase))
                {
                    argument = new StringExpression();
                }

                // Existing slots are replaced and missing ones appended; slots beyond the
                // parameter count stay. E.g. parameters "String" and "Integer" with one stored
                // expression: slot 0 becomes a StringExpression and an IntegerExpression is
                // appended.
                if (i < variable.Expressions.Count)
                {
                    variable.Expressions[i] = argument;
                }
                else
                {
                    variable.Expressions.Add(argument);
                }

                Pages.Insert(index++, new WizardPage(new AddExpressionControl(this, argument, type), "WizardCreateProject"));
            }
            Refresh();
        }

        /// <summary>
        /// Jumps to the clicked page in the step list when AllowGoto is set. Forward jumps need
        /// every page from the current one up to the target to be valid, e.g. going from step 1 to
        /// 4 checks pages 1, 2 and 3; backward jumps are always allowed.
        /// </summary>
        private void btnStep_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!AllowGoto)
                return;
            var listViewItem = Helper.FindAncestor<System.Windows.Controls.ListViewItem>(sender);
            if (listViewItem == null) return;
            // The list item's DataContext is the WizardPage it shows; a page no longer in Pages
            // gives -1 and is ignored.
            var page = (WizardPage)listViewItem.DataContext;
            var newStep = Pages.IndexOf(page);
            if (newStep > -1)
            {
                for (var i = Step; i < newStep; i++)
                {
                    if (!Pages[i].IsValid()) return;
                }
                Step = newStep;
            }
        }

        #region async state classes

        /// <summary>
        /// Carries the delegate and the controller through IAsyncResult.AsyncState, so the callback
        /// can call EndInvoke on the same delegate and report back.
        /// </summary>
        private class LoadAsyncState
        {
            public LoadAsyncDelegate dlgt;
            public AsyncController controller;
        }
        /// <summary>
        /// Same role as LoadAsyncState for the save started by OnNext.
        /// </summary>
        private class SaveAsyncState
        {
            public SaveAsyncDelegate dlgt;
            public AsyncController controller;
        }

        /// <summary>
        /// Same role for the finishing save started by OnFinish.
        /// </summary>
        private class FinishAsyncState
        {
            public FinishAsyncDelegate dlgt;
            public AsyncController controller;
        }

        #endregion

        /// <summary>
        /// Signature of finishAsyncDelegate, run on the worker thread through BeginInvoke.
        /// </summary>
        private delegate bool FinishAsyncDelegate();
    }
}
