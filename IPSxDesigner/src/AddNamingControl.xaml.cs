/*
 * Builds a naming expression from a base name, an optional variable, folder and file name flags,
 * date and time formats and a counter, joined by a chosen delimiter. Expression is recomputed on
 * every read, and setters and selection handlers raise its change notification so the preview
 * follows the user's edits. The WizardFlow given to the constructor decides which naming kind
 * applies, which variables are offered, which counter term is appended and which option key prefix
 * is used. Saved choices are read from the wizard's options once in OnLoad and written back in
 * Next and Validate. Validate then stores the expression on the wizard and, in the on-create
 * flows, on the definition's IndexingType.
 */
using RenvaVel;
using IPSxCore;
using IPSxCore.Expression;
using SydaDor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFLocalizeExtension.Engine;

namespace IPSxDesigner
{
    public partial class AddNamingControl : WizardPageControl
    {
        #region Private variables...
         
        /// <summary>
        /// Backing field for BaseName; its setter raises the Expression notification.
        /// </summary>
        private string _baseName;
        /// <summary>
        /// Defaults to true, so a counter term is included unless the user clears it or a saved
        /// option turns it off.
        /// </summary>
        private bool _addCounter = true;
        private readonly WizardControl _wizard;
        private readonly WizardFlow _flow;
        /// <summary>
        /// Set once OnLoad has run, so options are loaded only a single time.
        /// </summary>
        private bool _loaded;
        #endregion

        #region Properties...         

        //-------------------------------------------------------------------
        public string Expression
        {
            get
            {
                string expression = "";
                string delimiter = ""; 
                if (Delimiter != null && !string.IsNullOrEmpty(Delimiter.Code))
                {
                    delimiter = Delimiter.Code;
                }            

                // The base name becomes a quoted literal, e.g. Invoice gives "Invoice". Empty text
                // adds no term at all.
                if (!string.IsNullOrEmpty(BaseName))
                {
                    expression = "\"" + BaseName + "\"" + expression;

                    // Outside the assembly name compared here, a base name equal to the batch or
                    // document definition's display name is replaced entirely by Batch.Type or
                    // Document.Type instead of the quoted literal.
                    if (SystemVariables.AssemblyName != "IPSxForXtract")
                    {
                        if (BatchNaming)
                        {
                            BatchDefinition batchDefinition = _wizard.GetBatchDefinition();
                            if (batchDefinition != null && batchDefinition.DisplayName.Equals(BaseName))
                            {
                                expression = "Batch.Type";
                            }
                        }

                        if (DocumentNaming)
                        {
                            DocumentDefinition documentDefinition = _wizard.GetDocumentDefinition();
                            if (documentDefinition != null && documentDefinition.DisplayName.Equals(BaseName))
                            {
                                expression = "Document.Type";
                            }
                        }
                    }
                }

                // The none entry has an empty Code and is skipped; for variable items Name and
                // Code are both the ShortName.
                if (Variable != null && !string.IsNullOrEmpty(Variable.Code))
                {
                    Concat(ref expression , delimiter); 
                    expression += Variable.Name;                    
                }
                if (AddFolderName)
                {
                    Concat(ref expression , delimiter);
                    expression = expression + "Input.Folder";
                }


                if (AddFileName)
                {
                    Concat(ref expression , delimiter);
                    expression = expression + "Input.FileName";
                }

                if (DateFormat != null && !string.IsNullOrEmpty(DateFormat.Code))
                {
                    Concat(ref expression , delimiter); 
                    expression = expression + "String(Now, \"" + DateFormat.Code + "\")";
                }

                if (TimeFormat != null && !string.IsNullOrEmpty(TimeFormat.Code))
                {
                    Concat(ref expression, delimiter); 
                    expression = expression + "String(Now, \"" + TimeFormat.Code + "\")";
                }

                

                // The counter term depends on the flow. Example: base name Invoice, delimiter _,
                // file name and counter checked in addDocumentNaming gives "Invoice" + "_" +
                // Input.FileName + "_" + Document.Counter.
                if (AddCounter)
                {
                    Concat(ref expression, delimiter); 

                    if (_flow == WizardFlow.addOutputTypeNaming)
                    {
                        expression = expression + "String(Document.Index)";
                    }
                    else if (_flow == WizardFlow.addBatchType || _flow == WizardFlow.addBatchNaming || _flow == WizardFlow.addBatchNamingOnCreate)
                    {
                        expression = expression + "Batch.Counter";                        
                    }
                    else if (_flow == WizardFlow.addDocumentType || _flow == WizardFlow.addDocumentNaming || _flow == WizardFlow.addDocumentNamingOnCreate)
                    {
                        expression = expression + "Document.Counter";
                    }
                    else
                    {
                        expression = expression + "String(Count)";
                    }
                }
                return expression;
            }
        }

