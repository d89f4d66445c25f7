/*
 * Holds a capture project's settings and turns them into executable data-flow trees. The three
 * flow collections in `flows` are filled by the public constructor and seeded lazily by
 * `Scanning`, `Exportation` and `PostScanning`, and `ClearFlows` frees them again. `SetFilePath`
 * pushes directory changes down to input types, pages, documents, batches and operations. The
 * `GenerateDataFlow` overloads build nested `DataFlow` objects from page definitions, output types
 * and image operations. Steps are expressed as plugin settings (SetVariable, Delete, Separation,
 * format and destination plugins), and invalid condition expressions found on the way are
 * collected in `errors`.
 */
#region Includes

using IPSxCore;
using IPSxCore.Expression;
using DraneTia;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using WPFLocalizeExtension.Engine;
using IPSx.Api;
using RenvaVel;
#endregion

namespace SydaDor
{
    public partial class Project : HierarchicalData, IContext, INotifyPropertyChanged
    {
        private string _icon = "cube_green";
        private int _speedometerLocation = 2;
        private int _speedometerSize = 2;

		public List<CsEventHandler> EventHandlers { get; private set; } = new List<CsEventHandler>();

		#region Private Fields

		/// <summary>
		/// Public and writable; its default is the document log level.
		/// </summary>
		public LogLevel LogLevel = LogLevel.Document;

		/// <summary>
		/// `GenerateDataFlow` appends to this when a page or output condition has an error. It is
		/// exposed read-only through `Errors`, and nothing here clears it.
		/// </summary>
		public ObservableCollection<CompilationError> errors = new ObservableCollection<CompilationError>();
		/// <summary>
		/// One collection per category, indexed the way `Scanning` (0), `Exportation` (1) and
		/// `PostScanning` (2) use it. The slots stay null until the public constructor fills them,
		/// which is why `ClearFlows(int)` checks for null.
		/// </summary>
		private readonly DataFlowCollection[] flows = new DataFlowCollection[3];

        /// <summary>
        /// Predefined system variables; each is built from its dotted name, the group that prefixes
        /// that name, and a further key string.
        /// </summary>
        private BooleanVariable pageIsBlank = new BooleanVariable("Page.IsBlank", "Page", "VariablePageIsBlank");
        private BooleanVariable imageIsBlank = new BooleanVariable("Image.IsBlank", "Image", "VariableImageIsBlank");
        private StringVariable imageFingerPrint = new StringVariable("Image.Fingerprint", "Image", "VariableImageFingerPrint");
        private BooleanVariable documentIsExported = new BooleanVariable("Document.IsExported", "Document", "VariableDocumentIsExported");
        private IntegerVariable documentCounter = new IntegerVariable("Document.Counter", "Document", "VariableDocumentCounter");
        private StringVariable documentGuid = new StringVariable("Document.GUID", "Document", "VariableDocumentGuid");
        private Dictionary<string, int> documentCounters = new Dictionary<string, int>();
        private int documentCounterValue = -1;
        private bool isResetDocumentCounterOnNewBatch = true;
        private bool isStartScanAtCreationEnabled = true;
        private BooleanVariable batchIsExported = new BooleanVariable("Batch.IsExported", "Batch", "VariableBatchIsExported");
        private IntegerVariable batchCounter = new IntegerVariable("Batch.Counter", "Batch", "VariableBatchCounter");
        private Dictionary<string, int> batchCounters = new Dictionary<string, int>();
        private int batchCounterValue = -1;
        /// <summary>
        /// User-defined variables keyed by name, kept beside the fixed system variables above.
        /// </summary>
        public Dictionary<string, Variable> CustomVariables = new Dictionary<string, IPSxCore.Expression.Variable>();
        private StringVariable invoicePurchaseOrderStatus = new StringVariable("Invoice.PurchaseOrderStatus", "Invoice", "VariableInvoicePurchaseOrderStatus");

        #endregion Private Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="Project"/> class.
        /// </summary>
        private Project()
        {
            ScanSummaryTimeout = 30; // default is 30
            InputTypes = new InputTypeCollection();
            CreationDateTime = DateTime.UtcNow;
            // The creating user comes from the current user session when the object is
            // constructed.
            CreationUser = UserData.Current.UserName;
            // Culture is only set when an interface culture exists; otherwise it keeps whatever
            // value it had.
            if (IPSxGlobal.Instance.InterfaceCulture != null)
            {
                Culture = FindByCode(IPSxGlobal.Instance.InterfaceCulture.Name);
            }
            Context = new TypesContext();
            Options = new Dictionary<string, string>();
        }

