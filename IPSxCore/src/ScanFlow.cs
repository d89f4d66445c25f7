/*
 * Holds a tree of plugin settings and nested flows, builds it from XML, saves it back as XML and
 * runs it through a stream execution context. LoadSettings finds the definition file and hands it
 * to LoadDefinition, which uses ReadDefinition and ReadPlugin to create the children through
 * PluginManager factories. ReadSettings then gives each plugin its settings, found by guid
 * anywhere in the tree. A run must call Begin first, then Run (a RunOnce loop that lasts while
 * IsScanning), then End and FreeContext or Free; Abort may come in between. GlobalContext can be
 * the shared process-wide instance, and _flags is a bitset whose changes raise property
 * notifications.
 */
using IPSxCore.Extensions;
using IPSxCore.Expression;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Collections.ObjectModel;
using System.Linq;
using WPFLocalizeExtension.Engine;

namespace IPSxCore
{
    public class ScanFlow : Settings, IFlow
    {
        /// <summary>
        /// Each constant is one bit of _flags. The bit's position is its index into Attributes, so
        /// 0x100 is bit 8, "IsRepeated".
        /// </summary>
        private const UInt32 IsDefinitionLinked = 0x1;
        private const UInt32 isLocal = 0x2;
        private const UInt32 isDefinitionShared = 0x4;
        private const UInt32 isWatchingFolder = 0x8;

        private const UInt32 isReadOnly = 0x80;
        private const UInt32 isRepeated = 0x100;
        private const UInt32 isAsynchronous = 0x200;
        private const UInt32 isDebugBreak = 0x400;
        private const UInt32 isRoot = 0x800;
        private const UInt32 isDefinitionLoaded = 0x1000;
        private const UInt32 isConfigurationLoaded = 0x2000;
        private const UInt32 hasError = 0x4000;
        private const UInt32 isInputScan = 0x8000;

        /// <summary>
        /// Bitset of the boolean state bits. Only SetFlags changes it, so every change goes through
        /// the notification loop there.
        /// </summary>
        private UInt32 _flags;
        private string _name;
        /// <summary>
        /// The execution for the current run. It is null before Begin and after FreeContext, and
        /// Begin(Node) refuses to start while it is set.
        /// </summary>
        private StreamExecution _context;
        /// <summary>
        /// Children in run and write order: plugin Settings and nested ScanFlow instances.
        /// </summary>
        private readonly ObservableCollection<Settings> children = new ObservableCollection<Settings>();
        private readonly LogLevel _logLevel = LogLevel.Debug;
        private bool _tracing = false;
        /// <summary>
        /// Tracks whether OnAppEvent is subscribed to the application event, so Begin does not
        /// subscribe twice and End only unsubscribes once.
        /// </summary>
        private bool _registered;

        /// <summary>
        /// Names indexed by bit position, bits 0 through 14 (fifteen names). Reordering them would
        /// change which property is notified and which attribute WriteDefinition writes for a bit.
        /// </summary>
        private static readonly String[] Attributes = new[]
        {
            "IsLinked", "IsLocal", "IsDefinitionShared", "IsWatchingFolder",
            "reserved2", "IsDelayedExecuted", "IsDelayed", "IsReadOnly", "IsRepeated",
            "IsAsynchronous", "IsDebugBreak", "IsRoot", "IsDefinitionLoaded",
            "IsConfigurationLoaded", "HasError"
        };

        /// <summary>
        /// Sets up the writer options shared by SaveDefinition and SaveSettings. An existing
        /// instance is reused and these four options are overwritten on it.
        /// </summary>
        public static void InitializeDefaultXmlSettings()
        {
            if (XmlSettings == null)
                XmlSettings = new XmlWriterSettings();

            // Auto lets the writer decide from the content written whether it is a document or a
            // fragment.
            XmlSettings.ConformanceLevel = ConformanceLevel.Auto;
            // Disposing a writer created with these settings also closes the file stream beneath
            // it.
            XmlSettings.CloseOutput = true;
            XmlSettings.Indent = true;
            // Files written with these settings have no XML declaration.
            XmlSettings.OmitXmlDeclaration = true;
        }