        //-------------------------------------------------------------------
        private void Concat(ref string value, string delimiter)
        {
            // Nothing is prefixed to an empty expression, so the first term never starts with " +
            // ". Otherwise it appends " + ", plus the quoted delimiter and another " + " when one
            // is set. For example, "Scan" with _ becomes "Scan" + "_" + .
            if (string.IsNullOrEmpty(value)) return;

            value = value + " + ";
            if (!string.IsNullOrEmpty(delimiter))
            {
                value = value + "\"" + delimiter + "\" + ";
            }  
        }
      
        //-------------------------------------------------------------------
        public string BaseName
        {
            get
            {
                return _baseName;
            }
            set
            {
                _baseName = value;
                // Only Expression is notified here; OnLoad raises BaseName itself after loading.
                OnPropertyChanged("Expression");
            }
        }

        //-------------------------------------------------------------------
        public bool AddFileName { get; set; }

        //-------------------------------------------------------------------
        public bool AddFolderName { get; set; }
        
        //-------------------------------------------------------------------
        public bool AddCounter
        {
            get 
            {
                return _addCounter;
            }
            set
            {
                _addCounter = value;
                OnPropertyChanged("Expression");
            }   
        }

        //-------------------------------------------------------------------
        public WizardControlNamingItem Delimiter { get; set; }

        //-------------------------------------------------------------------
        public System.Collections.ObjectModel.ObservableCollection<WizardControlNamingItem> Delimiters { get; private set; }

        //-------------------------------------------------------------------
        public WizardControlNamingItem Variable { get; set; }

        //-------------------------------------------------------------------
        public System.Collections.ObjectModel.ObservableCollection<WizardControlNamingItem> Variables { get; private set; }

        //-------------------------------------------------------------------
        public WizardControlNamingItem DateFormat { get; set; }

        //-------------------------------------------------------------------
        public System.Collections.ObjectModel.ObservableCollection<WizardControlNamingItem> DateFormats { get; private set; }

        //-------------------------------------------------------------------
        public WizardControlNamingItem TimeFormat { get; set; }

        //-------------------------------------------------------------------
        public System.Collections.ObjectModel.ObservableCollection<WizardControlNamingItem> TimeFormats { get; private set; }
        #endregion

        #region Constructors...

