/*
 * Models a project as a hierarchical object that raises property-change notifications. It holds
 * the collections of pages, documents, batches, operations, output types and script types, and
 * tracks which instance is current. Setting Current pushes the project's culture into the global
 * parsing and formatting settings, while setting Culture pushes the matching language into the OCR
 * and language defaults; a culture assigned after the project is made current therefore reaches
 * only the language side. Icon, export directory and cache fall back to system defaults when their
 * stored value is empty. Serialization writes Unicode XML with script sources appended and guid
 * attributes cut out, followed by raw dll bytes.
 */
using IdrsLanguage;
using Language = IdrsLanguage.Language;
using IPSx;
using IPSx.Api;
using IPSxCore;
using IPSxCore.Expression;
using RenvaVel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Windows.Controls;

namespace SydaDor
{
    /// <summary>
    /// Define a project
    /// </summary>

    [Custom(typeof(ProjectStyles.ProjectStyle))]
    public partial class Project : HierarchicalData, IContext, INotifyPropertyChanged
    {
        static Project _current;
        public static Project Current
        {
            get { return _current; }
            // A null project, or one without a culture, leaves the global parsing and formatting
            // cultures as they were. Only the stored project changes.
            set
            {
                if (value?.Culture != null)
                    value.SetCultureAsGlobal();

                _current = value;
            }
        }

        /// <summary>
        /// Parsing and formatting both receive the same CultureInfo, so text the application writes
        /// can be read back under the same rules.
        /// </summary>
        void SetCultureAsGlobal()
        {
            if (Culture == null)
                return;

            IPSxGlobal.Instance.ParsingCulture = Culture.Info;
            IPSxGlobal.Instance.FormattingCulture = Culture.Info;
        }

        bool _debugging;

        const string DefaultIcon = "cube_green";

        bool _showSpeedometer;
        bool _showDetails;

        string _footprint;
        string _limitedFootprint;
        bool hasChanges;
        bool isNew;
        System.Guid _guid;
        string filePath;
        string _path;
        public Dispatcher Dispatcher;
        ScanFlow _scanFlow;
        Settings _inputSource;
        List<Variable> variables;

        /// <summary>
        /// Calls UpdateDataSources with the caller's flag first, then UpdateFingerprints(false).
        /// Any exception from the fingerprint step is swallowed, so the call still returns
        /// normally. Exceptions from the data-source step are not caught and propagate.
        /// </summary>
        public void UpdateDataContext(bool clear)
        {
            UpdateDataSources(clear);

            try
            {
                UpdateFingerprints(false);
            }
            catch
            {
            }
        }

        public override string ToString()
        { 
            // Falls back to the file name of Path only when DisplayName is null. An empty
            // DisplayName is returned as it is.
            return DisplayName ?? System.IO.Path.GetFileName(Path);
        }

        ProjectCollection parent = null;
        /// <summary>
        /// Keeps collection membership in step with the field: the project is removed from the old
        /// collection and added to the new one. The Contains checks prevent duplicate entries. The
        /// field is assigned before Add, so a re-entrant set with the same value returns at the
        /// first check.
        /// </summary>
        public ProjectCollection Parent
        {
            get { return parent; }
            set
            {
                if (parent == value)
                    return;

                if (parent != null && parent.Contains(this))
                    parent.Remove(this);

                parent = value;

                if (parent != null && !parent.Contains(this))
                    parent.Add(this);
            }
        }

        public override ImageSource Icon
        {
            // Yields an image only when IconString names a file that exists on disk. Load failures
            // are logged and produce null rather than throwing.
            get
            {
                ImageSource img = null;
                string file = this.IconString;
                if (!string.IsNullOrWhiteSpace(file))
                {
                    if (System.IO.File.Exists(file))
                    {
                        try
                        {
                            img = new System.Windows.Media.Imaging.BitmapImage(new Uri(file));
                        }
                        catch (Exception ex)
                        {
                            Log.TraceException(ex);
                        }
                    }
                }
                return img;
            }
        }

        private const int CurrentVersion = 7;

        private string _description;


        public bool Debugging
        {
            get { return this._debugging; }
            set
            {
                this._debugging = value;
                OnPropertyChanged("Debugging");
            }
        }

        public bool Invoice { get; set; }

        public string CreationUser { get; set; }

        public DateTime CreationDateTime { get; set; }

        public string ModificationUser { get; set; }

        public DateTime ModificationDateTime { get; set; }

        public Guid Guid { get; set; }