        /// <summary>
        /// All other constructors chain here.
        /// </summary>
        public ScanFlow(string name, Guid guid) : base(null, guid, null)
        {
            _name = name;
            // With sharing on, the flow uses the process-wide GlobalContext instance. Otherwise
            // the property stays unset here and Begin(Node) creates a fresh one.
            if (GlobalContext.ShareContext)
                GlobalContext = GlobalContext.Instance;
        }

        /// <summary>
        /// Builds a flow with a new random guid and stores the tracing and log level options.
        /// </summary>
        public ScanFlow(string name = "", bool tracing = false, LogLevel logLevel = LogLevel.Debug) : this(name, Guid.NewGuid())
        {
            _tracing = tracing;
            _logLevel = logLevel;
        }

        /// <summary>
        /// Builds a flow whose Condition is parsed from the given expression text.
        /// </summary>
        public ScanFlow(string name, string expression) : this(name, Guid.NewGuid())
        {
            Condition = new BooleanExpression(expression);
        }

        /// <summary>
        /// Frees quietly, so exceptions from releasing the context are not rethrown from the
        /// finalizer thread.
        /// </summary>
        ~ScanFlow()
        {
            Free(true);
        }

        /// <summary>
        /// Clears every bit in mask, then ORs in set, so set should be a subset of mask. It then
        /// raises one change notification per mask bit, named by Attributes. Bits above 0x4000,
        /// including isInputScan, have no name and raise none.
        /// </summary>
        private void SetFlags(UInt32 mask, UInt32 set)
        {
            _flags &= ~mask;
            _flags |= set;
            var flag = 0x1u;
            foreach (var attr in Attributes)
            {
                if ((mask & flag) != 0)
                    OnPropertyChanged(attr);

                flag <<= 1;
            }
        }

        /// <summary>
        /// For example, SetBoolean(isRepeated, true) becomes SetFlags(0x100, 0x100), and false
        /// becomes SetFlags(0x100, 0).
        /// </summary>
        private void SetBoolean(UInt32 flag, Boolean value) => SetFlags(flag, value ? flag : 0);

        public bool IsInputScan
        {
            get => (_flags & isInputScan) != 0;
            private set => SetBoolean(isInputScan, value);
        }

        public override string NiceName => Name;
        public Summary Summary => GlobalContext.Summary;
        /// <summary>
        /// Falls back in order: the explicit name, then the definition file's name without
        /// extension, then the runtime type name. For example, DefinitionPath "flows/scan.flow"
        /// gives "scan".
        /// </summary>
        public override string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(_name))
                    return _name;
                if (!string.IsNullOrEmpty(DefinitionPath))
                    return Path.GetFileNameWithoutExtension(DefinitionPath);