        //-------------------------------------------------------------------- 
        public AddNamingControl(WizardControl wizard, WizardFlow flow)
        {
            this._wizard = wizard;
            this._flow = flow;

            // Selections start empty. After InitializeComponent the combos are pointed at their
            // none or default entries.
            Variable = null;
            TimeFormat = null;
            DateFormat = null;
            Delimiter = null;
            Variables = new System.Collections.ObjectModel.ObservableCollection<WizardControlNamingItem>();
            // Sets a first base name so Expression has a value before loading; OnLoad sets it
            // again from the wizard's state at that time.
            SetBaseName();
            List<Variable> variables = new List<Variable>();

            // The wizard's project (the new one while creating), else the open one.
            var project = _wizard.Project ?? Project.Current;
            // With no project the variable list stays empty and only the none entry is offered.
            if (project != null)
            {
                // Batch and document type or naming flows take the variables from the project's
                // operations; every other flow takes project.GetVariables().
                if (_flow == WizardFlow.addBatchType || _flow == WizardFlow.addBatchNaming || _flow == WizardFlow.addDocumentType || _flow == WizardFlow.addDocumentNaming)
                {
                    variables = project.GetVariablesFromOperations();
                }
                else
                {
                    variables = project.GetVariables();
                }
            }
            // Index 0 is a none entry with an empty code, which Expression treats as no variable.
            Variables.Add(new WizardControlNamingItem("", "<" + LocalizeDictionary.GetString("NoneMasc") + ">"));
            // The on-create flows offer only these two variables, each only if the project can
            // find it.
            if (_flow == WizardFlow.addBatchNamingOnCreate || _flow == WizardFlow.addDocumentNamingOnCreate)
            {
                AddVariable("Image.Zone");
                AddVariable("Input.Folder");
            }
            else
            {
                foreach (Variable variable in variables)
                {
                    // In the output type naming flow only Fields-category variables are offered,
                    // minus Field, Fields.Values and Fields.Headers; other flows take every
                    // variable.
                    if (_flow != WizardFlow.addOutputTypeNaming || (variable.Category != null && variable.Category.Equals("Fields") &&
                        !variable.FullName.Equals("Field") &&
                        !variable.FullName.Equals("Fields.Values") &&
                        !variable.FullName.Equals("Fields.Headers")))
                    {
                        Variables.Add(new WizardControlNamingItem(variable));
                    }
                }
            }
            // Each item's code is the text placed between the quotes in Expression, so index 0
            // adds no delimiter and index 1 adds a space.
            Delimiters = new System.Collections.ObjectModel.ObservableCollection<WizardControlNamingItem>()
            {
                new WizardControlNamingItem("", "<" + LocalizeDictionary.GetString("NoneMasc") + ">"),
                new WizardControlNamingItem(" ", "<" + LocalizeDictionary.GetString("Space") + ">"),
                new WizardControlNamingItem("_", "_"),
                new WizardControlNamingItem("#", "#"),
                new WizardControlNamingItem(".", ".")
            };
            // These codes are inserted as the format string of String(Now, "...") in Expression;
            // index 0 adds no date term.
            DateFormats = new System.Collections.ObjectModel.ObservableCollection<WizardControlNamingItem>()
            {
                new WizardControlNamingItem("", "<" + LocalizeDictionary.GetString("NoneMasc") + ">"),
                new WizardControlNamingItem("yyyyMMdd", LocalizeDictionary.GetString("TimeFormatYYYYMMDDSimple")),
                new WizardControlNamingItem("ddMMyyyy", LocalizeDictionary.GetString("TimeFormatDDMMYYYYSimple")),
                new WizardControlNamingItem("MMddyyyy", LocalizeDictionary.GetString("TimeFormatMMDDYYYYSimple")),
                new WizardControlNamingItem("yyyy MM dd", LocalizeDictionary.GetString("TimeFormatYYYYMMDDSpace")),
                new WizardControlNamingItem("dd MM yyyy", LocalizeDictionary.GetString("TimeFormatDDMMYYYYSpace")),
                new WizardControlNamingItem("MM dd yyyy", LocalizeDictionary.GetString("TimeFormatMMDDYYYYSpace")),
                new WizardControlNamingItem("yyyy-MM-dd", LocalizeDictionary.GetString("TimeFormatYYYYMMDD")),
                new WizardControlNamingItem("dd-MM-yyyy", LocalizeDictionary.GetString("TimeFormatDDMMYYYY")),
                new WizardControlNamingItem("MM-dd-yyyy", LocalizeDictionary.GetString("TimeFormatMMDDYYYY")),
                new WizardControlNamingItem("dd MMMM yy", LocalizeDictionary.GetString("TimeFormatDDMonthYYSpace")),
                new WizardControlNamingItem("MMMM dd yy", LocalizeDictionary.GetString("TimeFormatMonthDDYYSpace")),
            };
            // Same as the date list: the code becomes a time format string, and index 0 adds no
            // time term.
            TimeFormats = new System.Collections.ObjectModel.ObservableCollection<WizardControlNamingItem>()
            {
                new WizardControlNamingItem("", "<" + LocalizeDictionary.GetString("NoneMasc") + ">"),
                new WizardControlNamingItem("HHmm", LocalizeDictionary.GetString("TimeFormatHHMM")),
                new WizardControlNamingItem("HHmmss", LocalizeDictionary.GetString("TimeFormatHHMMSS")),
                new WizardControlNamingItem("HHmmssfff", LocalizeDictionary.GetString("TimeFormatHHMMSSmmm")),
                new WizardControlNamingItem("HH mm", LocalizeDictionary.GetString("TimeFormatHHMMSpace")),
                new WizardControlNamingItem("HH mm ss", LocalizeDictionary.GetString("TimeFormatHHMMSSSpace")),
                new WizardControlNamingItem("HH mm ss fff", LocalizeDictionary.GetString("TimeFormatHHMMSSmmmSpace")),
                new WizardControlNamingItem("HH-mm", LocalizeDictionary.GetString("TimeFormatHHMMDash")),
                new WizardControlNamingItem("HH-mm-ss", LocalizeDictionary.GetString("TimeFormatHHMMSSDash")),
                new WizardControlNamingItem("HH-mm-ss-fff", LocalizeDictionary.GetString("TimeFormatHHMMSSmmmDash")),
            };

            // DataContext precedes InitializeComponent so the XAML bindings find these collections
            // as the controls are built.
            this.DataContext = this;
            InitializeComponent();

            // Indexes are set after InitializeComponent because the controls exist only then.
            // Index 0 selects none, and delimiter index 1 makes a space the default.
            ctlVariables.SelectedIndex = 0;
            ctlDateFormats.SelectedIndex = 0;
            ctlTimeFormats.SelectedIndex = 0; 
            ctlDelimiters.SelectedIndex = 1;

            // Each visibility change reruns UpdateControls so the checkboxes follow the wizard's
            // current options and project.
            this.IsVisibleChanged+= AddNamingControl_IsVisibleChanged;
        }
        #endregion