        /// <summary>
        /// Runs the private constructor first, so `CreationDateTime` is assigned twice. Page,
        /// output, script, data-source and parameter collections get this project as owner only
        /// when the matching `SystemVariables.Show*` flag is set; otherwise they receive null.
        /// </summary>
        public Project(ProjectCollection parent = null, bool isNew = true) : this()
        {
            // Each collection is created with its own index as the category, so `flows[i]` always
            // holds category i.
            for (int index = 0; index < flows.Length; index++)
            {
                flows[index] = new DataFlowCollection(index);
            }
            Parent = parent;
            Version = 7;
            Guid = System.Guid.NewGuid();
            CreationDateTime = DateTime.UtcNow;
            ModificationDateTime = DateTime.UtcNow;
            Properties = new ProjectProperties(this);
            Images = new ImageDefinitionCollection(this);
            Operations = new SettingsCollection("Operations", this) { DisplayName = LocalizeDictionary.GetString("Operations") };
            Pages = new PageDefinitionCollection(SystemVariables.ShowPages ? this : null);
            Documents = new DocumentDefinitionCollection(this);
            Batches = new BatchDefinitionCollection(this);
            OutputTypes = new OutputTypeCollection(SystemVariables.ShowOutputs ? this : null);
            ScriptTypes = new ScriptTypeCollection(SystemVariables.ShowScripts ? this : null);
            DataSourceTypes = new DataSourceTypeCollection(SystemVariables.ShowDatasources ? this : null);
            Parameters = new ProjectParametersCollection(SystemVariables.ShowParameters ? this : null);
            ImageOperations = new ImageOperations();
            Activities = new ActivityCollection();
            this.isNew = isNew;
		}

        /// <summary>
        /// Builds a complete default project and then lets `Read` overwrite it from the XML.
        /// `Parent` is assigned only after `Read`, so it is still null while reading.
        /// </summary>
        public Project(XmlReader xml, ProjectCollection parent) : this(null, true)
        {
            Read(xml, true);
            Parent = parent;
        }

        #region Paths

        /// <summary>
        /// Stores the new file path and derives `_path` as its directory. For example, "C:\a\p.xml"
        /// gives "C:\a". Children are told about the move only when an old directory existed, so
        /// the first assignment notifies nobody. Both Path and FilePath change events are raised
        /// every time.
        /// </summary>
        private void SetFilePath(string value)
        {
            string oldPath = _path;
            filePath = value;
            _path = System.IO.Path.GetDirectoryName(filePath);
            if (oldPath != null)
            {
                foreach (InputType inputType in InputTypes)
                {
                    // Input types without settings are skipped by the null-conditional call.
                    inputType.Settings?.OnProjectPathChanged(oldPath, _path);
                }
                // Only the top-level page definitions are called from here.
                foreach (PageDefinition pageDef in Pages)
                {
                    pageDef.OnProjectPathChanged(oldPath, _path);
                }
                foreach (DocumentDefinition documentDef in Documents)
                {
                    documentDef.OnProjectPathChanged(oldPath, _path);
                }
                foreach (BatchDefinition batchDef in Batches)
                {
                    batchDef.OnProjectPathChanged(oldPath, _path);
                }
                Operations.OnProjectPathChanged(oldPath, _path);
            }
            OnPropertyChanged("Path");
            OnPropertyChanged("FilePath");
        }