                return GetType().Name;
            }
        }

        public String DefinitionPath { get; private set; }
        private String ConfigurationPath { get; set; }
        public StreamContext Context => _context;
        public GlobalContext GlobalContext { get; private set; }

        public int ChildCount => children.Count;
        public IEnumerable<Settings> Children => children;

        /// <summary>
        /// Reads one plugin element's attributes and attaches a settings object. It returns false
        /// when the element has no attributes, no type, or no factory for the type.
        /// </summary>
        private Boolean ReadPlugin(XmlReader xml, ScanFlow root)
        {
            var success = false;
            // After this the reader sits on an attribute. The caller's Read then moves past the
            // element.
            if (!xml.MoveToFirstAttribute())
                return false;

            String type = null;
            String desc = null;
            Guid guid = Guid.Empty;
            var isDisabled = false;

            do
            {
                switch (xml.Name)
                {
                    case "type":
                        type = xml.Value;
                        break;
                    case "desc":
                        desc = xml.Value;
                        break;
                    case "guid":
                        // A malformed guid is logged and left empty, so the plugin gets a fresh
                        // guid below.
                        try
                        {
                            guid = new Guid(xml.Value);
                        }
                        catch (Exception e)
                        {
                            Log.TraceException(e);
                        }

                        break;
                    case "isDisabled":
                        if (Boolean.TryParse(xml.Value, out bool value))
                            isDisabled = value;
                        break;
                    default:
                        break;
                }
            } while (xml.MoveToNextAttribute());

            if (!string.IsNullOrEmpty(type))
            {
                Settings settings = null;
                // A known guid is first looked up across the whole root tree, so existing settings
                // are reused instead of duplicated.
                if (guid == Guid.Empty)
                    guid = Guid.NewGuid();
                else
                    settings = root.Find(guid);
                // Only a guid not found in the tree creates a new plugin here. AddPlugin then also
                // adds it to this flow's children.
                if (settings == null)
                    settings = this.AddPlugin(type, guid);
                if (settings != null)
                {
                    if (!string.IsNullOrEmpty(desc))
                        settings.Description = desc;
                    // isDisabled defaults to false when the attribute is missing or does not
                    // parse.
                    settings.IsDisabled = isDisabled;
                    success = true;
                }
                else
                    Log.TraceError("Missing plugin " + type);
            }
            return success;
        }

        /// <summary>
        /// Level -1 marks the root element of a definition file, which describes this flow itself.
        /// </summary>
        private void ReadDefinition(XmlReader xml)
        {
            ReadDefinition(xml, this, -1);
        }

        /// <summary>
        /// Walks nodes from the reader's current position and returns at the first EndElement.
        /// Nested scanflow elements recurse into new child flows with level + 1. The result is
        /// false once any plugin fails, which also stops the loop.
        /// </summary>
        private Boolean ReadDefinition(XmlReader xml, ScanFlow root, int level)
        {
            // Loading replaces the previous children instead of appending to them.
            children.Clear();
            var result = true;
            // The do-while looks at the current node before reading, so the element the reader
            // already sits on is handled first.
            do
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xml.Name.ToLower())
                        {
                            case "plugin":
                                if (!ReadPlugin(xml, root))
                                    result = false;
                                break;
                            case "condition":
                                Condition = new BooleanExpression(xml);
                                break;
                            case "scanflow":
                                {
                                    String name = null;
                                    String desc = null;
                                    String iconString = null;
                                    Guid guid = Guid.Empty;
                                    // Must be captured before the MoveToAttribute calls, because
                                    // IsEmptyElement reports on the element, not on an attribute.
                                    var isEmpty = xml.IsEmptyElement;

                                    if (xml.MoveToAttribute("desc"))
                                        desc = xml.Value;

                                    if (xml.MoveToAttribute("icon"))
                                        iconString = xml.Value;

                                    // A malformed guid is logged and stays empty, so this flow
                                    // keeps its existing guid or a child gets a new one.
                                    if (xml.MoveToAttribute("guid"))
                                    {
                                        try
                                        {
                                            guid = new Guid(xml.Value);
                                        }
                                        catch (Exception e)
                                        {
                                            Log.TraceException(e);
                                        }
                                    }

                                    bool input = false;

                                    ScanFlow scanFlow;

                                    // At level -2 the element describes this flow. Missing desc
                                    // and icon values keep the current ones instead of clearing
                                    // them.
                                    if (level == -2)
                                    {
                                        level = 0;
                                        scanFlow = this;

                                        if (!string.IsNullOrEmpty(name))
                                            _name = name;
                                        if (guid != Guid.Empty)
                                            Guid = guid;
                                        if (string.IsNullOrEmpty(desc))
                                            desc = Description;
                                        if (string.IsNullOrEmpty(iconString))
                                            iconString = this.iconString;
                                    }
                                    else if (level == -1)
                                    {
                                        // At level -1, the root element of the file, the element
                                        // also describes this flow. The level moves to 0 so that
                                        // nested scanflow elements become children.
                                        _name = name;
                                        input = true;
                                        if (guid != Guid.Empty)
                                            Guid = guid;
                                        level++;
                                        scanFlow = this;
                                    }
                                    else
                                    {
                                        // At level 0 or deeper, a nested scanflow element becomes
                                        // a new DataFlow child, added before its own content is
                                        // read.
                                        if (guid == Guid.Empty)
                                            guid = Guid.NewGuid();

                                        scanFlow = new DataFlow(name, guid);
                                        AddScanFlow(scanFlow);
                                    }

                                    scanFlow.Description = desc;
                                    scanFlow.IconString = iconString;
                                    // Parsed into this flow's _tracing even when the element
                                    // belongs to a new child. A value that does not parse leaves
                                    // it false.
                                    var tracingStr = xml.GetAttribute("tracing");
                                    if (!string.IsNullOrEmpty(tracingStr))
                                        bool.TryParse(tracingStr, out _tracing);

                                    // Only new children recurse. For this flow the loop simply
                                    // goes on reading, and an empty child element has no content
                                    // to read.
                                    if (scanFlow != this && !isEmpty)
                                        scanFlow.ReadDefinition(xml, root, level + 1);
                                }
                                break;
                            default:
                                break;
                        }

                        break;
                    case XmlNodeType.Text:
                        break;
                    // The end of the current element closes this level. The caller's loop then
                    // continues after it.
                    case XmlNodeType.EndElement:
                        return result;
                }
            } while (result && xml.Read());

            return result;
        }

        /// <summary>
        /// Writes this flow as a ScanFlow element holding its attributes, its Condition and each
        /// child's definition in order. Nested flows thus become nested elements, which
        /// ReadDefinition reads back.
        /// </summary>
        public override void WriteDefinition(XmlWriter xml)
        {
            // The name is written only as a comment before the element, not as an attribute.
            if (!string.IsNullOrEmpty(_name))
                xml.WriteComment(_name);

            xml.WriteStartElement("ScanFlow");

            if (!string.IsNullOrEmpty(description))
                xml.WriteAttributeString("desc", description);
            if (!string.IsNullOrEmpty(iconString))
                xml.WriteAttributeString("icon", iconString);
            // The guid is always written so that ReadSettings can later match plugins and flows by
            // guid.
            xml.WriteAttributeString("guid", Guid.ToString());
            if (_tracing)
                xml.WriteAttributeString("tracing", _tracing.ToString());

            // Writes one true-valued attribute per set bit from bit 0 to bit 11. Once flag shifts
            // to 0x1000 the loop stops, so the loaded and error bits are never persisted.
            var flag = 0x1u;
            foreach (var attr in Attributes)
            {
                if ((_flags & flag) != 0)
                    xml.WriteAttributeString(attr.ToLowerFirstLetter(), bool.TrueString);

                flag <<= 1;
                if (flag == isDefinitionLoaded)
                {
                    break;
                }
            }

            // Written as a "Condition" element, which ReadDefinition matches without regard to
            // case.
            Condition?.Write(xml, "Condition");
            foreach (var child in children)
                child.WriteDefinition(xml);

            xml.WriteEndElement();
        }

        /// <summary>
        /// Returns false only for an empty path. A missing or malformed file throws from XmlReader.
        /// </summary>
        private bool LoadDefinition(String filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return false;

            // Set before the file is opened, so the path is kept even if reading then throws.
            DefinitionPath = filePath;
            using (var xml = XmlReader.Create(filePath))
            {
                // Skips any declaration and comments so that the first node read is the root
                // ScanFlow element.
                xml.MoveToContent();
                ReadDefinition(xml);
            }
            return true;
        }

        /// <summary>
        /// Writes the definition to filePath using the shared XmlSettings.
        /// </summary>
        public void SaveDefinition(string filePath, Boolean rename = true)
        {
            XmlWriter output = null;
            try
            {
                output = XmlWriter.Create(filePath, XmlSettings);
                WriteDefinition(output);
                output.Close();
                // DefinitionPath moves to the new file only after a write that did not throw, so a
                // failed save keeps the old path.
                if (rename)
                    DefinitionPath = filePath;
            }
            finally
            {
                output?.Dispose();
            }
        }

        /// <summary>
        /// Depth-first, pre-order search that checks this flow first, then each child and its
        /// subtree in order, and returns the first match. This is how plugins are matched by guid
        /// anywhere in the tree.
        /// </summary>
        public Settings Find(Guid guid)
        {
            if (this.Guid == guid)
                return this;

            foreach (var child in children)
            {
                if (child.Guid == guid)
                    return child;

                // Recurses into nested flows only after testing the child's own guid.
                if (child is ScanFlow scanFlow)
                {
                    var result = scanFlow.Find(guid);
                    if (result != null)
                        return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Depth-first search for the first plugin whose factory category equals category exactly,
        /// with case counting. Nested flows are searched into, never matched themselves.
        /// </summary>
        public Settings FindByCategory(String category)
        {
            foreach (var child in children)
            {
                if (child is ScanFlow scanFlow)
                {
                    var result = scanFlow.FindByCategory(category);
                    if (result != null)
                        return result;
                }
                else if (child.Factory.Category == category)
                    return child;
            }

            return null;
        }

        /// <summary>
        /// Returns the first child whose runtime type derives from type. IsSubclassOf leaves out
        /// type itself, so a child of exactly that type does not match.
        /// </summary>
        public Settings Find(System.Type type)
        {
            foreach (var child in children)
            {
                if (child.GetType().IsSubclassOf(type))
                    return child;

                // Recursion only enters children whose exact type is ScanFlow, so subclasses such
                // as DataFlow are not searched into.
                if (child.GetType() != typeof(ScanFlow))
                    continue;

                var result = ((ScanFlow)child).Find(type);
                if (result != null)
                    return result;
            }

            return null;
        }

        public IEnumerable<Settings> EnumerateChildren() => children;

        /// <summary>
        /// Lazily yields, depth-first, every plugin whose factory category matches categoryName
        /// with case ignored. This differs from FindByCategory, where case counts.
        /// </summary>
        public IEnumerable<Settings> EnumerateAllInCategory(string categoryName)
        {
            foreach (var child in children)
            {
                if (child is ScanFlow childFlow)
                {
                    var filtered = childFlow.EnumerateAllInCategory(categoryName);
                    foreach (var c in filtered)
                        yield return c;
                }
                else if(child.Factory.Category.Equals(categoryName, StringComparison.InvariantCultureIgnoreCase))
                    yield return child;
            }
        }

        /// <summary>
        /// Reads to the end of the document and hands each plugin element to the settings found by
        /// its guid. End elements do not stop the loop.
        /// </summary>
        public void ReadSettings(XmlReader xml, int level)
        {
            while (xml.Read())
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xml.Name.ToLower())
                        {
                            case "plugin":
                                // Plugin elements without a guid cannot be matched, so they are
                                // skipped with a warning.
                                String guidStr = xml.GetAttribute("guid");
                                if (string.IsNullOrEmpty(guidStr))
                                {
                                    Log.TraceWarning("No guid for plugin");
                                    break;
                                }
                                // A malformed guid is logged and stays Guid.Empty, and the lookup
                                // below then uses that empty guid.
                                Guid guid = Guid.Empty;
                                try
                                {
                                    guid = new Guid(guidStr);
                                }
                                catch (Exception e)
                                {
                                    Log.TraceException(e);
                                }
                                // Find searches the whole tree, so settings for plugins in nested
                                // flows are applied even though the settings file lists them
                                // inline.
                                var plugin = Find(guid);
                                if (plugin != null)
                                    plugin.Read(xml);
                                else
                                    Log.TraceWarning("Plugin {0} has been removed from the ScanFlow", guidStr);
                                break;
                            default:
                                break;
                        }

                        break;
                    case XmlNodeType.Text:
                        break;
                    // End elements are ignored, so nesting depth never ends the read early.
                    case XmlNodeType.EndElement:
                        break;
                }
            }
        }

        public override void WriteSettings(XmlWriter xml) => Write(xml);

        /// <summary>
        /// Nested flows write their plug-ins inline (ReadSettings finds plug-ins by guid anywhere
        /// in the tree). Volatile children are never persisted.
        /// </summary>
        public override void Write(XmlWriter xml)
        {
            foreach (var child in children)
            {
                if (child.IsVolatile)
                    continue;

                child.WriteSettings(xml);
            }
        }

        /// <summary>
        /// Loads a settings file and, if asked, its definition first, so that plugins exist before
        /// their settings are applied. It returns false when no definition could be loaded and on
        /// any exception, which is logged.
        /// </summary>
        public bool LoadSettings(String filePath, Boolean loadDefinition)
        {
            XmlReader xml = null;

            var retVal = false;
            try
            {
                xml = XmlReader.Create(filePath);
                xml.MoveToContent();
                if (loadDefinition)
                {
                    // The settings root element may name the definition file. For example,
                    // settings at "p/a.config" with scanflow="b" load "p/b.flow".
                    var scanFlow = xml.GetAttribute("scanflow");
                    if (!string.IsNullOrEmpty(scanFlow))
                    {
                        // A relative path is taken against the settings file's folder.
                        if (!Path.IsPathRooted(scanFlow))
                            scanFlow = Path.Combine(Path.GetDirectoryName(filePath), scanFlow);
                        // The ".flow" extension is added only when the path has none.
                        if (!Path.HasExtension(scanFlow))
                            scanFlow += ".flow";
                    }
                    else if (!string.IsNullOrEmpty(DefinitionPath))
                        scanFlow = DefinitionPath;
                    else
                        scanFlow = Path.ChangeExtension(filePath, ".flow");
                    // Returning here still runs the finally block, so the reader is disposed.
                    if (!LoadDefinition(scanFlow))
                        return false;
                }

                // Set before the plugins are read, so later saves without a path go back to this
                // file.
                ConfigurationPath = filePath;
                ReadSettings(xml, 0);
                retVal = true;
            }
            catch (FileNotFoundException e)
            {
                Log.TraceException(e, "LoadSettings");
            }
            catch (Exception e)
            {
                Log.TraceException(e, "LoadSettings");
            }

            finally
            {
                xml?.Dispose();
            }
            return retVal;
        }

        /// <summary>
        /// Loads settings without reloading the definition, from the config path that
        /// SystemVariables.FindConfig gives for DefinitionPath. It returns false when there is no
        /// path or no file.
        /// </summary>
        private bool LoadSettings()
        {
            var path = SystemVariables.FindConfig(DefinitionPath);
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
                return LoadSettings(path, false);
            return false;
        }

        /// <summary>
        /// Saves to ConfigurationPath when set. Otherwise it uses the definition path with
        /// ".config", so "flows/scan.flow" becomes "flows/scan.config". It throws when neither path
        /// is known.
        /// </summary>
        private void SaveSettings(bool enabledOnly = false, bool rename = true)
        {
            var path = ConfigurationPath;
            if (string.IsNullOrEmpty(path))
            {
                if (string.IsNullOrEmpty(DefinitionPath))
                    throw new ArgumentNullException(LocalizeDictionary.GetString("ConfigurationPathError"));
                path = Path.ChangeExtension(DefinitionPath, ".config");
            }
            SaveSettings(path, enabledOnly, rename);
        }

        public override void SaveSettings(String filePath) => SaveSettings(filePath, true);

        void SaveSettings(String filePath, Boolean rename) => SaveSettings(filePath, false, rename);

        /// <summary>
        /// Writes children's settings under one Settings root element. With rename true, the file
        /// becomes ConfigurationPath after the write has not thrown.
        /// </summary>
        public void SaveSettings(String filePath, Boolean enabledOnly, Boolean rename = true)
        {
            XmlWriter output = null;
            try
            {
                // Runs before the writer opens the file.
                FileIO.PrepareWrite(filePath);
                output = XmlWriter.Create(filePath, XmlSettings);
                output.WriteStartElement("Settings");
                // In enabledOnly mode only direct, enabled, non-volatile children are written;
                // nested flows are written inline through WriteSettings, as Write does.
                if (enabledOnly)
                {
                    foreach (var child in children)
                        if (!child.IsVolatile && !child.IsDisabled)
                            child.WriteSettings(output);
                }
                else
                    Write(output);
                output.WriteEndElement();
                output.Close();

                if (rename)
                    ConfigurationPath = filePath;
            }
            finally { output?.Dispose(); }
        }

        public void AddPlugin(Settings settings)
        {
            if (settings != null)
                children.Add(settings);
        }

        /// <summary>
        /// Null is ignored. Any index at or past the end appends, while a negative index makes
        /// Insert throw ArgumentOutOfRangeException.
        /// </summary>
        public void InsertPlugin(int index, Settings settings)
        {
            if (settings == null)
                return;

            if (index < children.Count)
                children.Insert(index, settings);
            else
                children.Add(settings);
        }

        /// <summary>
        /// Creates settings through the factory, giving them the guid when it is not empty. They
        /// are added to children only when the factory returned an object.
        /// </summary>
        private Settings AddPlugin(PluginFactory factory, Guid guid)
        {
            var settings = factory.CreateSettings();
            if (settings != null)
            {
                if (guid != Guid.Empty)
                    settings.Guid = guid;
                AddPlugin(settings);
            }

            return settings;
        }

        /// <summary>
        /// Returns null when PluginManager knows no factory by that name, and ReadPlugin then logs
        /// the missing plugin.
        /// </summary>
        private Settings AddPlugin(String name, Guid guid)
        {
            Settings result = null;
            var factory = PluginManager.GetFactory(name);
            if (factory != null)
                result = AddPlugin(factory, guid);
            return result;
        }

        public Settings AddPlugin(String name) => AddPlugin(name, Guid.NewGuid());

        public void AddScanFlow(ScanFlow scanFlow) => children.Add(scanFlow);

        /// <summary>
        /// Starts this flow as the top of a run that writes to output. It returns false if a run is
        /// already active (_context set) or there are no children, and otherwise returns the result
        /// of the new execution's Begin.
        /// </summary>
        public Boolean Begin(Node output)
        {
            Log.ClearExceptions();
            // Exceptions logged by a previous run are cleared before the checks, even when the
            // method returns false.
            if (_context != null || children.Count == 0)
                return false;

            // Without sharing, each run gets a fresh GlobalContext, so no state carries over from
            // the last run.
            if (!GlobalContext.ShareContext)
                GlobalContext = new GlobalContext();


            // Only direct children are searched, and only the InputScanSettings class counts here.
            // The result is null when that child does not implement IInputScanSettings.
            var inputPluginSettings = Children.FirstOrDefault(x => x is InputScanSettings) as IInputScanSettings;
            GlobalContext.Prepare(null, output, null, false, false, ScanOperation.InsertBefore, inputPluginSettings);
            // System variables and the batch name are set on the shared instance even when this
            // flow has its own GlobalContext.
            IPSxCore.GlobalContext.Instance.SetSystemVariables(inputPluginSettings);
            if (output != null)
                IPSxCore.GlobalContext.Instance.Variables["Batch.Name"] = output.Name;

            // Exporting is copied only from false to true. A flow context that is already
            // exporting stays so.
            if (IPSxCore.GlobalContext.Instance.IsExporting)
                GlobalContext.IsExporting = true;

            // Children are begun in a new execution built on this flow's GlobalContext, and
            // _context then marks the run as active.
            _context = new StreamExecution(GlobalContext);
            return _context.Begin(children);
        }

        /// <summary>
        /// Prepares GlobalContext for a run and makes sure the cache folder exists. IsInputScan
        /// becomes true when a direct child implements IInputScanSettings.
        /// </summary>
        public bool Prepare(Node input = null, Node output = null, Node insertPoint = null, bool isRescanning = false, bool isAttaching = false, ScanOperation operation = ScanOperation.InsertBefore)
        {
            var inputPluginSettings = Children.FirstOrDefault(x => x is IInputScanSettings) as IInputScanSettings;
            var retVal = GlobalContext.Prepare(input, output, insertPoint, isRescanning, isAttaching, operation, inputPluginSettings);

            if (!Directory.Exists(SystemVariables.CacheDirectory))
                Directory.CreateDirectory(SystemVariables.CacheDirectory);

            IsInputScan = inputPluginSettings != null;

            if (Children == null)
                return retVal;

            return retVal;
        }

        /// <summary>
        /// Handled events are ignored. An unhandled event named "abort" aborts this flow.
        /// </summary>
        private void OnAppEvent(AppEvent appEvent)
        {
            if (appEvent.IsHandled)
                return;

            if (appEvent.Name == "abort")
                Abort();
        }

        /// <summary>
        /// Starts this flow as a nested flow inside otherContext. With no children it returns true
        /// without making a context, and Run(StreamContext) returns early to match.
        /// </summary>
        public Boolean Begin(StreamContext otherContext)
        {
            // Subscribes once per run, and only when an application exists. End removes the
            // subscription.
            if (!_registered)
            {
                if (PluginManager.Application != null)
                {
                    PluginManager.Application.Event += OnAppEvent;
                    _registered = true;
                }
            }

            if (children.Count == 0)
                return true;

            _context = new StreamExecution(otherContext);
            return _context.Begin(children);
        }

        /// <summary>
        /// True while a context exists and its status is OK. An input scan also keeps scanning
        /// after StatusAbort, so for it Abort does not end the RunOnce loop by itself.
        /// </summary>
        public bool IsScanning => _context != null && (_context.Status == StreamContext.StatusOk || (IsInputScan && _context.Status == StreamContext.StatusAbort));

        /// <summary>
        /// Runs the children once and then calls Invalidate on the context. It needs _context, so
        /// Begin must come first.
        /// </summary>
        public void RunOnce()
        {
            // Each pass reads one file: a file skipped as invalid on the last pass stops no other.
            _context.Global.InvalidImageSkipped = false;
            _context.Run(children);
            _context.Invalidate();
        }

        /// <summary>
        /// Checks IsScanning before the first pass, so a flow that is not scanning runs nothing,
        /// and then repeats passes until the status stops it.
        /// </summary>
        private void PrivateRun()
        {
            if (!IsScanning)
                return;

            do
            {
                RunOnce();
            } while (IsScanning);
        }

        public void Run()
        {
            // The current-time variable is set once per Run call, not on each pass.
            _context.Global.SetNowVariable();
            PrivateRun();
        }

        /// <summary>
        /// With no children, Begin(StreamContext) made no context, so this returns early. Otherwise
        /// otherContext's image is copied into this flow's context before running.
        /// </summary>
        public void Run(StreamContext otherContext)
        {
            if (children.Count == 0)
                return;

            _context.CopyImage(otherContext);
            Run();
        }

        /// <summary>
        /// Non-input flows also set IsCancelling on GlobalContext. An input scan does not, and its
        /// IsScanning stays true under StatusAbort.
        /// </summary>
        public void Abort()
        {
            if (!IsInputScan)
                if (GlobalContext != null)
                    GlobalContext.IsCancelling = true;

            if (_context == null)
                return;
            // Children are aborted only when there are some, but the status is set to abort
            // whenever a context exists.
            if (children.Any())
                _context.Abort(children);
            _context.Status = StreamContext.StatusAbort;
        }

        public void End()
        {
            // Unsubscribes before the early return, so the handler is removed even for flows with
            // no children.
            if (_registered)
            {
                PluginManager.Application.Event -= OnAppEvent;
                _registered = false;
            }

            if (children.Count == 0)
                return;

            // An exception from ending the children is held until the root's global context has
            // ended, then rethrown.
            Exception exception = null;
            if (_context != null)
            {
                try
                {
                    _context.End(children);
                }
                catch (Exception e)
                {
                    exception = e;
                }
                if (_context.IsRoot)
                    _context.Global.End();
            }

            if (exception != null)
                throw exception;
        }

        /// <summary>
        /// Releases the children's context resources and invalidates the context. _context is
        /// always cleared, so a later Begin can start again.
        /// </summary>
        public void FreeContext(Boolean isQuiet = false)
        {
            if (_context == null)
                return;

            // Both steps run even when the first throws. If both throw, the second exception
            // replaces the first.
            Exception exception = null;
            try
            {
                _context.FreeContext(children);
            }
            catch (Exception e)
            {
                exception = e;
            }

            try
            {
                _context.Invalidate();
            }
            catch (Exception e)
            {
                exception = e;
            }

            _context = null;

            if (exception != null && !isQuiet)
                throw exception;
        }

        /// <summary>
        /// Frees the context, then disposes each child, logging and skipping any child that throws.
        /// Children stay in the collection after being disposed.
        /// </summary>
        public void Free(bool isQuiet = false)
        {
            Exception exception = null;
            try
            {
                // FreeContext is called non-quietly so that its exception can be caught here and
                // held. isQuiet then decides whether it is rethrown.
                FreeContext();
            }
            catch (Exception e)
            {
                exception = e;
            }

            foreach (var child in children)
            {
                try
                {
                    child.Dispose();
                }
                catch (Exception e)
                {
                    Log.TraceException(e);
                }
            }

            if (exception != null && !isQuiet)
                throw exception;

            // Not reached when an exception is rethrown, so the finalizer will still run
            // Free(true) later.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Passes the folder change to each child, and nested flows pass it on to their own
        /// children.
        /// </summary>
        public override void OnProjectPathChanged(string oldDir, string newDir)
        {
            if (children == null)
                return;

            foreach (var setting in children)
                setting.OnProjectPathChanged(oldDir, newDir);
        }

        /// <summary>
        /// Shows the same text as Name, through NiceName.
        /// </summary>
        public override string ToString() => NiceName;
    }
}