        #region Event handling...

        //-------------------------------------------------------------------
        /// <summary>The folder/file name boxes change what the preview shows.</summary>
        private void OnCheckChanged(object sender, RoutedEventArgs e)
        {
            OnPropertyChanged("Expression");
        }

        private void AddNamingControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateControls();            
        }

        //-------------------------------------------------------------------
        private string Key
        {
            get
            {
                // Prefix for option names, e.g. BatchNaming plus Prefix gives BatchNamingPrefix.
                // For the output type flow it is empty, and LoadOptions and SaveOptions then do
                // nothing.
                if (BatchNaming)
                {
                    return "BatchNaming";
                }
                else if (DocumentNaming)
                {
                    return "DocumentNaming";
                }

                return "";
            }
        }

        //-------------------------------------------------------------------
        private bool BatchNaming
        {
            get
            {
                // True for the three batch flows. DocumentNaming covers the three document flows,
                // so the two are never both true.
                return _flow == WizardFlow.addBatchType || _flow == WizardFlow.addBatchNaming || _flow == WizardFlow.addBatchNamingOnCreate;
            }
        }

        //-------------------------------------------------------------------
        private bool DocumentNaming
        {
            get
            {
                return _flow == WizardFlow.addDocumentType || _flow == WizardFlow.addDocumentNaming || _flow == WizardFlow.addDocumentNamingOnCreate;
            }
        }

