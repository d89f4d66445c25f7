/*
 * Holds the application's process-wide settings as static state. This covers edition and branding
 * strings, a large set of boolean switches that show or hide user-interface features, and the
 * folders where data, projects, caches, jobs and icons live. Many folder paths derive from
 * GetDataDir, which joins a registry value or a Windows special folder with RootDir. Several are
 * cached in fields that InvalidateCacheVariables clears when IsSharedData, IsServer or IsService
 * change. Load reads the per-user settings file through Read and snapshots every public boolean
 * property so Reset can restore them; Write emits the same elements back, and Get publishes a
 * subset as System.* variables.
 */
#region Using directives
#region Using directives


using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Timers;
using System.Windows.Media;
using System.Xml;
#endregion
#endregion

namespace IPSxCore
{
    /// <summary>
    ///   Globals
    /// </summary>
    public static class SystemVariables
    {
        /// <summary>The registry key of the shared (project manager) installation.</summary>
        private const string ProjectManager = nameof(ProjectManager);

        /// <summary>
        /// These back ApplicationName, DisplayApplicatioName and ApplicationKey. While a field is
        /// null, its property computes a default on each read.
        /// </summary>
        private static string appName, displayAppName, applicationKey;
        /// <summary>
        /// While null, StationName falls back to GetDefaultStationName and UserName to
        /// Environment.UserName. SetDefault puts both back to null before the settings are read.
        /// </summary>
        private static string stationName, userName;

        #region < Огромное переопределение видимости элементов программы в зависимости от настроек пользователя. >

        /// <summary>
        /// Built with nameof, so the entries follow any rename of SideName and SideIcon.
        /// </summary>
        private static readonly string[] Keys =
        {
            nameof(SideName),
            nameof(SideIcon)
        };

        /// <summary>
        /// Load fills this with the value of each public boolean property after the settings file
        /// is read, and Reset writes the values back. Before the first Load it is empty, so Reset
        /// then does nothing.
        /// </summary>
        private static readonly Dictionary<string, object> Values = new Dictionary<string, object>(); // - список настраиваемых параметров

        #region < свойства >

        public static int BinarizationThreshold { get; set; } = -1;
        public static bool BinarizationSmoothing { get; set; } = true;

        public static bool EventHandling { get; set; } = true;
        public static bool RemoveTabs { get; set; } = true;
        public static bool SelectText { get; set; } = true;

        public static uint OutputDocumentPdfThreadCount { get; set; } = (uint)0;
        public static uint OutputImageResolution { get; set; } = (uint)0;
        public static uint AutoCaptureMaxUpTime { get; set; } = (uint)0;

        public static int InputFileTimeout { get; set; } = -1;

        #endregion

        /// <summary>
        /// Fills the startup defaults. Static field initializers such as Keys, Values and stationId
        /// run before this body. Read later changes only the station, user, language, folder,
        /// shared-data and scanner values, so the switches set here keep these values until other
        /// code assigns them.
        /// </summary>
        static SystemVariables()
        {
            // The cast to int comes before the division by 2, so the result truncates: 8
            // processors give 4, 5 give 2, and 2 or fewer give 1. The Threads getter returns this
            // while no count is stored.
            DefaultThreadCount = Environment.ProcessorCount > 2 ? (int)Math.Ceiling((double)Environment.ProcessorCount) / 2 : 1;

            // This is the upper bound enforced by the Threads setter. For example, 8 processors
            // give 6, while 1 or 2 processors give 2.
            MaxThreadCount = Environment.ProcessorCount > 2 ? Environment.ProcessorCount - 2 : 2;

            // HelpFile builds .chm file names from this base by appending LanguageCode or "ENU"
            // and the extension.
            HelpBaseName = "IRISmart Security";
            // The edition checks and ShowUpdates below read this value, so it must be assigned
            // before them.
            AssemblyName = "IRISPowerscan";
            ActivationMail = "activation@vendor.example";
            // The default ApplicationKey is built from Company and ApplicationName, so this value
            // moves every GetRegistryValue lookup.
            Company = "I.R.I.S.";
            Icon = "IPSxLargeImage";
            // The service's name and root as it sets them (BatchService), so the desktop switches
            // that service and its repository is the service's.
            ServiceName = "VelvaNia File Service";
            // RootDir returns this unless IsServer is set, and GetDataDir appends it, so it names
            // the per-application folder under each data root.
            AppRootDir = "VelvaNia File";

            ScaleFactorY = 1.0;
            ScaleFactorX = 1.0;
            // Read overwrites this from the scannerName element, and Write emits it only when it
            // is not blank.
            ScannerName = string.Empty;

            FastMode = true;
            FieldsPanelRefresh = true;
            StreamThumbnails = false;
            ThumbnailsRendering = false;

            NoThumbnails = false;
            DisableRefactorInDesign = false;
            DirectLoadIdrs = true;
            CompressTiffInPip = true;
            DataExtractMultiStream = false;
            EnableDragAndDropOnFields = false;
            AutoSelect = false;
            DeleteBatchOnExport = false;
            ResetTypeOnSplit = false;
            ResetFieldsOnSplit = true;
            ResetTargetOnMerge = false;
            CacheDataSource = true;
            AlwaysBinarize = false;
            AutoRotateAllImages = false;
            FingerPrintTimeOut = 0;
            FingerPrintConfidence = 0;
            ImportOffice = false;
            ImageSplitMultipageSeparation = true;

            ShowPages = true;
            ShowOutputs = true;
            ShowScripts = true;
            ShowBatches = true;
            ShowDocuments = true;
            ShowParameters = true;
            ShowDatasources = true;
            ShowOperationsInNavigation = false;
            ShowOperationsInOutputs = true;
            ShowOperationsInBatches = true;
            ShowOperationsInDocuments = true;
            ShowFieldsInPages = true;
            ShowFieldsInBatches = false;
            ShowFieldsInDocuments = false;
            ShowWizardInViewer = true;
            ShowWizardInDesigner = true;
            ShowWizardInNavigation = true;
            ShowPrint = true;
            ShowLogin = true;
            ShowManage = true;
            ShowTemplates = true;
            ShowUsers = true;
            ShowGroups = true;
            ShowFeatures = true;
            // This is an exact, case-sensitive comparison. With the AssemblyName assigned above it
            // yields false.
            ShowUpdates = AssemblyName == "IRISmart File";
            ShowAchievements = true;
            ShowUserSettings = false;
            ShowUsername = false;
            ShowPassword = false;
            ShowServer = true;
            ShowRescan = true;
            ShowAttach = true;
            ShowInsertAfter = true;
            ShowInsertBefore = true;
            ShowReorder = true;
            ShowCapture = true;
            ShowDesigner = true;
            ShowVerify = true;
            ShowCreateProject = true;
            ShowImportProject = true;
            ShowExportProject = true;
            ShowSaveAsProject = true;
            ShowDeleteProject = true;
            ShowRename = true;
            ShowAnchors = true;
            ShowCheckMarks = true;
            ShowFingerPrint = true;
            ShowTextTypes = true;
            DateVariablesAsString = false;
            OpenLastProject = true;

            CustomNaming = false;
            CustomSeparation = false;
            CustomIdentification = false;
            ShowDestinationsInNavigation = false;
            SkipWebVerify = false;

            ShowLogs = false;
            ShowLogsForced = false;
            ImportPdfAnnotations = true;
            AutoCaptureMaxUpTime = 0;

            IsMultiThreadFlow = false;
        }
        #endregion

        #region Properties

