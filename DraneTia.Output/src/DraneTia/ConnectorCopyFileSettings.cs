/*
 * Holds the settings of a connector that copies output files to a path: the target path and signal
 * as string expressions, credentials, overwrite/append flags, and naming options such as a
 * delimiter and counter elimination. Settings come in through Read, which passes each XML
 * attribute to SetOption and builds the Filepath and Signal expressions from child elements, and
 * go out through Write, which emits attributes and then those two elements. Validity is derived
 * from the filepath and signal expressions and is recomputed after Read, Refactor and each
 * assignment to Filepath. Whether appending is in effect depends on FormatId, so the stored append
 * flag is combined with CanAppendExistingFile each time it is read.
 */
namespace DraneTia
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Xml;

    using WPFLocalizeExtension.Engine;

    using IPSxCore;
    using IPSxCore.Expression;

    /// <summary>
    /// Connector copy file settings.
    /// </summary>
    public class ConnectorCopyFileSettings
        : IPSxCore.Settings
    {
        /// <summary>
        /// Default filepath.
        /// </summary>
        private const string DefaultFilepath = "System.OutputDirectory + \"\\\" + System.ProjectName + \"\\\" + Batch.Name";

        /// <summary>
        /// Signal expression.
        /// </summary>
        private StringExpression signal = new StringExpression();

        /// <summary>
        /// Path expression.
        /// </summary>
        private StringExpression filepath;

        /// <summary>
        /// Username.
        /// </summary>
        private string _login = string.Empty;

        /// <summary>
        /// Password.
        /// </summary>
        private string _password = string.Empty;

        /// <summary>
        /// Flag showing the save as dialog.
        /// </summary>
        private bool _showSaveAsDialog = false;

        /// <summary>
        /// Method property.
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// Eliminate counter flag.
        /// </summary>
        public bool EliminateCounter = false;

        /// <summary>
        /// Eliminate counter for single document flag.
        /// </summary>
        public bool EliminateCounterForSingleDocument = false;

        /// <summary>
        /// Overwrite existing files flag.
        /// </summary>
        private bool _overwriteExistingFiles = false;

        /// <summary>
        /// Add at the end of file flag.
        /// </summary>
        private bool _appendExistingFiles = false;

        /// <summary>
        /// Image mode flag.
        /// </summary>
        public bool ImageMode = false;

        /// <summary>
        /// Output property.
        /// </summary>
        public string Output { get; private set; }

        /// <summary>
        /// Output type property.
        /// </summary>
        public string OutputType { get; private set; }

        /// <summary>
        /// Signal property.
        /// </summary>
        public StringExpression Signal
        {
            get
            {
                // Creates an empty expression on first access, so callers never get null even
                // after Signal was set to null.
                return signal ?? (signal = new StringExpression());
            }
            set
            {
                signal = value;
            }
        }

        /// <summary>
        /// Path property.
        /// </summary>
        public StringExpression Filepath
        {
            get
            {
                // Falls back to the DefaultFilepath expression text, which joins the output
                // directory, project name and batch name with backslashes; the created object is
                // kept in the field, so later calls return the same instance.
                return filepath ?? (filepath = new StringExpression(DefaultFilepath));
            }
            set
            {
                filepath = value;
                // A null, empty or erroring expression makes the settings invalid at once, without
                // waiting for Validate.
                IsValid = (filepath != null && !string.IsNullOrEmpty(filepath.Expression) && !filepath.HasError);
            }
        }

        /// <summary>
        /// Filename property.
        /// </summary>
        public StringExpression Filename { get; private set; }

        /// <summary>
        /// Delimiter property.
        /// </summary>
        public string Delimiter { get; set; }

        /// <summary>
        /// Show save as dialog property.
        /// </summary>
        public bool ShowSaveAsDialog
        {
            get
            {
                return _showSaveAsDialog;
            }
            set
            {
                _showSaveAsDialog = value;
                // The string passed must match the property name for change notification to reach
                // listeners bound to that name.
                OnPropertyChanged("ShowSaveAsDialog");
            }
        }

        /// <summary>
        /// Overwrite existing files property.
        /// </summary>
        public bool OverwriteExistingFiles
        {
            get
            {
                return _overwriteExistingFiles;
            }
            set
            {
                _overwriteExistingFiles = value;
                OnPropertyChanged("OverwriteExistingFiles");
            }
        }

        /// <summary>
        /// Append existing file in the end of the document property.
        /// </summary>
        public bool AppendExistingFiles
        {
            get
            {
                // The stored flag is kept as set, but only counts when the current format allows
                // appending; for example, a stored true with FormatId "png" reads as false, while
                // the same flag with "pdf" reads as true.
                return _appendExistingFiles && CanAppendExistingFile;
            }
            set
            {
                _appendExistingFiles = value;
                OnPropertyChanged("AppendExistingFiles");
            }
        }

        /// <summary>
        /// Can append existing file in the end of the document property.
        /// </summary>
        public bool CanAppendExistingFile
        {
            get
            {
                // Formats listed here support adding to an existing file; any other non-empty id
                // falls through to the final return and yields false.
                switch (this.FormatId)
                {
                    case "pdf":
                    case "pdf-ihqc":
                    case "tif-multipage":
                    case "tif":
                    case "xlsx":
                    case "word":
                    case "csv":
                        {
                            return true;
                        }
                }
                // When no format is known yet (null or empty), appending is allowed.
                return String.IsNullOrEmpty(FormatId);
            }
        }

        /// <summary>
        /// Login property.
        /// </summary>
        public string Login
        {
            get
            {
                return _login;
            }
            set
            {
                _login = value;
                OnPropertyChanged("Login");
            }
        }

        /// <summary>
        /// Password property.
        /// </summary>
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        /// <summary>
        /// Output format property.
        /// </summary>
        public string FormatId { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        internal ConnectorCopyFileSettings()
            : base(ConnectorCopyFileFactory.Instance, null)
        {
            // An underscore is the delimiter until SetOption receives a non-empty "delimiter"
            // value.
            Delimiter = "_";
            Filename = null;
            Method = "";
            Output = "";
            OutputType = "";
            // The instance starts valid even though the filepath field is still null; the field is
            // only filled by the Filepath getter, setter or Read.
            IsValid = true;
        }

        /// <summary>
        /// Validate this connector.
        /// </summary>
        /// <param name="interactive">Flag showing interactive mode.</param>
        /// <param name="message">Out message about validate's result.</param>
        /// <returns>If connector is valid, return true.</returns>
        public override bool Validate(bool interactive, out string message)
        {
            message = "";

            // Checks the backing field, not the getter, so a filepath that was never created fails
            // here rather than being replaced by the default.
            if (filepath == null || string.IsNullOrEmpty(filepath.Expression) || filepath.HasError)
            {
                message = LocalizeDictionary.GetString("InvalidPath");
                return false;
            }

            // The signal is optional: a missing or empty signal is accepted, and only a non-empty
            // expression with an error fails.
            if (signal == null || string.IsNullOrEmpty(signal.Expression) || signal.HasError == false)
            {
                return true;
            }
            // A signal error is reported with the same localized "InvalidPath" message key as a
            // filepath error.
            message = LocalizeDictionary.GetString("InvalidPath");
            return false;
        }

        /// <summary>
        /// Copy connector option from other connector.
        /// </summary>
        /// <param name="other">Other connector.</param>
        public override void Copy(IPSxCore.Settings other)
        {
            ConnectorCopyFileSettings ccfs = (ConnectorCopyFileSettings)other;
            // The cast throws InvalidCastException if other is a different settings type; base
            // state is copied before the connector-specific fields.
            base.Copy((IPSxCore.Settings)ccfs);

            ShowSaveAsDialog = ccfs.ShowSaveAsDialog;
            Login = ccfs.Login;
            Password = ccfs.Password;
            // Reading ccfs.Filepath through the getter creates the default expression on the
            // source if it had none; cloning keeps the two instances from sharing one expression
            // object, and the setter recomputes IsValid here.
            Filepath = (StringExpression)ccfs.Filepath.Clone();
            OverwriteExistingFiles = ccfs.OverwriteExistingFiles;
            // The source getter already combines its flag with its format, so this copies the
            // effective value, not the raw stored flag.
            AppendExistingFiles = ccfs.AppendExistingFiles;

            other.IsValid = IsValid;
        }

        /// <summary>
        /// Clone this connector.
        /// </summary>
        /// <returns>Returns copy of this connector.</returns>
        public override object Clone()
        {
            // The initializer sets IsValid from this instance, but the Filepath assignment below
            // runs later and overwrites it from the cloned expression's state.
            var copy = new ConnectorCopyFileSettings()
            {
                ShowSaveAsDialog = ShowSaveAsDialog,
                IsValid = IsValid,
                IconString = IconString,
                DisplayName = DisplayName,
                Login = this.Login,
                Password = this.Password
            };

            if (Filepath != null)
            {
                // Goes through the setter, so the copy's validity ends up reflecting the cloned
                // filepath.
                copy.Filepath = (StringExpression)Filepath.Clone();
            }

            copy.OverwriteExistingFiles = OverwriteExistingFiles;
            copy.AppendExistingFiles = AppendExistingFiles;

            return copy;
        }

        /// <summary>
        /// Read connector settings from XmlReader.
        /// </summary>
        /// <param name="xml">Config check file reader.</param>
        public override void Read(XmlReader xml)
        {
            // Read attributes
            if (xml.HasAttributes)
            {
                // Each attribute is handed to SetOption by name; unknown names are ignored there,
                // and a value that fails to parse leaves the matching property unchanged.
                for (int i = 0; i < xml.AttributeCount; ++i)
                {
                    xml.MoveToAttribute(i);
                    SetOption(xml.Name, xml.Value);
                }
                // Moving to attributes leaves the reader on an attribute node; this returns it to
                // the element so IsEmptyElement and Depth below refer to the element.
                xml.MoveToContent();
            }

            // Child elements are read only for a non-empty element; for a self-closing one the
            // else branch steps past it.
            if (!xml.IsEmptyElement)
            {
                int depth = xml.Depth;
                bool positioned = false;
                // After ReadElementContentAsString the reader already sits on the next node, so
                // positioned skips one Read; without it a Filepath element followed directly by a
                // Signal element would have Signal skipped. The loop ends once the reader leaves
                // the element's depth, i.e. on its end tag.
                while ((positioned || xml.Read()) && xml.Depth > depth)
                {
                    positioned = false;
                    if (xml.NodeType == XmlNodeType.Element)
                    {
                        if (xml.Name.Equals("Filepath", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // ReadElementContentAsString moves past the element, so the loop
                            // continues with the following sibling without another Read.
                            filepath = new StringExpression(xml.ReadElementContentAsString());
                            positioned = true;
                        }
                        else if (xml.Name.Equals("Signal", StringComparison.InvariantCultureIgnoreCase))
                        {
                            signal = new StringExpression(xml.ReadElementContentAsString());
                            positioned = true;
                        }
                    }
                }
            }
            else
            {
                // Moves past the self-closing element so the caller continues with the next node.
                xml.Read();
            }

            // Missing child elements fall back to the default path and an empty signal, so both
            // fields are non-null after Read.
            if (filepath == null)
            {
                filepath = new StringExpression(DefaultFilepath);
            }

            if (signal == null)
            {
                signal = new StringExpression();
            }

            // Validity is recomputed from the loaded state, and the object is marked unmodified
            // because it now matches the stored XML.
            IsValid = Validate();
            IsModified = false;
        }

        /// <summary>
        /// Write connector settings to xml.
        /// </summary>
        /// <param name="xml">Config check file writer.</param>
        public override void Write(XmlWriter xml)
        {
            // bool.ToString writes "True"/"False", which bool.TryParse in SetOption accepts
            // without regard to case, so these values survive a Write/Read round trip.
            xml.WriteAttributeString("showSaveAsDialog", ShowSaveAsDialog.ToString());
            xml.WriteAttributeString("overwriteExistingFiles", OverwriteExistingFiles.ToString());
            // Writes the effective append value, so a flag set under an unsupported format is
            // saved as False.
            xml.WriteAttributeString("appendExistingFiles", AppendExistingFiles.ToString());
            xml.WriteAttributeString("eliminateCounterForSingleDocument", EliminateCounterForSingleDocument.ToString());
            xml.WriteAttributeString("imageMode", ImageMode.ToString());
            if (!string.IsNullOrEmpty(Method))
            {
                xml.WriteAttributeString("method", Method);
            }
            xml.WriteAttributeString("login", Login);
            // Only the encrypted form is written; SetOption passes the "password" attribute
            // through Crypto.Decrypt when reading it back.
            xml.WriteAttributeString("password", Crypto.Encrypt(Password));

            // Uses the field rather than the getter, so no default is created here and the element
            // is omitted while the field is still null.
            if (filepath != null)
            {
                filepath.Write(xml, "Filepath");
            }

            // An empty signal is not written; Read then restores it as an empty expression, giving
            // the same state.
            if (signal != null && !string.IsNullOrEmpty(signal.Expression))
            {
                signal.Write(xml, "Signal");
            }
        }

        /// <summary>
        /// Refactor connector, change occurences if old value to new value (like in search and replace settings).
        /// </summary>
        /// <param name="oldValue">Old value to change.</param>
        /// <param name="newValue">New value to be placed.</param>
        public override void Refactor(string oldValue, string newValue)
        {
            // The getters create default expressions if the fields were null, so the null checks
            // never skip; replacing text can change an expression's error state, hence the
            // revalidation.
            if (Filepath != null) Filepath.Refactor(oldValue, newValue);
            if (Signal != null) Signal.Refactor(oldValue, newValue);

            IsValid = Validate();
        }

        /// <summary>
        /// Overrided Settings.SetOption method.
        /// </summary>
        /// <param name="name">Name of option.</param>
        /// <param name="value">Value of option.</param>
        public override bool SetOption(string name, string value)
        {
            bool optionFound = false;
            bool parsed;
            // Names are lowercased so attribute names match in any case, e.g. "ShowSaveAsDialog"
            // reaches the "showsaveasdialog" case.
            name = name.ToLower();

            switch (name)
            {
                case "method":
                    Method = value;
                    optionFound = true;
                    break;
                case "showsaveasdialog":
                    // An unparseable value such as "yes" leaves the current flag unchanged.
                    if (bool.TryParse(value, out parsed))
                    {
                        ShowSaveAsDialog = parsed;
                    }
                    break;
                case "login":
                    Login = value;
                    optionFound = true;
                    break;
                case "password":
                    Password = Crypto.Decrypt(value);
                    optionFound = true;
                    break;
                case "formatid":
                    FormatId = value;
                    // CanAppendExistingFile is computed from FormatId, so listeners are told it
                    // may have changed along with the format.
                    OnPropertyChanged("CanAppendExistingFile");
                    break;
                case "overwriteexistingfiles":
                    if (bool.TryParse(value, out parsed))
                    {
                        OverwriteExistingFiles = parsed;
                    }
                    break;
                case "appendexistingfiles":
                    if (bool.TryParse(value, out parsed))
                    {
                        AppendExistingFiles = parsed;
                    }
                    break;
                case "eliminatecounterforsingledocument":
                    if (bool.TryParse(value, out parsed))
                    {
                        EliminateCounterForSingleDocument = parsed;
                    }
                    break;
                case "imagemode":
                    if (bool.TryParse(value, out parsed))
                    {
                        ImageMode = parsed;
                    }
                    break;
                case "output":
                    Output = value;
                    optionFound = true;
                    break;
                case "outputtype":
                    OutputType = value;
                    optionFound = true;
                    break;
                case "delimiter":
                    // An empty or null value keeps the current delimiter, so "_" stays in place
                    // unless a non-empty replacement is given.
                    if (!string.IsNullOrEmpty(value))
                    {
                        Delimiter = value;
                    }
                    break;
                case "filename":
                    Filename = new StringExpression(value);
                    optionFound = true;
                    break;
            }

            // True only for the method, login, password, output, outputtype and filename cases;
            // every other branch, including the boolean, formatid and delimiter cases, returns
            // false even when it applied a value.
            return optionFound;
        }
    }
}