        //-------------------------------------------------------------------
        private void AddVariable(string name)
        {
            // Looks the name up in the wizard's project, else the current one; names that are not
            // found add no item.
            Variable variable = (_wizard.Project ?? Project.Current).FindVariable(name);
            if (variable != null)
            {
                Variables.Add(new WizardControlNamingItem(variable));                
            }            
        }

        //-------------------------------------------------------------------
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled rejects the typed text. Any dot is refused first, then any character
            // from Path.GetInvalidFileNameChars.
            if (e.Text.Contains('.'))
            {
                e.Handled = true;
                return;
            }

            char[] invalidChars = Path.GetInvalidFileNameChars();

            foreach (char c in invalidChars)
            {
                if (e.Text.Contains(c))
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        //-------------------------------------------------------------------
        private void ctlVariables_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection-backed properties are plain auto-properties, so these handlers raise
            // the Expression notification for them.
            OnPropertyChanged("Expression");
        }

        //-------------------------------------------------------------------
        private void ctlDateFormats_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnPropertyChanged("Expression");
        }

        //-------------------------------------------------------------------
        private void ctlTimeFormats_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnPropertyChanged("Expression");
        }

        //-------------------------------------------------------------------
        private void ctlDelimiters_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnPropertyChanged("Expression");
        }

        //-------------------------------------------------------------------
        private void SetBaseName(IHierarchicalData element, string value)
        {
            // With this assembly name in the create-project flow, the base name is the given
            // localized text. Otherwise it is the element's display name, or empty when there is
            // no element.
            if (SystemVariables.AssemblyName == "IPSxForXtract" && _wizard.Flow == WizardFlow.createProject)
            {
                BaseName = value;
            }
            else
            {
                BaseName = element != null ? element.DisplayName : "";
            }
        }

        //-------------------------------------------------------------------
        private void SetBaseName()
        {
            // Output type naming takes the output type's display name; a flow outside all three
            // kinds leaves BaseName unchanged.
            if (BatchNaming)
            {
                SetBaseName(_wizard.BatchDefinition, LocalizeDictionary.GetString("Batch"));
            }

            if (DocumentNaming)
            {
                SetBaseName(_wizard.DocumentDefinition, LocalizeDictionary.GetString("Document"));
            }

            if (_flow == WizardFlow.addOutputTypeNaming)
            {
                BaseName = _wizard.OutputType != null ? _wizard.OutputType.DisplayName : "";
            }          
        }

        //-------------------------------------------------------------------
        private void OnLoad()
        {
            // Later calls return at once, so reloading cannot overwrite what the user changed on
            // the page.
            if (_loaded)
            {
                return;
            }
            // SetBaseName runs before LoadOptions so a saved Prefix option overrides the
            // definition-derived name. Both notifications are then raised so the bindings pick up
            // the values.
            SetBaseName();
            LoadOptions();           
            UpdateControls();
            OnPropertyChanged("BaseName");
            OnPropertyChanged("Expression");
            _loaded = true;
        }

        //-------------------------------------------------------------------
        private void UpdateControls()
        {
            // A separation key exists only in the on-create flows; for every other flow separation
            // is read as empty.
            string key = "";
            if (_flow == WizardFlow.addBatchNamingOnCreate)
            {
                key = "BatchSeparation";
            }
            else if (_flow == WizardFlow.addDocumentNamingOnCreate)
            {
                key = "DocumentSeparation";
            }
            string separation = _wizard != null && _wizard.Options != null && _wizard.Options.ContainsKey(key) ?
                _wizard.Options[key] : "";

            // True only in the on-create flows, since only they give a non-empty key and each of
            // them is a batch or document flow.
            bool onlyZone = !string.IsNullOrEmpty(key) && (BatchNaming || DocumentNaming);

            // The wizard's project (the new one while creating), else the open one.
            bool scanFromFiles = (_wizard.Project ?? Project.Current).ScanFromFiles;
            // The file and folder checkboxes appear only when the project scans from files and the
            // flow names batches or documents.
            ctlAddFileName.Visibility = Helper.GetVisibility(scanFromFiles && (BatchNaming || DocumentNaming), Visibility.Collapsed);
            ctlAddFolderName.Visibility = Helper.GetVisibility(scanFromFiles && (BatchNaming || DocumentNaming), Visibility.Collapsed);            
            // The zone checkbox is shown only in an on-create flow whose separation option is
            // exactly Barcode.
            ctlAddZone.Visibility = Helper.GetVisibility(onlyZone && separation == "Barcode", Visibility.Collapsed);

            // The variable label and combo follow whether the flow is addBatchNaming or
            // addDocumentNaming.
            Helper.SetVisibility((_flow == WizardFlow.addBatchNaming || _flow == WizardFlow.addDocumentNaming), lblVariables, ctlVariables);
        }

        //-------------------------------------------------------------------
        private void LoadOptions()
        {
            if (_wizard == null)
            {
                return;
            }

            string key = Key;
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            // A null result leaves the base name from SetBaseName in place.
            string value = _wizard.GetOption(key + "Prefix");
            if (value != null)
            {
                BaseName = value;
            }

            // Missing flags default to false; only AddCounter further down defaults to true.
            ctlAddFileName.IsChecked = _wizard.GetOptionAsBool(key + "AddFileName", false);
            ctlAddFolderName.IsChecked = _wizard.GetOptionAsBool(key + "AddFolderName", false);
            ctlAddZone.IsChecked = _wizard.GetOptionAsBool(key + "AddZone", false);

            // Combos are restored by matching Code. If no item matches, the constructor's
            // selection remains.
            value = _wizard.GetOption(key + "Variable");
            foreach (WizardControlNamingItem item in Variables)
            {
                if (item.Code.Equals(value))
                {
                    // Sets both the control and the property, so Expression sees the restored item
                    // at once.
                    ctlVariables.SelectedItem = Variable = item;
                    break;
                }
            }

            value = _wizard.GetOption(key + "Date");
            foreach (WizardControlNamingItem item in DateFormats)
            {
                if (item.Code.Equals(value))
                {
                    ctlDateFormats.SelectedItem = DateFormat = item;
                    break;
                }
            }

            value = _wizard.GetOption(key + "Time");
            foreach (WizardControlNamingItem item in TimeFormats)
            {
                if (item.Code.Equals(value))
                {
                    ctlTimeFormats.SelectedItem = TimeFormat = item;
                    break;
                }
            }

            AddCounter = _wizard.GetOptionAsBool(key + "AddCounter", true);
        }

        //-------------------------------------------------------------------
        private void SaveOptions()
        {
            // Needs an options dictionary as well as a wizard, since values are written straight
            // into it.
            if (_wizard == null || _wizard.Options == null)
            {
                return;
            }

            string key = Key;
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            _wizard.Options[key + "Prefix"] = BaseName;
            // IsChecked is nullable, so an indeterminate box is saved as False; flags are stored
            // as the text of the bool.
            _wizard.Options[key + "AddFileName"] = (ctlAddFileName.IsChecked == true).ToString();
            _wizard.Options[key + "AddFolderName"] = (ctlAddFolderName.IsChecked == true).ToString();
            _wizard.Options[key + "AddZone"] = (ctlAddZone.IsChecked == true).ToString();
            // Only non-empty selections are written, so choosing the none entry leaves any earlier
            // stored value unchanged.
            if (Variable != null && !string.IsNullOrEmpty(Variable.Code))
            {
                _wizard.Options[key + "Variable"] = Variable.Code;
            }
            if (DateFormat != null && !string.IsNullOrEmpty(DateFormat.Code))
            {
                _wizard.Options[key + "Date"] = DateFormat.Code;
            }
            if (TimeFormat != null && !string.IsNullOrEmpty(TimeFormat.Code))
            {
                _wizard.Options[key + "Time"] = TimeFormat.Code;
            }
            _wizard.Options[key + "AddCounter"] = AddCounter.ToString();
        }
        #endregion

        #region Overrides

        //-------------------------------------------------------------------
        public override bool Load()
        {
            // OnLoad touches controls, so a call from another thread is marshalled to the UI
            // thread with a blocking Invoke.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(OnLoad));
                return true;
            }
            OnLoad();
            return true;
        }

        //-------------------------------------------------------------------
        public override bool CanNext()
        {
            // The standalone naming flows end the wizard here; type and on-create flows allow a
            // further page.
            return _flow != WizardFlow.addBatchNaming &&
                _flow != WizardFlow.addDocumentNaming &&
                _flow != WizardFlow.addOutputTypeNaming;
        }

        //-------------------------------------------------------------------
        public override bool Next()
        {
            // Next only persists the choices; the expression is built and stored in Validate.
            SaveOptions();
            return true;
        }

        //-------------------------------------------------------------------
        public override bool Validate()
        {
            // Without a project from the wizard or the current one, validation fails.
            if (((_wizard.Project ?? SydaDor.Project.Current) == null))
            {
                return false;
            }
            if (_wizard == null)
            {
                return false;
            }

            // Makes sure the base name and saved options are in place before the expression is
            // built.
            if (!_loaded)
            {
                Load();
            }
  
            SaveOptions(); 
            // Expression is evaluated separately for each assignment, giving two StringExpression
            // objects built from the same text.
            _wizard.Naming = new StringExpression(Expression);
            _wizard.ExpressionBase = new StringExpression(Expression);

            // In the on-create flows the same Naming object is also set on the definition's
            // IndexingType, when both exist.
            if (_flow == WizardFlow.addBatchNamingOnCreate)
            {                
                BatchDefinition batchDefinition = _wizard.GetBatchDefinition();
                if ((batchDefinition != null) && (batchDefinition.IndexingType != null))
                {
                    batchDefinition.IndexingType.Naming = _wizard.Naming;
                }
            }

            if (_flow == WizardFlow.addDocumentNamingOnCreate)
            {                
                DocumentDefinition documentDefinition = _wizard.GetDocumentDefinition();                
                if ((documentDefinition != null) && (documentDefinition.IndexingType != null))
                {
                    documentDefinition.IndexingType.Naming = _wizard.Naming;
                }
            }

            return true;
        }

        #endregion
    }

    //-------------------------------------------------------------------
    public class WizardControlNamingItem
    {
        /// <summary>
        /// Holds either a Variable or a fixed code and display name; a non-null variable wins in
        /// every getter.
        /// </summary>
        private readonly Variable _variable;
        private readonly string _code;
        private readonly string _name;
        
        //-------------------------------------------------------------------
        public string Code
        {
            get
            {
                // A variable item reports its ShortName here; fixed items report the code that
                // Expression inserts.
                if (_variable == null)
                {
                    return _code;
                }
                return _variable.ShortName;
            }
        }

        //-------------------------------------------------------------------
        public string Name
        {
            get
            {
                if (_variable == null)
                {
                    return _name;
                }
                return _variable.ShortName;            
            }
        }

        //-------------------------------------------------------------------
        public System.Windows.Media.ImageSource Icon
        {
            get
            {
                if (_variable == null)
                {
                    return null;
                }

                // The variable's Icon is a resource key looked up in the application's resources;
                // a missing or non-image resource gives null.
                return Application.Current.TryFindResource(_variable.Icon) as System.Windows.Media.ImageSource;
            }
        }

        //-------------------------------------------------------------------
        public WizardControlNamingItem(string code, string name)
        {
            // Used for the none entries and for fixed delimiter, date and time choices.
            _code = code;
            _name = name;
        }

        //-------------------------------------------------------------------
        public WizardControlNamingItem(Variable variable)
        {
            // Used for project variables; code and display name then come from the variable.
            _variable = variable;
        }
    }
}