        /// <summary>
        ///   Retrieve a dictionary of <paramref name="variables" /> that are global to the application.
        /// </summary>
        /// <param name="variables"></param>
        public static void Get(VariableCollection variables, IInputScanSettings inputScanSetting)
        {
            // When Core.Context supplies a culture, System.Now is the current time in that
            // culture's long time pattern with milliseconds added, so "HH:mm:ss" becomes
            // "HH:mm:ss.fff". Otherwise it is the Now property, a short time string in the
            // thread's current culture.
            if (Core.Context != null && Core.Context.GetCulture()?.Info != null)
                variables[@"System.Now"] = DateTime.Now.ToString(FormatAddMilliseconds(Core.Context.GetCulture().Info.DateTimeFormat.LongTimePattern), Core.Context.GetCulture().Info);
            else
                variables[@"System.Now"] = Now;

            // Uses the context culture's short date pattern when available. Without it, Today
            // supplies the thread culture's short date string.
            if (Core.Context != null && Core.Context.GetCulture()?.Info != null)
                variables[@"System.Today"] = DateTime.Today.ToString(Core.Context.GetCulture().Info.DateTimeFormat.ShortDatePattern, Core.Context.GetCulture().Info);
            else
                variables[@"System.Today"] = Today;

            // Gives the name read from settings when one was loaded, otherwise the Environment
            // user name.
            variables[@"System.UserName"] = UserName;
            variables[@"System.UserLanguage"] = LanguageCode2Letters;                       // used for OCR:TwoLetterISOLanguageName
            // Comes from the owner of an explorer process, a different source from UserName, and
            // is an empty string when that lookup fails.
            variables[@"System.WindowsUserName"] = WindowsUserName;
            variables[@"System.MachineName"] = MachineName;
            // Both project entries are written only when a project name is set; otherwise they are
            // left untouched.
            string projectName = ProjectName;
            if (!string.IsNullOrEmpty(projectName))
            {
                variables[@"System.ProjectName"] = projectName;
                // In a service the project folder is resolved under UserDataDir, which can be
                // assigned per user, instead of under GetDataDir.
                variables[@"System.ProjectDirectory"] = IsService 
                    ? GetUserProjectDirectory(projectName) 
                    : GetProjectDirectory(projectName); // used in TextDump
            }
            // Follows the same service rule: GetUserInputDir uses UserDataDir, and GetInputDir
            // uses the data folder.
            variables["System.InputDirectory"] = IsService ? GetUserInputDir() : GetInputDir();
            variables[@"System.OutputDirectory"] = UserDocuments;
            // Reading these getters tries to create a missing folder and ignores any failure, so
            // the paths may not exist.
            variables["System.DefaultImportDirectory"] = DefaultImportDirectory;
            variables["System.DefaultExportDirectory"] = DefaultExportDirectory;

            // Get Special Windows Folders
            variables[@"System.MyDesktop"] = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            variables[@"System.MyPictures"] = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            variables[@"System.MyDocuments"] = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // The Common* folders belong to all users, unlike the three per-user entries above.
            variables[@"System.Desktop"] = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
            variables[@"System.Pictures"] = Environment.GetFolderPath(Environment.SpecialFolder.CommonPictures);
            variables[@"System.Documents"] = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);

            // Get Environment Variables
            variables[@"System.NewLine"] = Environment.NewLine;

            // Get Scanner Data from OCR engine
            if (inputScanSetting != null)
            {
                // Copied only when scan settings are passed. With a null argument no scanner keys
                // are written.
                variables["System.ScannerManufacturer"] = inputScanSetting.ScannerManufacturer;
                variables["System.ScannerProductName"] = inputScanSetting.ScannerProductName;
                variables["System.ScannerSerialNumber"] = inputScanSetting.ScannerSerialNumber;
                variables["System.ScannerMaximumResolution"] = inputScanSetting.ScannerMaximumResolution;
            }
        }

        /// <summary>
        /// Clears station, user and language values before Read fills them. It sets the cache,
        /// import and export folders to their defaults only while they are still empty, so folders
        /// already assigned survive a reload. It writes the fields directly, bypassing the setters'
        /// folder checks.
        /// </summary>
        private static void SetDefault()
        {
            stationId = -1;
            stationName = null;
            userName = null;


            LanguageCode = null;
            LanguageCode2Letters = null;

            // SetDefaultCacheDirectory stores CacheRootDirectory, which itself derives from
            // GetDataDir.
            if (string.IsNullOrEmpty(cacheDirectory))
                SetDefaultCacheDirectory();

            if (string.IsNullOrEmpty(defaultImportDirectory))
                SetDefaultImportDirectory();

            if (string.IsNullOrEmpty(defaultExportDirectory))
                SetDefaultExportDirectory();
        }