        /// <summary>
        /// The setter keeps the current file name and replaces only the directory. With filePath
        /// "C:\a\p.xml", setting Path to "D:\b" gives "D:\b\p.xml".
        /// </summary>
        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                SetFilePath(System.IO.Path.Combine(value, System.IO.Path.GetFileName(filePath)));
            }
        }

        public string GetProjectPath()
        {
            return Path;
        }

        /// <summary>
        /// Looks the file up relative to the project directory that `SystemVariables` reports.
        /// </summary>
        public static string GetFlowPath(string file)
        {
            return SystemVariables.FindFlow(SystemVariables.GetProjectDir(), file);
        }

        /// <summary>
        /// Null or empty input is returned unchanged. When the flow file cannot be found, the
        /// lookup's own null or empty result is returned instead of a config path.
        /// </summary>
        public static string GetConfigPath(string file)
        {
            if (string.IsNullOrEmpty(file))
            {
                return file;
            }
            string flowPath = GetFlowPath(file);
            if (!string.IsNullOrEmpty(flowPath))
            {
                return SystemVariables.FindConfig(flowPath);
            }
            return flowPath;
        }

        #endregion Paths

        #region Members

        /// <summary>
        /// Checks run in order and stop at the first failure: empty name, whitespace at either end,
        /// dots only (for example "..."), then a case-insensitive clash with an existing managed
        /// project. If the service returns null, the clash check is skipped. The result is true
        /// exactly when no message was set.
        /// </summary>
        public static bool IsValidName(string name, out string errorMessage)
        {
            errorMessage = null;
            if (string.IsNullOrEmpty(name))
            {
                errorMessage = LocalizeDictionary.GetString("ProjectNameError");
            }
            else if (char.IsWhiteSpace(name.First()) || char.IsWhiteSpace(name.Last()))
            {
                errorMessage = LocalizeDictionary.GetString("ProjectNameInvalidCharacter");
            }
            else if (string.IsNullOrEmpty(name.Replace(".", "")))
            {
                errorMessage = LocalizeDictionary.GetString("InvalidValueError");
            }
            else
            {
                List<ManagedProjectTO> managedProjectList = ManagedProjectServiceFacade.GetAllProjects();

                if (managedProjectList != null && managedProjectList.Any(m => string.Equals(m.Name, name, StringComparison.InvariantCultureIgnoreCase)))
                {
                    errorMessage = LocalizeDictionary.GetString("ProjectNameExists");
                }
            }

            return errorMessage == null;
        }

        /// <summary>
        /// Tries the prefix itself, then prefix1, prefix2 and so on. For example, if "Page" and
        /// "Page1" exist, the result is "Page2". The search covers nested pages and ignores case.
        /// </summary>
        public string GetUniquePageDefinitionName(string prefix = null)
        {
            int index = 1;
            if (prefix == null)
            {
                prefix = LocalizeDictionary.GetString("Page");
            }
            string result = prefix;
            while (FindPageDefinition(result) != null)
            {
                result = $"{prefix}{index++}";
            }
            return result;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it. Each top-level page is added followed
        /// by its direct children.
        /// </summary>
        public void GetPages(ref List<PageDefinition> pages)
        {
            foreach (PageDefinition pageDef in Pages)
            {
                GetPages(ref pages, pageDef);
            }
        }

        /// <summary>
        /// Only one level below `parent` is added; grandchildren are not visited.
        /// </summary>
        public void GetPages(ref List<PageDefinition> pages, PageDefinition parent)
        {
            pages.Add(parent);
            foreach (PageDefinition pageDef in parent.Pages)
            {
                pages.Add(pageDef);
            }
        }

        private PageDefinition FindPageDefinition(string name)
        {
            return FindPageDefinition(Pages, name);
        }

        /// <summary>
        /// Checks every sibling at one level before descending into any child collection, and
        /// returns the first case-insensitive match. Pages with a null DisplayName never match, and
        /// a null collection yields null.
        /// </summary>
        private PageDefinition FindPageDefinition(PageDefinitionCollection pages, string name)
        {
            if (pages == null)
            {
                return null;
            }

            foreach (PageDefinition pageDef in pages)
            {
                if (pageDef.DisplayName != null && pageDef.DisplayName.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return pageDef;
                }
            }

            foreach (PageDefinition pageDef in pages)
            {
                var found = FindPageDefinition(pageDef.Pages, name);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Searches only the top-level batch list, ignoring case and null names.
        /// </summary>
        private BatchDefinition FindBatchDefinition(string name)
        {
            return Batches.FirstOrDefault(batch => batch.DisplayName != null && batch.DisplayName.Equals(name, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Same numbering scheme as `GetUniquePageDefinitionName`, applied to batch names.
        /// </summary>
        public string GetUniqueBatchDefinitionName(string prefix = null)
        {
            int index = 1;
            if (prefix == null)
            {
                prefix = LocalizeDictionary.GetString("Batch");
            }
            string result = prefix;
            while (FindBatchDefinition(result) != null)
            {
                result = $"{prefix}{index++}";
            }
            return result;
        }

        private DocumentDefinition FindDocumentDefinition(string name)
        {
            return Documents.FirstOrDefault(document => document.DisplayName != null && document.DisplayName.Equals(name, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Same numbering scheme, checked against document definitions.
        /// </summary>
        public string GetUniqueDocumentDefinitionName(string prefix = null)
        {
            int index = 1;
            if (prefix == null)
            {
                prefix = LocalizeDictionary.GetString("Document");
            }
            string result = prefix;
            while (FindDocumentDefinition(result) != null)
            {
                result = $"{prefix}{index++}";
            }
            return result;
        }

        private OutputType FindOutputType(string name)
        {
            return OutputTypes.FirstOrDefault(outputType => outputType.DisplayName != null && outputType.DisplayName.Equals(name, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Same numbering scheme, checked against output type names.
        /// </summary>
        public string GetUniqueOutputTypeName(string prefix = null)
        {
            int index = 1;
            if (prefix == null)
            {
                prefix = LocalizeDictionary.GetString("Output");
            }
            string result = prefix;
            while (FindOutputType(result) != null)
            {
                result = $"{prefix}{index++}";
            }
            return result;
        }

        /// <summary>
        /// Returns false when the plugin manager yields no settings for the factory name. Otherwise
        /// the new settings are attached by setting their Parent to `Operations`, and then
        /// `Refactor` runs.
        /// </summary>
        public bool AddOperation(string factory)
        {
            Settings settings = PluginManager.CreateSettings(factory);
            if (settings == null)
            {
                return false;
            }
            settings.Parent = Operations;
            Refactor();
            return true;
        }

        #endregion Members

        #region Properties

        public bool AutoCloseScanSummary { get; set; }

        public int ScanSummaryTimeout { get; set; }

        /// <summary>
        /// Created empty in the private constructor; the setter is private, so callers can only
        /// edit its entries.
        /// </summary>
        public Dictionary<string, string> Options { get; private set; }

        public ObservableCollection<CompilationError> Errors
        {
            get
            {
                return errors;
            }
        }

        /// <summary>
        /// Exposes the backing array itself, so callers see all three slots in index order.
        /// </summary>
        public IEnumerable<DataFlowCollection> Flows
        {
            get
            {
                return flows;
            }
        }

        /// <summary>
        /// No range check: only 0 to 2 are valid, and any other value throws
        /// IndexOutOfRangeException from the array access.
        /// </summary>
        public IEnumerable<DataFlow> GetFlow(int caterory)
        {
            return flows[caterory];
        }

        /// <summary>
        /// Maps a category name to its index through `DataFlow.GetCategory`.
        /// </summary>
        public IEnumerable<DataFlow> GetFlow(string cateroryName)
        {
            return GetFlow(DataFlow.GetCategory(cateroryName));
        }

        /// <summary>
        /// True when the input source's DisplayName is "InputFile", compared without regard to
        /// case.
        /// </summary>
        public bool ScanFromFiles
        {
            get
            {
                return InputSource != null && InputSource.DisplayName.Equals("InputFile", StringComparison.InvariantCultureIgnoreCase);
            }
        }

        /// <summary>
        /// Creates the InputFile settings on first read and caches them in `_inputSource`.
        /// </summary>
        public Settings InputSource
        {
            get
            {
                return _inputSource ?? (_inputSource = PluginManager.GetFactory("InputFile").CreateSettings());
            }
        }

        /// <summary>
        /// Reading this property changes state: an empty scanning collection receives one InputFile
        /// flow with no plugins.
        /// </summary>
        public IEnumerable<DataFlow> Scanning
        {
            get
            {
                if (flows[0].Count == 0)
                {
                    DataFlow flow = new DataFlow("InputFile", false, LogLevel.Scanning);
                    flows[0].Add(flow);
                }
                return flows[0];
            }
        }

        /// <summary>
        /// Cached separately from `flows[0]`; `ClearFlows()` frees it and resets it to null.
        /// </summary>
        public ScanFlow ScanningFlow
        {
            get
            {
                if (_scanFlow == null)
                {
                    _scanFlow = new ScanFlow("InputFile", false, LogLevel.Scanning);
                }
                return _scanFlow;
            }
        }

        /// <summary>
        /// An empty post-scanning collection is seeded with one DequeueNodeProcessedFactory flow.
        /// </summary>
        public IEnumerable<DataFlow> PostScanning
        {
            get
            {
                if (flows[2].Count == 0)
                {
                    DataFlow flow = new DataFlow("DequeueNodeProcessedFactory", false, LogLevel.Scanning);
                    flows[2].Add(flow);
                }
                return flows[2];
            }
        }

        /// <summary>
        /// Unlike the scanning seed, the export seed is given an OutputImageFile plugin before it
        /// is stored.
        /// </summary>
        public IEnumerable<DataFlow> Exportation
        {
            get
            {
                if (flows[1].Count == 0)
                {
                    DataFlow flow = new DataFlow("OutputImageFile", false, LogLevel.Scanning);
                    flow.AddPlugin("OutputImageFile");
                    flows[1].Add(flow);
                }
                return flows[1];
            }
        }

        /// <summary>
        /// Each flow is freed before the collection is emptied; a null slot is skipped.
        /// </summary>
        public void ClearFlows(int index)
        {
            DataFlowCollection dfc = flows[index];
            if (dfc == null)
            {
                return;
            }
            foreach (DataFlow df in dfc)
            {
                df.Free(true);
            }
            dfc.Clear();
        }

        /// <summary>
        /// Clears every category and also drops the cached scan flow.
        /// </summary>
        public void ClearFlows()
        {
            for (int index = 0; index < flows.Length; index++)
            {
                ClearFlows(index);
            }
            _scanFlow?.Free(true);
            _scanFlow = null;
        }

        #endregion Properties

        #region Metodos Privados para Generar el DataFlow

        /// <summary>
        /// Returns false and adds nothing for a disabled operation. It also rejects
        /// InvoiceRecognition without an invoice feature and ExtractFingerprint without the
        /// fingerprint feature, matching those names regardless of case.
        /// </summary>
        private bool addOperation(DataFlow parent, Settings operation)
        {
            if (!operation.IsEnabled)
            {
                return false;
            }

            if (operation.Name.Equals("InvoiceRecognition", StringComparison.InvariantCultureIgnoreCase))
            {
                if (!Feature.HasAnyInvoice())
                {
                    return false;
                }
            }
            else if (operation.Name.Equals("ExtractFingerprint", StringComparison.InvariantCultureIgnoreCase))
            {
                if (!Feature.HasFingerprint())
                {
                    return false;
                }
            }

            parent.AddPlugin(operation);
            return true;
        }

        /// <summary>
        /// Nothing is added when the collection is disabled or has no enabled entry. Otherwise the
        /// entries go into a nested "operations" sub-flow, which is attached even if `addOperation`
        /// rejects every item.
        /// </summary>
        private void addOperations(DataFlow parent, SettingsCollection operations)
        {
            if (!operations.IsEnabled || !operations.HasEnabled)
            {
                return;
            }
            DataFlow currentFlow = new DataFlow("operations", true, LogLevel.Document);
            foreach (Settings operation in operations)
            {
                addOperation(currentFlow, operation);
            }
            parent.AddDataFlow(currentFlow);
        }

        /// <summary>
        /// Returns null when no factory is registered under the name.
        /// </summary>
        private Settings getSettings(string name)
        {
            PluginFactory plugin = PluginManager.GetFactory(name);
            return plugin?.CreateSettings();
        }

        /// <summary>
        /// The value is an expression, so callers wrap literal text in quotes (for example
        /// "\"False\""). If the SetVariable plugin is unavailable, the step is silently left out.
        /// </summary>
        private void setVariable(DataFlow parent, string label, string value)
        {
            Settings st = getSettings("SetVariable");
            if (st == null)
            {
                return;
            }
            st.SetOption("variable", label);
            st.SetOption("expression", value);
            parent.AddPlugin(st);
        }

        /// <summary>
        /// Adds nothing without the Separation plugin or an indexing type. The kind is the type's
        /// DisplayName, the expression is set only when Naming exists, and batchSeparation is set
        /// only when true.
        /// </summary>
        private void addSeparation(DataFlow parent, IndexingType indexingType, bool batchSeparation)
        {
            Settings st = getSettings("Separation");
            if (st == null)
            {
                return;
            }

            if (indexingType == null)
            {
                return;
            }
            st.SetOption("kind", indexingType.DisplayName);
            if (indexingType.Naming != null)
            {
                st.SetOption("expression", indexingType.Naming.Expression);
            }
            if (batchSeparation)
            {
                st.SetOption("batchSeparation", "true");
            }
            parent.AddPlugin(st);
        }

        /// <summary>
        /// Adds a Delete plugin that acts on pages matching `condition`; it does nothing if the
        /// plugin is missing.
        /// </summary>
        private void addDeletePage(DataFlow parent, string condition)
        {
            Settings st = getSettings("Delete");
            if (st == null)
            {
                return;
            }
            st.SetOption("condition", condition);
            st.SetOption("page", "true");
            parent.AddPlugin(st);
        }

        /// <summary>
        /// True for any format id outside the listed set, compared with case. For example, "tif"
        /// gives true and "pdf" gives false.
        /// </summary>
        private bool imageMode(string format)
        {
            return format != "pdf" && format != "xml" && format != "txt" && format != "xps" && format != "rtf" && format != "doc" && format != "word" && format != "pdf-ihqc" && format != "pdf-image" && format != "pdf-archive" && format != "tif-multipage";
        }

        /// <summary>
        /// Delegates to the path-based overload using the project directory.
        /// </summary>
        public void GenerateDataFlow(string[] files = null)
        {
            GenerateDataFlow(Path, files);
        }

        /// <summary>
        /// Builds a standalone InputFile flow from each input type's settings, skipping those
        /// without settings. The flow is returned without being stored in `flows`.
        /// </summary>
        public DataFlow GenerateDataFlow(IEnumerable<InputType> inputTypes)
        {
            DataFlow dataFlow = new DataFlow("InputFile", false, LogLevel.Scanning);
            foreach (var inputType in inputTypes)
            {
                if (inputType.Settings != null)
                {
                    dataFlow.AddPlugin(inputType.Settings);
                }
            }
            return dataFlow;
        }

        /// <summary>
        /// Builds two nested levels. The outer flow runs only under `condition`, which defaults to
        /// no page type having been chosen yet. The inner flow carries the page's own condition,
        /// which is kept and still used even when it is flagged as an error. Children are nested
        /// inside the inner flow.
        /// </summary>
        private DataFlow GenerateDataFlow(PageDefinition page, string condition = null)
        {
            DataFlow pageFlow = new DataFlow(page.DisplayName, false, LogLevel.Scanning);
            // The default condition applies to top-level pages, so the first matching top-level
            // page sets PageTypePreview and the top-level pages after it stop matching.
            pageFlow.Condition = new BooleanExpression(condition ?? "IsNullOrEmpty(PageTypePreview)");

            DataFlow pageCondition = new DataFlow(page.DisplayName, false, LogLevel.Scanning);
            pageCondition.Condition = new BooleanExpression();
            if (!string.IsNullOrEmpty(page.Condition.Expression))
            {
                if (page.Condition.HasError)
                {
                    errors.Add(new CompilationError(page, string.Format(LocalizeDictionary.GetString("InvalidExpression0"), page.Condition.Expression)));
                }
                pageCondition.Condition.Expression = page.Condition.Expression;
            }
            pageFlow.AddDataFlow(pageCondition);

            // Both variables get "@" plus the page name, and children test PageTypePreview against
            // that. For example, a child of "Invoice" gets the condition
            // PageTypePreview=="Invoice".
            setVariable(pageCondition, "Page.Type", "@" + page.DisplayName);
            setVariable(pageCondition, "PageTypePreview", "@" + page.DisplayName);
            addOperations(pageCondition, page.Operations);
            foreach (var childPage in page.Pages)
            {
                pageCondition.AddDataFlow(GenerateDataFlow(childPage, "PageTypePreview==\"" + page.DisplayName + "\""));
            }

            return pageFlow;
        }

        /// <summary>
        /// Handles each enabled output type that has a format, appending its steps to one "output"
        /// flow in collection order. When `final` is false, only the variable resets, skip handling
        /// and operations are generated.
        /// </summary>
        private DataFlow GenerateDataFlow(OutputTypeCollection outputTypes, bool final)
        {
            DataFlow df1 = new DataFlow("output", true, LogLevel.Scanning);
            foreach (var outputType in outputTypes)
            {
                if (outputType.Format == null || !outputType.IsEnabled)
                {
                    continue;
                }
                // These SetVariable steps come first for every output type, so each one starts
                // with SkipPage false, empty output paths and cleared page and image flags.
                setVariable(df1, "SkipPage", "\"False\"");
                setVariable(df1, "Output.Name", outputType.Filename.Expression);
                setVariable(df1, "Output.Type", "\"" + outputType.DisplayName + "\"");
                setVariable(df1, "OutImagePath", "\"\"");
                setVariable(df1, "OutBatchPath", "\"\"");
                setVariable(df1, "OutDocumentPath", "\"\"");
                setVariable(df1, "Page.Flag", "\"0\"");
                setVariable(df1, "Page.Deleted", "\"False\"");
                setVariable(df1, "Image.Flag", "\"0\"");
                setVariable(df1, "Image.Deleted", "\"False\"");

                DataFlow skipFlow;
                string condition = null;
                if (!string.IsNullOrEmpty(outputType.Condition?.Expression))
                {
                    if (outputType.Condition.HasError)
                    {
                        errors.Add(new CompilationError(outputType, string.Format(LocalizeDictionary.GetString("InvalidExpression0"), outputType.Condition.Expression)));
                    }
                    condition = outputType.Condition.Expression;
                    skipFlow = new DataFlow(outputType.Format.Name, false, LogLevel.Scanning);
                    // This sub-flow runs when the output condition is false and marks the page to
                    // be skipped.
                    skipFlow.Condition = new BooleanExpression("!(" + condition + ")");
                    setVariable(skipFlow, "SkipPage", "\"True\"");
                    df1.AddDataFlow(skipFlow);
                }
                if (outputType.Operations.HasEnabled)
                {
                    // Operations reuse the output condition, so they run only for pages that were
                    // not skipped.
                    skipFlow = new DataFlow("operations", true, LogLevel.Document);
                    if (!string.IsNullOrEmpty(condition))
                    {
                        skipFlow.Condition = new BooleanExpression(condition);
                    }
                    addOperations(skipFlow, outputType.Operations);
                    df1.AddDataFlow(skipFlow);
                }
                if (final)
                {
                    // Gives a folder unique to this output type and this generation, for example
                    // TempDir\Out_<guid>. The format plugin writes there and every destination
                    // reads from it.
                    string output = SystemVariables.TempDir + "\\" + outputType.DisplayName + "_" + Guid.NewGuid();
                    skipFlow = new DataFlow("format", true, LogLevel.Document);
                    // These options are written onto the output type's own format settings, so
                    // they remain set after generation.
                    outputType.Format.Settings.SetOption("outputType", outputType.DisplayName);
                    outputType.Format.Settings.SetOption("output", output);
                    outputType.Format.Settings.SetOption("threads", Threads.ToString());
                    if (!string.IsNullOrEmpty(condition))
                    {
                        outputType.Format.Settings.Condition = new BooleanExpression(condition);
                    }
                    skipFlow.AddPlugin(outputType.Format.Settings);
                    df1.AddDataFlow(skipFlow);

                    skipFlow = new DataFlow("destinations", true, LogLevel.Document);
                    // Each destination receives the same folder, format id, filename expression
                    // and image-mode flag.
                    foreach (var destination in outputType.Destinations)
                    {
                        destination.Settings.SetOption("outputType", outputType.DisplayName);
                        destination.Settings.SetOption("formatId", outputType.Format.Id);
                        destination.Settings.SetOption("output", output);
                        destination.Settings.SetOption("filename", outputType.Filename.Expression);
                        destination.Settings.SetOption("imageMode", imageMode(outputType.Format.Id).ToString());
                        skipFlow.AddPlugin(destination.Settings);
                    }
                    df1.AddDataFlow(skipFlow);

                    // The temporary folder is removed by a delete plugin added after the
                    // destinations; if that factory is missing, no delete step is added.
                    PluginFactory del = PluginManager.GetFactory("ConnectorDeleteFile");
                    if (del != null)
                    {
                        Settings delete = del.CreateSettings();
                        delete.SetOption("folderMode", "True");
                        delete.SetOption("path", output);
                        df1.AddPlugin(delete);
                    }
                }
            }
            return df1;
        }

        /// <summary>
        /// Replaces scanning category 0 with a single InputFile flow that uses `_inputType`'s
        /// settings. It then adds ImageProcessing, Analyze, ExtractData and ExtractBlank, each with
        /// AutoLearning on and each only if its factory exists. Definition and settings are saved
        /// as scanning.flow and scanning.config under `path`.
        /// </summary>
        public void GenerateDataFlowForAutoLearning(string path)
        {
            ClearFlows(0);
            Settings settings;
            DataFlow currentFlow = new DataFlow("InputFile", false, LogLevel.Scanning);
            currentFlow.AddPlugin(_inputType.Settings);
            flows[0].Add(currentFlow);

            PluginFactory plugin = PluginManager.GetFactory("ImageProcessing");
            if (plugin != null)
            {
                settings = plugin.CreateSettings();
                settings.SetOption("AutoLearning", "True");
                currentFlow.AddPlugin(settings);
            }
            plugin = PluginManager.GetFactory("Analyze");
            if (plugin != null)
            {
                settings = plugin.CreateSettings();
                settings.SetOption("AutoLearning", "True");
                currentFlow.AddPlugin(settings);
            }
            plugin = PluginManager.GetFactory("ExtractData");
            if (plugin != null)
            {
                settings = plugin.CreateSettings();
                settings.SetOption("AutoLearning", "True");
                currentFlow.AddPlugin(settings);
            }
            plugin = PluginManager.GetFactory("ExtractBlank");
            if (plugin != null)
            {
                settings = plugin.CreateSettings();
                settings.SetOption("AutoLearning", "True");
                currentFlow.AddPlugin(settings);
            }
            currentFlow.SaveDefinition(path + @"\scanning.flow", true);
            currentFlow.SaveSettings(path + @"\scanning.config");
        }

        /// <summary>
        /// Appends the project's image operations to a stack in a fixed order: rotation, deskew,
        /// negative, binarize, despeckle, line removal, black border, punch holes, dither, then
        /// stamp. If no stack can be obtained, nothing is added.
        /// </summary>
        public void GenerateDataFlow(ref Settings operationStackSettings)
        {
            OperationStackSettings os = operationStackSettings as OperationStackSettings;
            if (os == null)
            {
                // When the caller passes no stack, a new ImageProcessing stack is created and
                // handed back through the ref parameter.
                os = PluginManager.GetFactory("ImageProcessing").CreateSettings() as OperationStackSettings;
                operationStackSettings = os;
            }
            if (os == null)
            {
                return;
            }

            if (ImageOperations.Rotation == ImageOperations.RotationEnum.Auto)
            {
                // Auto rotation is passed as 0, the same call used for explicit angles.
                os.AddRotation(0);
            }
            else if (ImageOperations.Rotation == ImageOperations.RotationEnum.Rotate90)
            {
                os.AddRotation(90);
            }
            else if (ImageOperations.Rotation == ImageOperations.RotationEnum.Rotate180)
            {
                os.AddRotation(180);
            }
            else if (ImageOperations.Rotation == ImageOperations.RotationEnum.Rotate270)
            {
                os.AddRotation(270);
            }
            if (ImageOperations.Deskew)
            {
                os.Stack.Add("Deskew", true);
            }
            if (ImageOperations.Negative)
            {
                os.Stack.Add("Negative", true);
            }
            if (ImageOperations.Binarize)
            {
                os.Stack.Add("Binarize", true);
            }
            if (ImageOperations.Despeckle)
            {
                os.Stack.Add("Despeckle", true);
            }
            // Going by the three cases, the first argument selects vertical lines and the second
            // horizontal lines.
            if (ImageOperations.LineRemoval == ImageOperations.LineRemovalEnum.Both)
            {
                os.AddLineRemoval(true, true);
            }
            else if (ImageOperations.LineRemoval == ImageOperations.LineRemovalEnum.Vertical)
            {
                os.AddLineRemoval(true, false);
            }
            else if (ImageOperations.LineRemoval == ImageOperations.LineRemovalEnum.Horizontal)
            {
                os.AddLineRemoval(false, true);
            }
            if (ImageOperations.RemoveBlackBorder)
            {
                os.Stack.Add("BlackBorderRemoval", true);
            }
            if (ImageOperations.RemovePunchHoles)
            {
                os.Stack.Add("PunchHoleRemoval", true);
            }
            if (ImageOperations.RemoveDither)
            {
                os.Stack.Add("DitherRemoval", true);
            }
            // A stamp is added only when a position other than "None" is set and at least one of
            // date or time is requested.
            if (ImageOperations.StampPosition != "None")
            {
                if (ImageOperations.StampDate || ImageOperations.StampTime)
                {
                    os.AddStamp(ImageOperations.StampPosition, ImageOperations.StampDate, ImageOperations.StampTime);
                }
            }
        }

        /// <summary>
        /// Returns a new stack holding one Stamp element with its demo option set to "1" and
        /// refactored with empty strings. The result is null when the created settings are not an
        /// OperationStackSettings.
        /// </summary>
        private OperationStackSettings CreateDemoStampSetting()
        {
            OperationStackSettings os = PluginManager.GetFactory("ImageProcessing").CreateSettings() as OperationStackSettings;
            if (os == null)
            {
                return null;
            }
            StackElement element = os.Stack.Add("Stamp", true);
            element.Settings.SetOption("demo", "1");
            element.Settings.Refactor("", "");
            return os;
        }

        #endregion Metodos Privados para Generar el DataFlow
    }
}