        public string IconString
        {
            // Lookup order is the custom icon for _icon, then the large icon for _icon. If both
            // are empty, or _icon is empty, it tries the custom and then the large icon for
            // DefaultIcon. The result can still be null or empty when none are found.
            get
            {
                string image;
                if (!string.IsNullOrEmpty(_icon))
                {
                    image = SystemVariables.FindProjectCustomIcon(_icon);
                    if (string.IsNullOrEmpty(image))
                        image = SystemVariables.FindProjectLargeIcon(_icon);
                }
                else
                {
                    image = SystemVariables.FindProjectCustomIcon(DefaultIcon);
                    if (string.IsNullOrEmpty(image))
                        image = SystemVariables.FindProjectLargeIcon(DefaultIcon);
                }

                if (string.IsNullOrEmpty(image))
                {
                    image = SystemVariables.FindProjectCustomIcon(DefaultIcon);
                    if (string.IsNullOrEmpty(image))
                        image = SystemVariables.FindProjectLargeIcon(DefaultIcon);
                }

                return image;
            }
            // Icon is derived from IconString, so both notifications are raised.
            set
            {
                this._icon = value;
                OnPropertyChanged("Icon");
                OnPropertyChanged("IconString");
            }
        }

        public int SpeedometerLocation
        {
            get => _speedometerLocation;
            set
            {
                if (_speedometerLocation == value)
                    return;

                _speedometerLocation = value;
                OnPropertyChanged("SpeedometerLocation");
            }
        }

        public int SpeedometerSize
        {
            get => _speedometerSize;
            set
            {
                if (_speedometerSize == value)
                    return;

                _speedometerSize = value;
                OnPropertyChanged("SpeedometerSize");
            }
        }

        public bool ShowSpeedometer
        {
            get { return this._showSpeedometer; }
            set
            {
                if (this._showSpeedometer == value)
                    return;

                this._showSpeedometer = value;
                OnPropertyChanged("ShowSpeedometer");
            }
        }

        public bool ShowDetails
        {
            get { return this._showDetails; }
            set
            {
                if (this._showDetails == value)
                    return;

                this._showDetails = value;
                OnPropertyChanged("ShowDetails");
            }
        }

        public int Version { get; private set; }

        /// <summary>
        /// string.Equals is ordinal here, so a change in case alone counts as a change. Two nulls
        /// compare equal and raise nothing.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                if (string.Equals(value, _description))
                    return;