        /// <summary>
        /// Expects the reader on the UserSettings start element, as Load leaves it. Each child
        /// element's text is matched case-insensitively by element name against the known settings,
        /// and unknown elements are read and ignored. The loop stops when the reader climbs back to
        /// the starting depth at the UserSettings end tag, or when input runs out.
        /// </summary>
        private static void Read(XmlReader xml)
        {
            SetDefault();
            // This is the depth of UserSettings itself. Its children are deeper, so returning to
            // this depth ends the loop.
            var depth = xml.Depth;
            bool advanced;
            // In a do-while, continue jumps straight to the loop condition, so skipped nodes still
            // advance through xml.Read().
            do
            {
                advanced = false;
                // Whitespace, comments and end tags are passed over here.
                if (xml.NodeType != XmlNodeType.Element)
                    continue;

                var elementKey = xml.Name;
                // The container carries no setting itself. Skipping it moves the reader onto its
                // first child.
                if (string.Equals(elementKey, "UserSettings", StringComparison.InvariantCultureIgnoreCase))
                    continue;

                // A start element has an empty Value, so the text comes from ReadElementString.
                // That call also moves the reader past the element, so the loop's own Read is
                // then skipped.
                var elementValue = xml.Value;
                // An element that holds child elements makes ReadElementString throw. Load catches
                // that, so values assigned before the error stay in place.
                if (string.IsNullOrEmpty(elementValue))
                {
                    elementValue = xml.ReadElementString();
                    advanced = true;
                }

                // The names come from nameof on the backing fields and so match what Write emits;
                // for example, <stationId>3</stationId> sets StationId to 3. A non-integer value
                // leaves the -1 set by SetDefault.
                if (string.Equals(elementKey, nameof(stationId), StringComparison.InvariantCultureIgnoreCase))
                {
                    if (int.TryParse(elementValue, out int iValue))
                        StationId = iValue;
                }
                else if (string.Equals(elementKey, nameof(stationName), StringComparison.InvariantCultureIgnoreCase))
                    StationName = elementValue;
                else if (string.Equals(elementKey, nameof(userName), StringComparison.InvariantCultureIgnoreCase))
                    UserName = elementValue;
                else if (string.Equals(elementKey, nameof(userProfile), StringComparison.InvariantCultureIgnoreCase))
                    UserProfile = elementValue;
                else if (string.Equals(elementKey, "language", StringComparison.InvariantCultureIgnoreCase))
                    LanguageCode = elementValue;
                else if (string.Equals(elementKey, "language2Letters", StringComparison.InvariantCultureIgnoreCase))
                    LanguageCode2Letters = elementValue;
                else if (string.Equals(elementKey, nameof(defaultImportDirectory), StringComparison.InvariantCultureIgnoreCase))
                    DefaultImportDirectory = elementValue;
                else if (string.Equals(elementKey, nameof(defaultExportDirectory), StringComparison.InvariantCultureIgnoreCase))
                    defaultExportDirectory = elementValue;
                else if (string.Equals(elementKey, "sharedData", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Assigning through IsSharedData clears the cached dataDir, jobsDir and
                    // repository path whenever the flag changes. A dataDir or jobsDir element
                    // placed before a sharedData element that flips the flag is therefore
                    // discarded; Write emits sharedData first, which keeps this order.
                    // bool.TryParse accepts "True" or "false" in any letter case.
                    if (bool.TryParse(elementValue, out bool sharedData))
                        IsSharedData = sharedData;
                }
                else if (string.Equals(elementKey, "dataDir", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Stored as given, without RootDir appended, because GetDataDir returns a
                    // cached value unchanged. The path becomes the root of every folder derived
                    // from the data folder.
                    dataDir = elementValue;
                }
                else if (string.Equals(elementKey, "jobsDir", StringComparison.InvariantCultureIgnoreCase))
                    jobsDir = elementValue;
                else if (string.Equals(elementKey, "scannerName", StringComparison.InvariantCultureIgnoreCase))
                    ScannerName = elementValue;
            } while ((advanced || xml.Read()) && xml.Depth > depth);
        }

        /// <summary>
        /// Reads the per-user settings file, first copying the settings.xml from the install folder
        /// when the user has none. A parse failure is logged, and whatever was read before it is
        /// kept; with no file at all, only SetDefault runs. Afterwards every public boolean
        /// property is snapshotted for Reset.
        /// </summary>
        public static void Load()
        {
            // UserSettings depends on GetDataDir, so IsSharedData, IsServer and RenameApplication
            // must already be applied. Read itself can change IsSharedData, after which
            // UserSettings may point to another file.
            string path = UserSettings;
            if (!File.Exists(path))
            {
                // InstallDir has had its trailing backslash removed, so Combine inserts exactly
                // one separator.
                string defaultPath = Path.Combine(InstallDir, "settings.xml");
                if (File.Exists(defaultPath))
                    FileIO.CopyFile(defaultPath, path, CopyFlags.Update, null, 5);
            }

            if (File.Exists(path))
            {
                XmlReader reader = null;
                try
                {
                    reader = XmlReader.Create(path);
                    // Moves the reader onto the UserSettings element that Read expects. If there
                    // is none, the reader reaches the end and Read only applies SetDefault.
                    reader.ReadToFollowing("UserSettings");
                    Read(reader);
                }
                catch (Exception e)
                {
                    Log.TraceException(e);
                }
                finally
                {
                    // Closing in finally releases the file even when Read throws.
                    reader?.Close();
                }
            }
            else
                SetDefault();

            // GetProperties returns only public properties, so the snapshot covers the public
            // static bool switches, including IsSharedData, IsServer and IsService. It is taken
            // after reading, so Reset returns to the loaded state rather than to the constructor
            // defaults.
            System.Type type = typeof(SystemVariables);
            foreach (PropertyInfo property in type.GetProperties())
            {
                // IsPublic holds for System.Boolean, so the full-name comparison is the test that
                // actually selects the properties.
                if (property.PropertyType.IsPublic && property.PropertyType.FullName == "System.Boolean")
                    Values[property.Name] = property.GetValue(type);
            }
        }

        /// <summary>
        /// Writes each snapshot value back through its setter. The three flags with change checks
        /// clear the cached folder paths when the restored value differs from the current one.
        /// </summary>
        public static void Reset()
        {
            System.Type type = typeof(SystemVariables);
            foreach (string key in Values.Keys)
            {
                type.GetProperty(key).SetValue(type, Values[key]);
            }
        }

        /// <summary>
        /// Emits a whole document with one UserSettings element whose children use the names Read
        /// recognises. Blank strings and a negative stationId are left out, so reading the file
        /// back restores the defaults for them. sharedData is always written, and it precedes
        /// dataDir and jobsDir.
        /// </summary>
        public static void Write(XmlWriter xml)
        {
            xml.WriteStartDocument();
            xml.WriteStartElement("UserSettings");

            // Reads the fields rather than the properties, so fallbacks such as the machine name
            // or the Environment user name are not persisted.
            if (stationId >= 0)
                xml.WriteElementString(nameof(stationId), stationId.ToString());

            if (!string.IsNullOrWhiteSpace(stationName))
                xml.WriteElementString(nameof(stationName), stationName);

            if (!string.IsNullOrWhiteSpace(userName))
                xml.WriteElementString(nameof(userName), userName);

            if (!string.IsNullOrWhiteSpace(LanguageCode))
                xml.WriteElementString("language", LanguageCode);

            if (!string.IsNullOrWhiteSpace(LanguageCode2Letters))
                xml.WriteElementString("language2Letters", LanguageCode2Letters);

            if (!string.IsNullOrWhiteSpace(defaultImportDirectory))
                xml.WriteElementString("defaultImportDirectory", defaultImportDirectory);

            if (!string.IsNullOrWhiteSpace(defaultExportDirectory))
                xml.WriteElementString("defaultExportDirectory", defaultExportDirectory);

            // bool.ToString yields "True" or "False", which bool.TryParse in Read accepts.
            xml.WriteElementString("sharedData", isSharedData.ToString());

            if (!string.IsNullOrWhiteSpace(dataDir))
                xml.WriteElementString("dataDir", dataDir);

            if (!string.IsNullOrWhiteSpace(jobsDir))
                xml.WriteElementString("jobsDir", jobsDir);

            if (!string.IsNullOrWhiteSpace(ScannerName))
                xml.WriteElementString("scannerName", ScannerName);

            xml.WriteEndElement();
            xml.WriteEndDocument();
        }

        /// <summary>
        /// True when either the executable name or the root folder name starts with the given
        /// prefix. With the constructor's values, both tests fail and this returns false.
        /// </summary>
        public static bool IRISmart()
        {
            return AssemblyName.StartsWith("IRISmart") || AppRootDir.StartsWith("IRISmart");
        }

        /// <summary>The Express edition.</summary>
        public static bool VelvaNia()
        {
            // Applies the same test with a second prefix. With the constructor's values it is true
            // through AppRootDir.
            return AssemblyName.StartsWith("VelvaNia") || AppRootDir.StartsWith("VelvaNia");
        }

        public static string GetApplicationDir() => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Prefers the InstallDir registry value, first from the current user hive and then from
        /// the machine hive. A null or empty value falls back to the application base folder.
        /// </summary>
        public static string InstallDir
        {
            get
            {
                string path = GetRegistryValue("InstallDir");
                if (string.IsNullOrEmpty(path))
                    path = GetApplicationDir();

                //remove last slash
                int i = path.Length - 1;
                // Removes one trailing backslash, so "C:\Apps\Tool\" becomes "C:\Apps\Tool". A
                // path ending in two backslashes keeps one of them.
                if (path[i] == '\\')
                    path = path.Substring(0, i);

                return path;
            }
        }

        public static string PhantomJsDir => Path.Combine(InstallDir, "PhantomJS");


        /// <summary>
        /// Adds ".exe" when the name has no extension and places relative names in InstallDir, so
        /// "convert" gives InstallDir\convert.exe. A rooted "C:\bin\x.cmd" is returned unchanged,
        /// and null or empty input throws ArgumentNullException.
        /// </summary>
        public static string GetExecutable(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            if (!Path.HasExtension(path))
                path += ".exe";

            return Path.IsPathRooted(path) ? path : Path.Combine(InstallDir, path);
        }

        /// <summary>
        /// Lies under the shared data root rather than GetDataDir, so it is the same for every user
        /// of the machine.
        /// </summary>
        public static string AppSettingsDir => Path.Combine(GetSharedDataDir(), RootDir);

        /// <summary>
        /// This is the file Load reads. Its location follows GetDataDir, so IsSharedData and
        /// IsServer change which file is used.
        /// </summary>
        public static string UserSettings => Path.Combine(GetDataDir(), @"settings.xml");

        public static string JobManagerSettings => Path.Combine(GetDataDir(), @"jobManagerSettings.xml");

        public static string ProjectManagerSettingsDir => Path.Combine(GetDataDir(), "ProjectManager", "Settings");

        /// <summary>
        /// Cached after the first read and cleared by InvalidateCacheVariables. It always starts
        /// from GetSharedDataDir regardless of IsSharedData, although RootDir still follows
        /// IsServer.
        /// </summary>
        private static string defaultRepositoryPath;
        public static string DefaultRepositoryPath
        {
            get
            {
                if (!string.IsNullOrEmpty(defaultRepositoryPath))
                    return defaultRepositoryPath;

                // prepare base path:
                var defaultRepositoryDir = GetSharedDataDir();
                defaultRepositoryPath = Path.Combine(defaultRepositoryDir, RootDir);
                return defaultRepositoryPath;
            }
        }

        public static bool ScanAfterValidation { get; set; }
        public static bool StrictIndexEvaluation { get; set; }
        public static bool StrictIndexValidation { get; set; }

        public static bool AllowSplitMergeInViewer { get; set; }

        public static bool DateVariablesAsString { get; set; }

        public static bool ImageSplitMultipageSeparation { get; set; }
        public static bool ImportOffice { get; set; }
        public static bool ImageFiltering { get; set; }
        public static bool ColorMatching { get; set; }
        public static bool AnchorShapeSelection { get; set; }
        /// <summary>
        ///   Show(true) or Hide(false) elements in user interface
        /// </summary>
        public static bool ShowPages { get; set; }

        public static bool ShowOutputs { get; set; }
        public static bool ShowScripts { get; set; }
        public static bool ShowBatches { get; set; }
        public static bool ShowDocuments { get; set; }
        public static bool ShowParameters { get; set; }
        public static bool ShowDatasources { get; set; }

        public static bool ShowOperationsInNavigation { get; set; }
        public static bool ShowOperationsInOutputs { get; set; }
        public static bool ShowOperationsInBatches { get; set; }
        public static bool ShowOperationsInDocuments { get; set; }

        public static bool ShowFieldsInPages { get; set; }
        public static bool ShowFieldsInBatches { get; set; }
        public static bool ShowFieldsInDocuments { get; set; }

        public static bool ShowWizardInViewer { get; set; }
        public static bool ShowWizardInDesigner { get; set; }
        public static bool ShowWizardInNavigation { get; set; }

        public static bool ShowDestinationsInNavigation { get; set; }

        public static bool ShowPrint { get; set; }
        public static bool ShowLogin { get; set; }
        public static bool ShowManage { get; set; }
        public static bool ShowTemplates { get; set; }
        public static bool ShowUsers { get; set; }
        public static bool ShowGroups { get; set; }
        public static bool ShowUpdates { get; set; }
        public static bool ShowFeatures { get; set; }
        public static bool ShowAchievements { get; set; }
        public static bool ShowUserSettings { get; set; }
        public static bool ShowUsername { get; set; }
        public static bool ShowPassword { get; set; }
        public static bool ShowServer { get; set; }

        public static bool ShowRescan { get; set; }
        public static bool ShowAttach { get; set; }
        public static bool ShowInsertAfter { get; set; }
        public static bool ShowInsertBefore { get; set; }
        public static bool ShowReorder { get; set; }
        public static bool ShowCapture { get; set; }
        public static bool ShowDesigner { get; set; }
        public static bool ShowVerify { get; set; }

        public static bool ShowCreateProject { get; set; }
        public static bool ShowImportProject { get; set; }
        public static bool ShowExportProject { get; set; }
        public static bool ShowSaveAsProject { get; set; }
        public static bool ShowDeleteProject { get; set; }
        public static bool ShowRename { get; set; }

        public static bool ShowAnchors { get; set; }
        public static bool ShowCheckMarks { get; set; }
        public static bool ShowFingerPrint { get; set; }
        public static bool ShowTextTypes { get; set; }

        public static bool ShowLogs { get; set; }
        public static bool ShowLogsForced { get; set; }



        public static bool ExportAll { get; set; }
        public static bool ExportValueNotKey { get; set; }
        public static bool DisableEnhancedNaming { get; set; }


        /// <summary>
        /// Starts the thumbnails at the begining of the process so the ui doesn't get blocked. <see cref="Batch.CaptureSurveyor.Start" >
        /// </summary>
        public static bool FastMode { get; set; }
        /// <summary>
        /// On UpdateInputThumbnail, reexecute Panel.FillFields
        /// </summary>
        public static bool FieldsPanelRefresh { get; set; }


        /// <summary>
        /// This has no effect as thumbnails are never streamable.
        /// </summary>
        public static bool StreamThumbnails { get; set; }

        public static bool ThumbnailsRendering { get; set; }

        public static bool DisableRefactorInDesign { get; set; }

        public static bool EnableDragAndDropOnFields { get; set; }

        public static bool NoThumbnails { get; set; }

        public static bool DirectLoadIdrs { get; set; }

        public static bool CompressTiffInPip { get; set; }

        public static bool DataExtractMultiStream { get; set; }

        //program settings
        public static bool SideName { get; set; }
        public static bool SideIcon { get; set; }

        public static bool ResetTypeOnSplit { get; set; }
        public static bool ResetFieldsOnSplit { get; set; }
        public static bool ResetTargetOnMerge { get; set; }

        public static int FingerPrintTimeOut { get; set; }

        public static int FingerPrintConfidence { get; set; }

        public static bool DeleteBatchOnExport { get; set; }

        public static bool AutoSelect { get; set; }

        public static bool AlwaysBinarize { get; set; }
        public static bool AutoRotateAllImages { get; set; }

        public static bool CollisionHandlingAppend { get; set; }

        public static bool CacheDataSource { get; set; }
        public static bool OpenLastProject { get; set; }

        public static bool CustomNaming { get; set; }
        public static bool CustomSeparation { get; set; }
        public static bool CustomIdentification { get; set; }

        public static double ScaleFactorX { get; set; }
        public static double ScaleFactorY { get; set; }

        public static string Icon { get; set; }

        public static string Safenet { get; set; }

        public static Color ThemeColor { get; set; }

        public static Color UserColor { get; set; }

        public static string Company { get; set; }

        public static bool SkipWebVerify { get; set; }

        //Phantom JS

        public static bool UsePhantomJsPdfConverter { get; set; }

        public static ulong OutputDocumentMaximumMemoryConsumption { get; set; }

        public static bool IsMultiThreadFlow { get; set; }
        public static bool SkipInvalidImages { get; set; }

        public static bool DottedLineHighlights { get; set; }
        public static bool ImportPdfAnnotations { get; set; }

        public static bool BinarizationAdvanced { get; set; }
        public static bool OldOutputFormat { get; set; }
        public static uint OutputDocumentThreadMemoryUsage { get; set; }
        public static uint OutputDocumentThreadMemoryUsageImageLoading { get; set; }

        /// <summary>Names of the scanner buttons that start and stop a scan, as the native plug-in reports them.</summary>
        public static string StartScanButton { get; set; } = "StartScanButton";
        public static string StopScanButton { get; set; } = "StopScanButton";

        /// <summary>Suffix of the native scan plug-in file ("DraneTia.Input.Scan" + DllND).</summary>
        public static string DllND => ".dll";

        #endregion

        #region Application Identification

        public static string ApplicationName
        {
            get
            {
                // An explicit name, set by RenameApplication or a caller, wins. Otherwise the name
                // comes from the AppDomain friendly name, recomputed on every read.
                if (appName != null)
                    return appName;

                // For an executable, the friendly name is usually its file name, so
                // "Tool.vshost.exe" and "Tool.exe" both become "Tool" once the extension is
                // dropped.
                var name = AppDomain.CurrentDomain.FriendlyName.Replace(".vshost.exe", "");
                return Path.GetFileNameWithoutExtension(name);
            }
            set => appName = value;
        }

        /// <summary>
        /// The Global\ prefix places the name in the machine-wide kernel object namespace, so every
        /// session sees the same object. Spaces become hyphens, so "My Tool" gives
        /// "Global\My-ToolBackgroundActivity".
        /// </summary>
        public static string ActivitySemaphore => $@"Global\" + $"{ApplicationName.Replace(' ', '-')}BackgroundActivity";


        private static string _processName;
        public static string ProcessName
        {
            get
            {
                // Cached on first read. The Process object is disposed as soon as its name has
                // been taken.
                if (!string.IsNullOrEmpty(_processName))
                    return _processName;

                using (var process = Process.GetCurrentProcess())
                {
                    _processName = process.ProcessName.Replace(".vshost", string.Empty);
                }

                return _processName;
            }
        }

        /// <summary>
        ///   Main executable file name
        /// </summary>
        public static string AssemblyName { get; set; }

        public static string ActivationMail { get; set; }

        public static string HelpBaseName { get; set; }

        public static string DisplayApplicatioName
        {
            // Falls back to ApplicationName while no display name has been assigned.
            get => displayAppName ?? ApplicationName;
            set => displayAppName = value;

        }

        public static Version ApplicationVersion
        {
            // Reports the version of the process's entry assembly, not of this library.
            get => Assembly.GetEntryAssembly().GetName().Version;
        }

        public static string ApplicationKey
        {
            // Without an explicit key, the path is SOFTWARE\<Company>\<ApplicationName>, rebuilt
            // on each read so a later RenameApplication changes it.
            get => applicationKey ?? @"SOFTWARE\" + $"{Company}" + "\\" + $"{ApplicationName}";
            set
            {
                // Only the first non-null assignment sticks; later ones are ignored, and assigning
                // null leaves the default in use.
                if (applicationKey == null)
                    applicationKey = value;
            }
        }

        public static string HelpFile
        {
            get
            {
                // First looks for an HTML help folder named after the two-letter code of the
                // thread culture under the common application data folder and RootDir, for example
                // Help\Help_de\index.htm.
                string helpFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), RootDir, @"Help\Help_" + CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
                string helpPath = System.IO.Path.Combine(helpFolder, @"index.htm");
                // When that folder is missing, a running process whose name starts with the fixed
                // prefix switches the result to a .chm file in InstallDir. Otherwise the English
                // HTML path is returned without checking that it exists.
                if (!Directory.Exists(helpFolder))
                {
                    Process[] processes = Process.GetProcesses();
                    foreach (Process process in processes)
                    {
                        if (process.ProcessName.StartsWith("IRISmart"))
                        {
                            var folder = InstallDir;
                            // Uses the three-letter LanguageCode, so the name is the base plus
                            // "FRA.chm" for French, falling back to the "ENU" file. A null
                            // LanguageCode gives just the base plus ".chm".
                            helpPath = Path.Combine(folder, HelpBaseName + LanguageCode + ".chm");
                            if (!File.Exists(helpPath))
                                helpPath = Path.Combine(folder, HelpBaseName + "ENU.chm");
                            return helpPath;
                        }
                    }
                    helpFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), RootDir, @"Help\Help_en");
                    helpPath = System.IO.Path.Combine(helpFolder, @"index.htm");
                }
                return helpPath;
            }
        }

        /// <summary>
        /// GetDataDir, Enumerate and other paths append this folder name, so toggling IsServer
        /// moves all of them.
        /// </summary>
        public static string RootDir => IsServer ? ServerRootDir : AppRootDir;

        public static string AppRootDir { get; set; }

        private const string serverRootDir = "IPS12Server";
        public static string ServerRootDir => serverRootDir;

        #endregion

        #region repository

        public static string ServiceName { get; set; }

        #endregion

        #region < station >

        /// <summary>
        /// -1 means no station number. GetDefaultStationName and Write treat any negative value
        /// that way.
        /// </summary>
        private static int stationId = -1;

        public static string StationName
        {
            get => stationName ?? GetDefaultStationName();
            set => stationName = value;
        }

        public static int StationId { get => stationId; set => stationId = value; }

        #endregion

        #region Properties

        /// <summary>
        ///   Computer DNS name
        /// </summary>
        public static string MachineName => Environment.MachineName;

        /// <summary>
        ///   Windows user name
        /// </summary>
        public static string UserName { get => userName ?? Environment.UserName; set => userName = value; }

        private static string userProfile;
        /// <summary>
        /// Until a value is assigned, for instance by Read from userProfile, the getter returns the
        /// running account's profile folder.
        /// </summary>
        public static string UserProfile { get => userProfile ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile); set => userProfile = value; }

        private static string userDocuments;
        /// <summary>
        /// Get publishes this property as System.OutputDirectory.
        /// </summary>
        public static string UserDocuments { get => userDocuments ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal); set => userDocuments = value; }

        private static CultureInfo userCulture;
        /// <summary>
        /// Until assigned, it is recomputed from Culture.GetUserDefaultCulture on every read.
        /// </summary>
        public static CultureInfo UserCulture { get => userCulture ?? Culture.GetUserDefaultCulture(); set => userCulture = value; }

        /// <summary>
        /// This is a write-only shortcut. new CultureInfo throws CultureNotFoundException for an
        /// unknown name, leaving UserCulture unchanged.
        /// </summary>
        public static string UserCultureName { set => UserCulture = new CultureInfo(value); }

        public static string SharedDocuments => Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);

        /// <summary>
        /// Routed through GetUserFolderPath, so a non-interactive process maps its own Pictures
        /// folder into UserProfile.
        /// </summary>
        public static string UserPictures => GetUserFolderPath(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));

        public static string SharedPictures => Environment.GetFolderPath(Environment.SpecialFolder.CommonPictures);

        public static string WindowsUserName
        {
            get
            {
                // Asks the first explorer process found for its owner's account name. Returns an
                // empty string when there is none or when any step throws, such as access to the
                // process handle being denied.
                var userName = string.Empty;
                try
                {
                    var processRequester = Process.GetProcessesByName("explorer");
                    if (processRequester.Length > 0)
                    {
                        if (processRequester[0] != null)
                            userName = GetProcessUserName(processRequester[0]);
                    }
                }
                catch
                {
                }
                return userName;
            }
        }

        /// <summary>
        /// This is TOKEN_QUERY, the access right requested when opening the process token.
        /// </summary>
        private const uint TokenQuery = 0x0008;

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        private static string GetProcessUserName(Process process)
        {
            // Returns an empty string when the token cannot be opened. process.Handle itself can
            // throw, which WindowsUserName catches.
            if (!OpenProcessToken(process.Handle, TokenQuery, out IntPtr token))
                return string.Empty;
            try
            {
                using (var identity = new WindowsIdentity(token))
                {
                    var name = identity.Name;
                    return name.Substring(name.LastIndexOf('\\') + 1);
                }
            }
            finally
            {
                // The token handle is closed in finally even if WindowsIdentity throws.
                CloseHandle(token);
            }
        }

        public static bool IsUserAdministrator()
        {
            // Returns false when the current identity cannot be obtained or the role check throws.
            // The identity is disposed in every case.
            bool isAdmin = false;
            WindowsIdentity user = null;
            try
            {
                user = WindowsIdentity.GetCurrent();
                if (user != null)
                {
                    WindowsPrincipal principal = new WindowsPrincipal(user);
                    isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
                }
            }
            catch
            {
                //ignored
            }
            finally
            {
                user?.Dispose();
            }

            return isAdmin;
        }


        public static string ScannerName { get; set; }

        public static string ScannerTimeout { get; set; }

        /// <summary>
        ///   Three letter iso language name: PT, ENU...
        /// </summary>
        public static string LanguageCode { get; private set; }

        /// <summary>
        ///   Two letter iso language name: PT, EN...
        /// </summary>
        public static string LanguageCode2Letters { get; private set; }

        public static string RecycledDirectory => Path.Combine(GetDataDir(), "Recycled");

        private static string jobsDir;
        /// <summary>
        /// Reading goes through GetJobsDir, which fills the field on first use. Assigning a blank
        /// value makes the next read resolve the folder again.
        /// </summary>
        public static string JobsDir { get=> GetJobsDir(); set => jobsDir = value; }

        public static string TempDir => Path.Combine(GetDataDir(), SystemVariables.tempDir);

        public static string BackupDir => Path.Combine(GetDataDir(), SystemVariables.backupDir);

        const string cacheDir = "Cache";
        /// <summary>
        /// This is the root for working cache folders. CacheDirectory defaults to it, and
        /// NewCacheDirectory creates subfolders inside it.
        /// </summary>
        public static string CacheRootDirectory => Path.Combine(GetDataDir(), SystemVariables.cacheDir);

        private static string cacheDirectory;
        public static string CacheDirectory
        {
            get => cacheDirectory ?? CacheRootDirectory;
            set
            {
                // An empty value restores the root default, and a value equal to the current one,
                // ignoring case, changes nothing. A relative value is placed under
                // CacheRootDirectory, so "jobA" becomes <data folder>\Cache\jobA.
                if (string.IsNullOrEmpty(value))
                    SetDefaultCacheDirectory();
                else if(!value.Equals(cacheDirectory, StringComparison.InvariantCultureIgnoreCase)) //IPS12-8322.
                {
                    // Make sure the directory exists
                    if (!Path.IsPathRooted(value))
                        value = Path.Combine(CacheRootDirectory, value);

                    // A new folder is created. An existing one is probed by writing a uniquely
                    // named file, so a folder that cannot be written makes AppendAllText throw
                    // before the field changes.
                    if (!Directory.Exists(value))
                        Directory.CreateDirectory(value);
                    else
                    {
                        //IPS12-9343.
                        var testFile = Path.Combine(value, $"{ System.Guid.NewGuid() }.txt");
                        File.AppendAllText(testFile, "test");
                        try
                        {
                            // A failed delete is ignored and leaves the probe file behind, since
                            // the write has already proved access.
                            File.Delete(testFile);
                        }
                        catch
                        {
                            // IPS12-3207.Ignored
                        }
                    }

                    // Stores the rooted form, so later reads return the full path.
                    cacheDirectory = value;
                }
            }
        }

        const string tempDir = "Temp";

        const string backupDir = "Backup";

        const string thumbnailsDir = "Thumbnails";
        public static string ThumbnailsDir => Path.Combine(GetDataDir(), SystemVariables.thumbnailsDir);

        public static void SetLanguageCodes(CultureInfo culture)
        {
            // Null leaves both codes as they were. Otherwise both are upper-cased, so a French
            // culture gives "FRA" and "FR"; Write persists them, and Get publishes the two-letter
            // code.
            if (culture == null)
                return;

            LanguageCode = culture.ThreeLetterISOLanguageName.ToUpper();
            LanguageCode2Letters = culture.TwoLetterISOLanguageName.ToUpper();
        }

        private static string defaultImportDirectory;
        public static string DefaultImportDirectory
        {
            get
            {
                // Tries to create a missing folder on every read and swallows failures, including
                // the exception for a null field. The path is returned whether or not it exists.
                if (!Directory.Exists(defaultImportDirectory))
                {
                    try
                    {
                        Directory.CreateDirectory(defaultImportDirectory);
                    }
                    catch
                    {
                    }
                }

                return defaultImportDirectory;
            }

            set
            {
                // An empty value resets the folder to Documents\Import, and a value unchanged
                // apart from letter case is skipped.
                if (string.IsNullOrEmpty(value))
                    SetDefaultImportDirectory();
                else if(!value.Equals(defaultImportDirectory, StringComparison.InvariantCultureIgnoreCase)) //IPS12-8322.
                {
                    // Make sure the directory exists
                    if (!Directory.Exists(value))
                    {
                        // Creating and then deleting the folder checks that the path can be
                        // created. A CreateDirectory failure propagates and leaves the old value,
                        // while the folder itself is recreated later by the getter; a failed
                        // delete is ignored.
                        Directory.CreateDirectory(value);
                        try
                        {
                            Directory.Delete(value); //IPS12-6112.
                        }
                        catch
                        {
                            //IGNORE
                        }
                    }

                    defaultImportDirectory = value;
                }
            }
        }

        private static string defaultExportDirectory;
        public static string DefaultExportDirectory
        {
            get
            {
                // Unlike the import getter, a blank field is returned without any attempt to
                // create a folder.
                if (!string.IsNullOrWhiteSpace(defaultExportDirectory) && !Directory.Exists(defaultExportDirectory))
                {
                    try
                    {
                        Directory.CreateDirectory(defaultExportDirectory);
                    }
                    catch
                    {
                    }
                }

                return defaultExportDirectory;
            }

            set
            {
                // Follows the same rules as the import setter, with Documents\Export as the
                // default.
                if (string.IsNullOrEmpty(value))
                    SetDefaultExportDirectory();
                else if (!value.Equals(defaultExportDirectory, StringComparison.InvariantCultureIgnoreCase)) //IPS12-8322.
                {
                    // Make sure the directory exists
                    if (!Directory.Exists(value))
                    {
                        // Uses the same create-then-delete check as for imports. An exception here
                        // keeps the previous export folder.
                        Directory.CreateDirectory(value);
                        try
                        {
                            Directory.Delete(value); //IPS12-6112.
                        }
                        catch
                        {
                            //IGNORE
                        }
                    }

                    defaultExportDirectory = value;
                }
            }
        }

        public static void NewCacheDirectory()
        {
            // Points CacheDirectory at a fresh GUID-named subfolder of CacheRootDirectory. The
            // setter creates it, because the new path differs from the current one.
            System.Guid newGuid = System.Guid.NewGuid();
            CacheDirectory = System.IO.Path.Combine(CacheRootDirectory, newGuid.ToString());
        }

        private static string _idrsResourceDir;
        public static string IdrsResourceDir
        {
            get
            {
                // Defaults on first read to Resources in the application base folder and keeps
                // that value. Assigning null makes the next read default again.
                if (_idrsResourceDir != null)
                    return _idrsResourceDir;

                // initial (default) Resources directory
                _idrsResourceDir = System.IO.Path.Combine(GetApplicationDir(), "Resources");
                return _idrsResourceDir;
            }
            set
            {
                _idrsResourceDir = value;
            }
        }

        private static string _pdfConverterExe;
        public static string PdfConverterExe
        {
            get
            {
                return _pdfConverterExe;
            }

            set
            {
                // Appends ".exe" when no extension is given, so "conv" is stored as "conv.exe".
                // Null or empty values are stored unchanged.
                if (!string.IsNullOrEmpty(value) && !System.IO.Path.HasExtension(value))
                    value += ".exe";

                _pdfConverterExe = value;
            }
        }

        private const string _IPS12PdfApplication = "IPS12PdfConverter.exe";

        public static string PdfConverterApplication
        {
            get
            {
                // A configured converter is used only if its file exists. A relative name is
                // looked up in InstallDir, and a rooted one makes Path.Combine return it as is.
                // Otherwise the fixed default executable in InstallDir is returned without an
                // existence check.
                if (!string.IsNullOrEmpty(PdfConverterExe))
                {
                    string installDir = InstallDir;
                    string pdfConverterPath = Path.Combine(installDir, PdfConverterExe);
                    if (System.IO.File.Exists(pdfConverterPath))
                        return pdfConverterPath;
                }

                return System.IO.Path.Combine(InstallDir, _IPS12PdfApplication);
            }
        }

        public static bool BackupProject { get; set; }
        #endregion

        #region Directories

        public static string GetUserDataDir()
        {
            // Returns the roaming per-user application data folder, which GetDataDir uses when
            // IsSharedData is false.
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }

        private static bool isSharedData;
        public static bool IsSharedData
        {
            get
            {
                return isSharedData;
            }

            set
            {
                // Setting the same value returns early, keeping the caches. A real change clears
                // the cached data, jobs and repository paths, which depend on this flag.
                if (isSharedData == value)
                    return;

                InvalidateCacheVariables();
                isSharedData = value;
            }
        }

        private static bool _isServer;
        public static bool IsServer
        {
            get
            {
                return _isServer;
            }

            set
            {
                // IsServer switches RootDir between the server and application folder names, so a
                // change drops every cached path built from it.
                if (_isServer == value)
                    return;

                InvalidateCacheVariables();
                _isServer = value;
            }
        }

        private static bool _isService;
        public static bool IsService
        {
            get
            {
                return _isService;
            }

            set
            {
                // No cached path reads IsService. Get uses it to choose user-specific project and
                // input folders, but a change still clears the caches.
                if (_isService == value)
                    return;

                InvalidateCacheVariables();
                _isService = value;
            }
        }

        /// <summary>
        /// Clears the three lazily computed paths. sharedDataDir and cacheDirectory are not touched
        /// and keep their values.
        /// </summary>
        internal static void InvalidateCacheVariables()
        {
            defaultRepositoryPath = null;
            dataDir = null;
            jobsDir = null;
        }

        private static string sharedDataDir;
        public static string GetSharedDataDir()
        {
            // Once computed, the value is cached for the rest of the process. RootDir is not
            // appended here, so callers add it themselves.
            if (sharedDataDir != null)
                return sharedDataDir;

            sharedDataDir = GetRegistryValue("DataDir", nameof(ProjectManager));
            // Only null triggers the fallback to the common application data folder; an empty
            // registry string is kept.
            if (sharedDataDir == null)
                sharedDataDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            return sharedDataDir;
        }

        public static string GetRegistryValue(string key, string subpath = null)
        {
            string value = null;
            // The subkey is appended with Path.Combine, whose backslash matches the registry
            // separator, giving for example ApplicationKey\ProjectManager.
            var path = string.IsNullOrEmpty(subpath) ? ApplicationKey : Path.Combine(ApplicationKey, subpath);
            var regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(path, false);
            // The current-user hive is searched first. A value there that is missing or is not a
            // string counts as null, and the lookup falls through to the machine hive; an empty
            // string stops the search.
            if (regKey != null)
                value = regKey.GetValue(key) as string;

            if (value != null)
                return value;

            regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path, false);
            if (regKey != null)
            {
                value = regKey.GetValue(key) as string;
            }

            return value;
        }

        public static string GetRegistryMachineValue(string key)
        {
            string value = null;
            // Looks only in the machine hive, with no subkey and no per-user override.
            var regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ApplicationKey, false);
            if (regKey != null)
                value = regKey.GetValue(key) as string;

            return value;
        }

        private static string dataDir;
        public static string GetDataDir()
        {
            // Returns the cached value, including one loaded by Read from the dataDir element,
            // which is therefore used without RootDir.
            if (dataDir != null)
                return dataDir;

            // With IsSharedData set, the DataDir registry value comes from the ProjectManager
            // subkey, otherwise from the application key. Without a registry value, the shared
            // folder or the roaming folder is used, and RootDir is then appended, so the result is
            // the roaming AppData folder plus the root folder name.
            dataDir = GetRegistryValue("DataDir", IsSharedData ? nameof(ProjectManager) : null);
            if (dataDir == null)
                dataDir = IsSharedData ? GetSharedDataDir() : GetUserDataDir();

            dataDir = Path.Combine(dataDir, RootDir);

            return dataDir;
        }

        private static string settingsDir;
        /// <summary>
        /// Per-user settings live under the data folder. CommonSettingsDir below uses the
        /// machine-wide AppSettingsDir instead.
        /// </summary>
        public static string SettingsDir { get => settingsDir ?? Path.Combine(GetDataDir(), "Settings"); set => settingsDir = value; }
        private static string _commonSettingsDir;
        public static string CommonSettingsDir { get => _commonSettingsDir ?? Path.Combine(AppSettingsDir, "Settings"); set => _commonSettingsDir = value; }

        public static string GetRelativeSamplesDir() => "Samples";

        public static string GetDefaultSampleImage() => Path.Combine(InstallDir, GetRelativeSamplesDir(), "sample.jpg");

        public static string GetErrorSampleImage() => Path.Combine(InstallDir, GetRelativeSamplesDir(), "error.jpg");

        public static string GetJobsDir()
        {
            // A non-blank field wins, whether it came from Read, the JobsDir setter or an earlier
            // call. After that the JobsDir registry value is tried, then a Jobs folder in the data
            // folder, and the result stays cached until InvalidateCacheVariables runs.
            if(!string.IsNullOrWhiteSpace(jobsDir))
                return jobsDir;

            jobsDir = GetRegistryValue("JobsDir");
            if (string.IsNullOrEmpty(jobsDir))
                jobsDir = Path.Combine(GetDataDir(), "Jobs");

            return jobsDir;
        }

        private static string iconsDir;
        /// <summary>
        /// An assigned folder overrides the data-folder default, and assigning null restores it.
        /// </summary>
        public static string IconsDirectory { get => iconsDir ?? Path.Combine(GetDataDir(), "Icons"); set => iconsDir = value; }


        const string projectDir = @"Projects";
        const string sharedProjectDir = @"SharedProjects";

        public static string GetProjectDir()
        {
            return Path.Combine(GetDataDir(), projectDir);
        }

        public static string GetSharedProjectDir()
        {
            return Path.Combine(GetDataDir(), sharedProjectDir);
        }

        public static string GetInputDir()
        {
            return Path.Combine(GetDataDir(), "Input");
        }

        public static string GetScanningDir()
        {
            // Lies under DefaultRepositoryPath, so scans go to the shared data root rather than
            // the user's data folder.
            return Path.Combine(DefaultRepositoryPath, "scan");
        }

        public static string GetUserProjectDirectory(string name)
        {
            // Uses UserDataDir, which falls back to GetDataDir until it is assigned.
            return Path.Combine(UserDataDir, projectDir, name);
        }

        public static string GetUserInputDir()
        {
            return Path.Combine(UserDataDir, "Input");
        }

        private static string userDataDir;
        /// <summary>
        /// Stays null until assigned, so Get in service mode falls back to the regular data folder.
        /// </summary>
        public static string UserDataDir { get => userDataDir ?? GetDataDir(); set => userDataDir = value; }

        public static string GetUserFolderPath(string path)
        {
            if (Environment.UserInteractive)
                return path;

            var profileDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            if (string.IsNullOrEmpty(profileDirectory) || !path.StartsWith(profileDirectory))
                return path;

            // The profile prefix is removed and the leading backslash trimmed so that Path.Combine
            // treats the rest as relative. A rooted remainder would replace UserProfile.
            var relativeDocumentsPath = path.Replace(profileDirectory, string.Empty).TrimStart('\\');
            return Path.Combine(UserProfile, relativeDocumentsPath);
        }

        public static void SetDefaultCacheDirectory()
        {
            // Writes the field directly, without creating or probing the folder as the
            // CacheDirectory setter does.
            cacheDirectory = CacheRootDirectory;
        }

        public static void SetDefaultImportDirectory()
        {
            defaultImportDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Import");
        }

        public static void SetDefaultExportDirectory()
        {
            defaultExportDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Export");
        }

        #endregion

        #region File names

        /// <summary>
        /// Uses the thread's current culture. Get prefers the context culture when one is
        /// available.
        /// </summary>
        public static string Today => DateTime.Today.ToShortDateString();

        public static string Now => DateTime.Now.ToShortTimeString();

        public static string GetFileName(string name, string extension)
        {
            // Path.ChangeExtension adds the dot and replaces any existing extension, so ("report",
            // "pdf") gives "report.pdf" and ("a.txt", ".xml") gives "a.xml". A null or empty
            // extension keeps the name.
            return string.IsNullOrEmpty(extension) ? name : Path.ChangeExtension(name, extension);
        }

        public static string GetFilePath(string folder, string name, string extension)
        {
            name = GetFileName(name, extension);
            // A relative folder is placed under the data folder, so ("Projects\X", "project",
            // null) gives <data folder>\Projects\X\project.
            if (!Path.IsPathRooted(folder))
                return Path.Combine(GetDataDir(), folder, name);
            else
                return Path.Combine(folder, name);
        }

        public static string GetDefaultCache(string projectName)
        {
            // Gives <cache root>\<project>\default.idx. Nothing is created on disk.
            return Path.Combine(CacheRootDirectory, projectName, "default" + SystemVariables.CacheExtension);
        }

        public static string GetCacheDirectory(string projectName)
        {
            return Path.Combine(CacheRootDirectory, projectName);
        }

        public static string GetRecycledPath(string name)
        {
            // Rooted names are returned unchanged; others go under the data folder's Recycled
            // folder.
            return(!Path.IsPathRooted(name)) ? Path.Combine(RecycledDirectory, name) : name;
        }

        static string GetDefaultStationName()
        {
            // Gives "Station 3" for stationId 3. Without a station number, the machine name is
            // used.
            return stationId >= 0 ? $"Station {stationId}" : MachineName;
        }

        public static string GetConfigurationPath(string name)
        {
            // Passes a null extension, so the file name stays "project" without .ipsx, unlike
            // GetProjectPath.
            return GetFilePath(Path.Combine(projectDir, name), "project", null);
        }

        public static string GetProjectName(string fullName)
        {
            // Takes the parent folder's name, so "C:\Data\Projects\Invoices\project.ipsx" gives
            // "Invoices".
            return Path.GetFileName(Path.GetDirectoryName(fullName));
        }
        #endregion

        #region Project

        /// <summary>
        /// Get, SamplesDirectory and ProjectDirectory read this. A null or empty value makes Get
        /// omit the project entries.
        /// </summary>
        public static string ProjectName { get; set; }
        public static string ProjectId { get; set; }
        public const string ProjectFileWithExtension = "project.ipsx";
        public const string ProjectFile= "project";
        public const string ProjectExtension = ".ipsx";
        public const string FlowExtension = ".flow";
        public const string ConfigExtension = ".config";
        public const string ScanSettingsExtension = ".scan";
        public const string CacheExtension = ".idx";
        public static string SamplesDirectory => Path.Combine(GetProjectDirectory(ProjectName), "Samples");
        public static string ProjectDirectory => GetProjectDirectory(ProjectName);

        public static string GetProjectDirectory()
        {
            return GetProjectDirectory(ProjectName);
        }

        public static string GetProjectDirectory(string name)
        {
            // A rooted name is treated as a file path and its folder is returned, so a full
            // project.ipsx path yields the project folder. A plain name resolves to <data
            // folder>\Projects\<name>.
            if (Path.IsPathRooted(name))
                return Path.GetDirectoryName(name);
            else
                return Path.Combine(GetDataDir(), projectDir, name);
        }

        public static string GetProjectPath(string name)
        {
            return Path.Combine(GetProjectDirectory(name), ProjectFileWithExtension);
        }

        public static string ComponentDirectory => Path.Combine(GetDataDir(), componentDir);

        public static string Find(string name)
        {
            // Without an extension the name becomes a wildcard, so "logo" searches recursively for
            // "logo.*" under the data folder. The first match in enumeration order is returned, or
            // null.
            if (!Path.HasExtension(name))
                name += ".*";

            return Enumerate(name, GetDataDir(), null).FirstOrDefault();
        }

        public static string FindProject(string name)
        {
            // A relative folder makes Enumerate search the user data root and then the shared
            // root, so a user copy is found first.
            return Enumerate(name, projectDir, SystemVariables.ProjectExtension).FirstOrDefault();
        }

        const string componentDir = @"Components";

        public static string FindComponent(string name)
        {
            return Enumerate(name, componentDir, SystemVariables.FlowExtension).FirstOrDefault();
        }

        public static string FindFlow(string projectFilePath, string name)
        {
            // Looks beside the project file first, including its subfolders, and only then in the
            // Components folders of both data roots.
            var results = Enumerate(name, Path.GetDirectoryName(projectFilePath), SystemVariables.FlowExtension);
            if (results.Any())
                return results.First();
            return FindComponent(name);
        }

        public static string FindConfig(string path)
        {
            // Replaces the extension, so "C:\p\a.flow" is checked as "C:\p\a.config". Returns null
            // when that file is missing.
            path = Path.ChangeExtension(path, ConfigExtension);
            return File.Exists(path) ? path : null;
        }

        public static string FindIcon(string name)
        {
            return Enumerate(name, "Icons", ".png").FirstOrDefault();
        }

        public static string FindProjectLargeIcon(string name)
        {
            // The folder is rooted, so only the install folder's icons are searched.
            return Enumerate(name, Path.Combine(InstallDir, "icons", "large"), ".png").FirstOrDefault();
        }

        public static string FindSharedProjectLargeIcon(string name)
        {
            return Enumerate(name, Path.Combine(InstallDir, "icons", "large"), ".png").FirstOrDefault();
        }

        public static string FindProjectCustomIcon(string name)
        {
            // The folder is relative, so it is searched under both data roots.
            return Enumerate(name, Path.Combine("Icons", "Main"), ".png").FirstOrDefault();
        }

        public static string FindSharedProjectCustomIcon(string name)
        {
            return Enumerate(name, Path.Combine("Icons", "Main"), ".png").FirstOrDefault();
        }

        public static string FindUserCustomIcon(string name)
        {
            return Enumerate(name, Path.Combine("Icons", "Users"), ".png").FirstOrDefault();
        }

        public static string FindGroupCustomIcon(string name)
        {
            return Enumerate(name, Path.Combine("Icons", "Groups"), ".png").FirstOrDefault();
        }


        public static string FindRecipientCustomIcon(string name)
        {
            return Enumerate(name, Path.Combine("Icons", "Recipients"), ".png").FirstOrDefault();
        }

        public static IEnumerable<string> Enumerate(string name, string folder, string extension, bool isRecursing = true)
        {
            // An empty name gives no results. A path to an existing file is returned as the only
            // result before the folder is checked. A null or empty folder then throws, and the
            // name is reduced to its file name with any given extension forced onto it.
            if (string.IsNullOrEmpty(name))
                return new string[0];

            if (File.Exists(name))
                return new[] { name };

            if(string.IsNullOrEmpty(folder))
                throw new ArgumentNullException(nameof(folder));

            name = Path.GetFileName(name);
            if (!Path.IsPathRooted(folder))
            {
                // A relative folder is searched twice, first under GetDataDir and then under the
                // shared data root plus RootDir, and the results are concatenated in that order.
                return Enumerate(name, Path.Combine(GetDataDir(), folder), extension, isRecursing).Concat(Enumerate(name, Path.Combine(GetSharedDataDir(), RootDir, folder), extension, isRecursing));
            }
            else
            {
                // A missing folder gives an empty result rather than an exception.
                if (!Directory.Exists(folder))
                    return new string[0];

                if (name == null)
                    name = "*";

                // EnumerateFiles yields lazily and, by default, searches all subfolders. Passing
                // false for isRecursing limits the search to the folder itself.
                return Directory.EnumerateFiles(folder, GetFileName(name, extension), isRecursing ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            }
        }

        public static IEnumerable<string> Enumerate(string folder, string wildcard, bool isRecursing = true)
        {
            // Unlike the overload above, a relative folder is resolved only under GetDataDir. The
            // wildcard is passed through unchanged, so "*.png" matches any PNG file.
            if (!Path.IsPathRooted(folder))
                folder = Path.Combine(GetDataDir(), folder);

            if (!Directory.Exists(folder))
                return new string[0];

            return Directory.EnumerateFiles(folder, wildcard, isRecursing ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
        }

        public static IEnumerable<string> GetProjects(string folder)
        {
            return Enumerate(folder, @"*.ipsx");
        }

        public static IEnumerable<string> Projects
        {
            // The folder is relative, so the data folder's Projects tree is searched recursively
            // for .ipsx files.
            get => GetProjects(projectDir);
        }

        public static IEnumerable<string> GetComponents(string folder)
        {
            return Enumerate(folder, @"*.flow");
        }

        public static IEnumerable<string> Components
        {
            get => GetComponents(componentDir);
        }

        public static IEnumerable<string> Icons
        {
            get => Enumerate("Icons", @"*.png");
        }

        #endregion

        #region Application

        public static void RenameApplication()
        {
            // When the install folder holds config.bin, its trimmed text becomes ApplicationName.
            // That also changes the default ApplicationKey and therefore later registry lookups,
            // while paths already cached keep their old values.
            string path = Path.Combine(InstallDir, "config.bin");
            if (!File.Exists(path))
                return;

            string applicationName = File.ReadAllText(path).Trim();
            ApplicationName = applicationName;
        }

        public static bool CanRead(string path, bool isSample = false)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;

            // Decides by the lower-cased extension alone. The listed image types qualify, PDF
            // qualifies only when isSample is false, and blank paths give false.
            var extension = FileIO.GetExtension(path).ToLower();
            return extension == ".jpg" || extension == ".jpeg" || extension == ".tif" || extension == ".tiff" || extension == ".png" || extension == ".bmp" ||
                   (!isSample && extension == ".pdf");
        }

        /// <summary>
        /// This semicolon-separated filter matches CanRead: the sample list excludes PDF, and the
        /// input list adds it.
        /// </summary>
        public static string InputImagesWildcard => SampleImagesWildcard + ";*.pdf";

        public static string SampleImagesWildcard => "*.jpg;*.jpeg;*.tif;*.tiff;*.png;*.bmp";

        public static string GetCaldetraURL => "http://vendor.example";

        public static string GetProductURL => "ftp://<user>:<password>@ftp.vendor.example/IPSx/";

        public static string GetServerVersionURL => "ftp://<user>:<password>@ftp.vendor.example/IPSx/version.xml";

        public static string GetReleaseNotesURL => "ftp://<user>:<password>@ftp.vendor.example/IPSx/ReleaseNotes/";

        private static int _threads;
        private static readonly int DefaultThreadCount;
        private static readonly int MaxThreadCount;

        public static int Threads
        {
            // A stored value of 0 means unset and yields DefaultThreadCount.
            get => _threads > 0 ? _threads : DefaultThreadCount;
            set
            {
                // Negative or too-large requests are clamped to MaxThreadCount. With 8 processors,
                // both 10 and -1 become 6, while 0 restores the default of 4.
                if (value < 0 || value > MaxThreadCount)
                {
                    _threads = MaxThreadCount;
                }
                else
                    _threads = value;
            }
        }

        private static string _secret; 
        public static string Secret
        {
            get
            {
                // Computed on first use and cached. An empty result is not kept, so it is computed
                // again on the next read.
                if (string.IsNullOrEmpty(_secret))
                    _secret = Dtt.Dll.Convert(Feature.GetIPS12Data());

                return _secret;
            }
        }

        public static string FormatAddMilliseconds(string pattern)
        {
            // Replaces every "ss" with "ss.fff", so "h:mm:ss tt" becomes "h:mm:ss.fff tt". Null or
            // blank patterns are returned unchanged.
            return string.IsNullOrWhiteSpace(pattern) ? pattern : pattern.Replace(@"ss", @"ss.fff");
        }
        #endregion
    }
}