                _description = value;
                OnPropertyChanged("Description");
            }
        }

        private bool _deleteBatchOnExport = false;

        public bool DeleteBatchOnExport
        {
            get { return _deleteBatchOnExport; }
            set
            {
                _deleteBatchOnExport = value;
                OnPropertyChanged("DeleteBatchOnExport");
            }
        }

        string _exportDirectory;
        /// <summary>
        /// Carpeta por defecto donde se realizara la exportacion
        /// </summary>
        public string ExportDirectory
        {
            // Returns the system default while the stored value is null or empty. Assigning an
            // empty string therefore makes the getter report the default again, even though the
            // setter compared against the stored field.
            get
            {
                if (!string.IsNullOrEmpty(_exportDirectory))
                    return _exportDirectory;

                return IPSxCore.SystemVariables.DefaultExportDirectory;
            }
            set
            {
                if (string.Equals(value, _exportDirectory))
                    return;

                _exportDirectory = value;
                OnPropertyChanged("ExportDirectory");
            }
        }

        /// <summary>
        /// Hace que acelere o no el tratamiento de imagen
        /// </summary>
        public void SetCache(string value)
        {
            string newCache = null;
            if (!string.IsNullOrEmpty(value))
            {
                // Si value es absolut, se queda igual.
                newCache = IPSxCore.SystemVariables.GetCacheDirectory(value);
                // Read through the Cache getter, so a default cache directory in use is also
                // moved, not only an explicit one.
                string previous = Cache;
                if (!string.IsNullOrEmpty(previous)
                    && !previous.Equals(newCache, StringComparison.InvariantCultureIgnoreCase)
                    && Directory.Exists(previous))
                {
                    Directory.Move(previous, newCache);
                }
            }

            _cache = newCache;
            OnPropertyChanged("Cache");
        }

        string _cache;

        public string Cache
        {
            // The default path depends on DisplayName, so renaming a project without an explicit
            // cache changes where its cache is looked for.
            get
            {
                if (string.IsNullOrEmpty(_cache))
                    return IPSxCore.SystemVariables.GetDefaultCache(DisplayName);
                return _cache;
            }
            set
            {
                SetCache(value);
            }
        }

        InputType _inputType;

        public InputType InputType
        {
            get { return _inputType; }
            set
            {
                // The assigned input type is marked as default. The previously assigned one keeps
                // its IsDefault value.
                _inputType = value;
                if (_inputType != null)
                {
                    if (!_inputType.IsDefault)
                    {
                        _inputType.IsDefault = true;
                    }
                }
                OnPropertyChanged("InputType");
            }
        }

        public InputTypeCollection InputTypes { get; }

        private ImageDefinitionCollection _images;

        public ImageDefinitionCollection Images
        {
            // Created on first access with this project as owner, so Images is non-null unless
            // null is assigned explicitly.
            get => _images ?? (_images = new ImageDefinitionCollection(this));
            set
            {
                _images = value;
                OnPropertyChanged("Images");
            }
        }

        public ImageDefinition CurrentImage
        {
            get
            {
                // With no images, a new sample-image definition is built on every read and never
                // stored. Otherwise the collection's current image is returned, or the first image
                // if none is current.
                if (Images.Count == 0)
                    return new ImageDefinition(SystemVariables.GetDefaultSampleImage(), null);

                if (Images.CurrentImage != null)
                    return Images.CurrentImage;

                return Images.FirstOrDefault();
            }
            set
            {
                Images.CurrentImage = value;
                OnPropertyChanged("CurrentImage");
            }
        }

        static Culture[] _cultures;

        public static IEnumerable<Culture> Cultures
        {
            get
            {
                CheckCultures();
                return _cultures;
            }
        }

        /// <summary>
        /// Built once and cached in a static field. It keeps only specific installed cultures,
        /// excludes neutral ones and sorts them by English name.
        /// </summary>
        static void CheckCultures()
        {
            if (_cultures == null)
            {
                _cultures =
                            CultureInfo
                            .GetCultures(CultureTypes.InstalledWin32Cultures | CultureTypes.SpecificCultures)
                            .Where(ci => !ci.IsNeutralCulture)
                            .OrderBy(c => c.EnglishName)
                            .Select(ci => new Culture(ci.Name, ci))
                            .ToArray();
            }
        }

        /// <summary>
        /// The match against Code ignores case. Array.Find returns null when no culture matches,
        /// including for a null code.
        /// </summary>
        public static Culture FindByCode(string value)
        {
            CheckCultures();

            return Array.Find(_cultures, c => string.Equals(value, c.Code, StringComparison.InvariantCultureIgnoreCase));
        }

        Culture _culture;

        /// <summary>
        /// Setting the same reference does nothing. Setting null clears the field but leaves the
        /// OCR and language settings unchanged. Otherwise the CultureInfo is mapped to a language
        /// number, which becomes both the OCR default and the primary language, and the three other
        /// language slots are all set to 101.
        /// </summary>
        public Culture Culture
        {
            get { return _culture; }
            set
            {
                if (value == _culture)
                    return;

                _culture = value;
                if (_culture == null)
                    return;

                int idrsLanguage = Language.CultureToLanguage(_culture.Info);

                OcrSettings.DefaultLanguage = idrsLanguage;
                Language.PrimaryLanguage = idrsLanguage;
                Language.SecondaryLanguage = 101;
                Language.ThirdLanguage = 101;
                Language.FourthLanguage = 101;
            }
        }

        public Culture GetCulture()
        {
            return _culture;
        }

        public bool WizardBased { get; set; }
        public bool AutoLearning { get; set; }
        public ProjectProperties Properties { get; set; }

        public SettingsCollection Operations { get; set; }

        public PageDefinitionCollection Pages { get; set; }

        public BatchDefinitionCollection Batches { get; set; }

        public DocumentDefinitionCollection Documents { get; set; }

        public OutputTypeCollection OutputTypes { get; set; }

        public ScriptTypeCollection ScriptTypes { get; set; }

        public DataSourceTypeCollection DataSourceTypes { get; set; }

        public ProjectParametersCollection Parameters { get; set; }

        public ImageOperations ImageOperations { get; set; }

        /// <summary>
        /// Builds a new list on each read in a fixed order: project operations, then page, document
        /// and batch operations. Operations, Pages, Documents and Batches must each be non-null,
        /// and so must every definition's Operations; a null one throws.
        /// </summary>
        public IEnumerable<Settings> AllOperations
        {
            get
            {
                List<Settings> operations = new List<Settings>();
                operations.AddRange(this.Operations);
                foreach (PageDefinition pageDef in this.Pages)
                    operations.AddRange(pageDef.Operations);
                foreach (DocumentDefinition docDef in this.Documents)
                    operations.AddRange(docDef.Operations);
                foreach (BatchDefinition batchDef in this.Batches)
                    operations.AddRange(batchDef.Operations);

                return operations;
            }
        }

        public TypesContext Context { get; private set; }

        OutputFormat _outputFormat;

        public OutputFormat OutputFormat
        {
            get => _outputFormat;

            set
            {
                _outputFormat = value;
                OnPropertyChanged("OutputFormat");
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<OutputFormat> OutputFormats { get; private set; }

        OutputDestination _outputDestination;

        public OutputDestination OutputDestination
        {
            get => _outputDestination;

            set
            {
                _outputDestination = value;
                OnPropertyChanged("OutputDestination");
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<OutputDestination> OutputDestinations { get; private set; }

        public ActivityCollection Activities { get; set; }

        public bool CanExport { get; private set; }

        /// <summary>
        /// Actualizo las propiedades que tiene que permanecer sincronizadas con los datos
        /// </summary>
        public void Refresh()
        {
            // CanExport becomes true when at least one non-null output type has one or more
            // destinations. It only changes when Refresh is called, and OutputTypes must be
            // non-null.
            CanExport = OutputTypes.Any(outputType => outputType != null && outputType.Destinations.Count > 0);
        }

        /// <summary>
        /// Borrar todos los documentos
        /// </summary>
        public void Clear()
        {
            // Each flow collection is cleared, skipping null entries, before Documents is cleared;
            // a null Documents is also tolerated.
            foreach (DataFlowCollection collection in flows)
                collection?.Clear();
            
            Documents?.Clear();
        }

        /// <summary>
        /// Runs after data-contract deserialization and calls UpdateHierarchy with the project
        /// itself.
        /// </summary>
        [OnDeserialized]
        void Deserialized(StreamingContext ctx)
        {
            this.UpdateHierarchy(this);
        }

        /// <summary>
        /// The byte layout is the UTF-16 text from WriteString, followed by the raw bytes of each
        /// .dll script under ProjectDirectory. The bytes are joined with no separators or lengths.
        /// Empty dll files add nothing. The extension test is case-sensitive, so ".DLL" is not
        /// written.
        /// </summary>
        byte[] Write(bool limited = false)
        {
            string text = WriteString(limited);
            byte[] textBytes = Encoding.Unicode.GetBytes(text);

            using (MemoryStream stream = new MemoryStream())
            {
                stream.Write(textBytes, 0, textBytes.Length);

                // Y escribo las dlls que pueda haber en el proyecto. (necesario que sea lo ultimo que se escribe)
                foreach (ScriptType scriptType in ScriptTypes)
                {
                    if (scriptType.FullPath.StartsWith(SystemVariables.ProjectDirectory, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (string.Equals(System.IO.Path.GetExtension(scriptType.FullPath), ".dll"))
                        {
                            byte[] bytes = File.ReadAllBytes(scriptType.FullPath);
                            if (bytes.Length > 0)
                                stream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// XML comes from the Write(XmlWriter, …) overload with two null arguments and the limited
        /// flag. The writer is closed in finally so its output is flushed into the StringWriter
        /// before the builder is read.
        /// </summary>
        string WriteString(bool limited = false)
        {
            StringWriter writer = new StringWriter();
            XmlWriter xml = null;
            try
            {
                xml = XmlWriter.Create(writer);
                Write(xml, null, null, limited);
            }
            finally
            {
                if (xml != null)
                    xml.Close();
            }
            StringBuilder builder = writer.GetStringBuilder();

            // A partir del 11.0.5.* solo se escribe el codigo de los .cs porque los dll ya no se guardan dentro del ipsx
            foreach (ScriptType scriptType in ScriptTypes)
                if (File.Exists(scriptType.FullPath) && scriptType.FullPath.StartsWith(SystemVariables.ProjectDirectory, StringComparison.InvariantCultureIgnoreCase))
                    if (string.Equals(System.IO.Path.GetExtension(scriptType.FullPath), ".cs") || string.Equals(System.IO.Path.GetExtension(scriptType.FullPath), ".vb"))
                        builder.Append(File.ReadAllText(scriptType.FullPath));

            return ToStringIgnoringGuids(builder.ToString());
        }

        /// <summary>
        /// Beware: This removes the guids from the serialized text.
        /// </summary>
        static string ToStringIgnoringGuids(string source)
        {
            StringBuilder destination = new StringBuilder();

            int i = 0;
            for (; i < source.Length; )
            {
                int next = source.IndexOf("guid=", i, StringComparison.InvariantCultureIgnoreCase);
                if (next == -1)
                    break;

                destination.Append(source.Substring(i, next - i));
                i = next + 43;
            }
            
            if (i < source.Length)
                destination.Append(source.Substring(i));

            return destination.ToString();
        }

        public bool Upgrade { get; private set; }
        static bool Safe { get; set; }
    }
}
