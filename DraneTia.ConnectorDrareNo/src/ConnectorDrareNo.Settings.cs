/*
 * Keeps the settings of one DrareNo connector instance, chosen by the Target dll name, and moves
 * them between four places: the project XML (Read and Write), a connector config XML
 * (WriteConfig), a live DrareNo.Api.Config session (Connect, Disconnect and the Get and Fill
 * methods), and the designer's data-source lookups (RegisterDataSources, GetValues,
 * GetDependencies). Target is the shared switch: it decides which labels SetConfigParameter
 * forwards, which attributes are read and written, and which branches Connect takes. Config is the
 * shared session state. Connect creates and loads it once, every listing method returns false
 * while it is null, and Disconnect drops it. Listings refill the observable collections and
 * re-select the earlier database, type or class by id or name. FillIndexFields turns listed fields
 * into FieldsMapping entries, which WriteConfig later emits as rule fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Windows;
using System.Windows.Threading;
using WPFLocalizeExtension.Engine;

using Microsoft.Win32;

using IPSxCore;
using SydaDor;
using IPSxDesigner;
using IPSxCore.Expression;

namespace DraneTia
{
    public partial class ConnectorDrareNoSettings : Settings, IDataSourceProvider
    {
        // filter (for plugin settings)
        private int _filter;

        /// <summary>
        /// Read-only from outside. SetOption("filter") is the only code here that assigns it, by
        /// parsing into the backing field. The value stays 0 until then, and also after a failed
        /// parse, because TryParse writes 0 on failure.
        /// </summary>
        public int Filter
        {
            get { return _filter; }
        }

        // filename for DOCUMENT
        public StringExpression Filename { get; private set; }

        // DrareNo base path
        public string BaseDirectory { get; }

        /// <summary>
        /// Assigned only in the constructor, from the registry value "External" through
        /// Boolean.TryParse. An absent, unreadable or non-boolean value leaves it false.
        /// </summary>
        private readonly bool _external;

        public bool External
        {
            get { return _external; }
        }

        // DrareNo Name
        private string _name;

        /// <summary>
        /// Summary is not notified here because Summary never reads Name. Name is written as the
        /// "name" attribute by Write and restored by Read only when that attribute is non-empty.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name", false);
            }
        }

        // BRAROZO One tenant

        private string _tenant;

        /// <summary>
        /// Stored trimmed, and null stays null. Connect forwards it as "tenant" only when
        /// non-empty, and _configParameters lists "tenant" only for the therefore target, so other
        /// targets never receive it.
        /// </summary>
        public string Tenant
        {
            get { return _tenant; }
            set
            {
                _tenant = value?.Trim();
                OnPropertyChanged("Tenant");
                OnPropertyChanged("Summary");
            }
        }
        
        // MFiles port
        private int _port = 2266;

        /// <summary>
        /// Starts at 2266, and the reset option restores that. Read parses the port attribute
        /// straight into _port for the mfiles and ftp targets, so loading raises no notification,
        /// and a non-numeric value becomes 0.
        /// </summary>
        public int Port
        {
            get { return _port; }
            set
            {
                _port = value;
                OnPropertyChanged("Port");
                OnPropertyChanged("Summary");
            }
        }

        // MFiles protocol
        private string _protocol = "ncacn_ip_tcp";

        /// <summary>
        /// One field serves two targets. For mfiles it holds a protocol string such as the default
        /// ncacn_ip_tcp. For ftp it holds a code that GetTargetName turns into FTP, FTPS or SFTP
        /// for "0", "1" or "2".
        /// </summary>
        public string Protocol
        {
            get { return _protocol; }
            set
            {
                _protocol = value?.Trim();
                OnPropertyChanged("Protocol");
                OnPropertyChanged("Summary");
            }
        }

        // CMIS
        public string Output { get; private set; } = "";

        /// <summary>
        /// Output and OutputType start empty and are assigned only through SetOption, which reports
        /// true for both whatever the value is, null included.
        /// </summary>
        public string OutputType { get; private set; } = "";
        
        // target
        public string Target { get; set; } = string.Empty;

        // server
        /* server */
        private string _server;

        public string Server
        {
            get { return _server; }
            set
            {
                // For the SharePoint target, a real change of server (compared trimmed and
                // case-insensitively) drops the selected database, because it belonged to the old
                // server. A null value never clears it.
                if (Target.Equals("drareno.sharepoint.dll", StringComparison.InvariantCultureIgnoreCase) && value != null  && !value.Trim().Equals(_server, StringComparison.InvariantCultureIgnoreCase))
                    Database = null;

                // The value is kept trimmed, so Summary, Write and Connect all see the same text.
                // A null value is stored as null, and Summary then treats it as empty.
                _server = value?.Trim();

                OnPropertyChanged("Server");
                OnPropertyChanged("Summary");

   
            }
        }



        // MFiles authentication method
        private int _auth = 0;

        /// <summary>
        /// Integer authentication mode. The project file stores it as the "auth" attribute, while
        /// the connector config and Connect pass it as "authmode". Only the mfiles target writes
        /// either of them.
        /// </summary>
        public int Auth
        {
            get { return _auth; }
            set
            {
                _auth = value;
                OnPropertyChanged("Auth");
                OnPropertyChanged("Summary");
            }
        }

        /// <summary>
        /// Used for display only. An empty or null Folder shows as "/", so "" and null look the
        /// same to the user.
        /// </summary>
        public string DisplayPath
        {
            get
            {
                if (!String.IsNullOrEmpty(Folder))
                    return Folder;

                return "/";
            }
        }

        // username
        /* username */
        private string _username;

        public string Username
        {
            get { return _username; }
            set
            {
                _username = value;
                // Pushes the value into the live Config straight away when one exists and the
                // target lists "username". With no Config, only the field changes and Connect
                // sends it later.
                SetConfigParameter("username", value);
                OnPropertyChanged("Username");
            }
        }

        // password
        /* password */

        private string _password;

        /// <summary>
        /// Kept in plain text in memory. Encryption happens only when it is written: Crypto in
        /// Write, DrareNo.Tools.Encrypt in WriteConfig. Like Username, it reaches a live Config at
        /// once when the target accepts "password".
        /// </summary>
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                SetConfigParameter("password", value);
                OnPropertyChanged("Password");
            }
        }

        // language

        private string _language;

        /// <summary>
        /// The constructor sets the backing field to EN directly, so no notification fires during
        /// construction. Read, Write, Copy and Connect do not touch this property. Languages holds
        /// the codes offered for it.
        /// </summary>
        public string Language
        {
            get { return _language; }
            set
            {
                _language = value;
                OnPropertyChanged("Language");
            }
        }

        // languages

        public ObservableCollection<string> Languages { get; set; }

        // database
        private Database _database;

        // database
        public Database Database
        {
            get
            {
                return _database;
            }
            // There is no equality check, so assigning the same instance still notifies. Several
            // steps assign through here: the SharePoint branch of the Server setter, Copy, Read
            // and the Fill methods. Each of those assignments refreshes Summary.
            set
            {
                _database = value;

                OnPropertyChanged("Summary");
                OnPropertyChanged("Database");
            }
        }

        // BRAROZO One folder

        private string _folder;

        public string Folder
        {
            get { return _folder; }
            set
            {
                // The same non-null value raises no notifications. A null assigned over null still
                // does.
                if (_folder != null && _folder == value) return;

                _folder = value;
                OnPropertyChanged("Folder");
                OnPropertyChanged("Summary");
                OnPropertyChanged("DisplayPath");
            }
        }

        // BRAROZO One folder API 10.1+
        /* folder Id */

        private string _folderId;

        /// <summary>
        /// For the cmis, mfiles, evernote, skydrive, googledocs, torrovan and lanvalio targets,
        /// WriteConfig writes this id as the rule path instead of Folder. The ftp target wraps it
        /// in quotes.
        /// </summary>
        public string FolderId
        {
            get { return _folderId; }
            set
            {
                _folderId = value;
                OnPropertyChanged("FolderID");
                OnPropertyChanged("Summary");
                OnPropertyChanged("DisplayPath");
            }
        }

        // object type (Document | Folder)
        private ObjectType _objectType;

        /// <summary>
        /// Its Id becomes the rule type in WriteConfig, or "Document" when null, and Summary
        /// appends its Name in parentheses. Copy and FillObjectTypes replace the instance, while
        /// Read edits the existing one in place.
        /// </summary>
        public ObjectType ObjectType
        {
            get { return _objectType; }
            set
            {
                _objectType = value;

                OnPropertyChanged("Summary");
                OnPropertyChanged("ObjectType");
            }
        }

        /// <summary>
        /// Parameters go to the connector only when Config exists and the label is allowed for the
        /// current target. Anything else is silently ignored.
        /// </summary>
        internal void SetConfigParameter(string label, string value)
        {
            // @CHECK: Should never be null
            if (Config == null)
                return;

            // The target check comes second. When Config is null, a label is not checked at all.
            if (!IsValidConfigParameter(label))
                return;

            // Config receives the raw value, null included. The reset option therefore passes null
            // username and password here when a Config is loaded.
            Config.SetParameter(label, value);
        }

        /// <summary>
        /// Keys are lowercase dll names, and each array lists the labels that target's connector
        /// accepts. A label absent from a target's array is dropped by SetConfigParameter, so a new
        /// connection parameter has to be added here as well as where it is set. For example,
        /// "tenant" appears only for the therefore target, so Connect's tenant call has no effect
        /// elsewhere.
        /// </summary>
        readonly Dictionary<string, string[]> _configParameters =
            new Dictionary<string, string[]>
            {
                { "drareno.actanova.dll", new[] { "baseDirectory", "server", "username", "password", "timeout", "authmode" } },
                { "drareno.box.dll", new[] { "baseDirectory", "oauthStyle", "oauthPath", "oauthString", "oauthAppKey", "oauthAppSecret" } },
                { "drareno.dropbox.dll", new[] { "baseDirectory", "oauthStyle", "oauthPath", "oauthString", "oauthAppKey", "oauthAppSecret" } },
                { "drareno.evernote.dll", new[] { "baseDirectory", "oauthStyle", "oauthPath", "oauthString", "oauthAppKey", "oauthAppSecret" } },
                { "drareno.googledocs.dll", new[] { "baseDirectory", "oauthStyle", "oauthPath", "oauthString", "oauthAppKey", "oauthAppSecret" } },
                { "drareno.skydrive.dll", new[] { "baseDirectory", "oauthStyle", "oauthPath", "oauthString", "oauthAppKey", "oauthAppSecret" } },
                { "drareno.cmis.dll", new[] { "baseDirectory", "server", "database", "username", "password", "encoding" } },
                { "drareno.easydocuments.dll", new[] { "baseDirectory", "server", "database", "username", "password", "language" } },
                { "drareno.filenet.dll", new[] { "baseDirectory", "server", "database", "username", "password", "transactional" } },
                { "drareno.torrovan.dll", new[] { "baseDirectory", "server", "database", "username", "password", "language" } },
                { "drareno.lanvalio.dll", new[] { "baseDirectory", "server", "database", "username", "password", "language" } },
                { "drareno.odbc.dll", new[] { "baseDirectory", "server", "database", "username", "password" } },
                { "drareno.sharepoint.dll", new[] { "baseDirectory", "server", "database", "username", "password" } },
                { "drareno.worksite.dll", new[] { "baseDirectory", "server", "database", "username", "password" } },
                { "drareno.irisdocumentserver.dll", new[] { "baseDirectory", "server", "database", "username", "password" } },
                { "drareno.mfiles.dll", new[] { "baseDirectory", "server", "database", "username", "password", "port", "protocol", "authmode" } },
                { "drareno.ftp.dll", new[] { "baseDirectory", "server", "username", "password", "port", "protocol", "authmode", "hostkeyfingerprint", "disablestricthostkeyverification", "keypath", "certpath" } },
                { "drareno.email.dll", new[] { "baseDirectory", "server", "username", "password", "port", "protocol" } },
                { "drareno.contentserver.dll", new[] { "baseDirectory", "server", "username", "password" } },
                { "drareno.sap.dll", new[] { "baseDirectory", "server", "username", "password" } },
                { "drareno.toolbox.dll", new[] { "baseDirectory", "server", "username", "password" } },
                { "drareno.cosmos.dll", new[] { "baseDirectory", "server", "username", "password" } },
                { "drareno.therefore.dll", new[] { "baseDirectory", "server", "username", "password", "tenant" } },
                { "drareno.evvatro.dll", new[] { "baseDirectory", "server" } }
           };

        /// <summary>
        /// Target is matched lowercased against the all-lowercase keys, so any casing of the dll
        /// name works. An unknown target allows no parameter at all.
        /// </summary>
        private bool IsValidConfigParameter(string label)
        {
            // An empty Target can never match a key, so every parameter is refused until a target
            // is chosen.
            if (String.IsNullOrEmpty(Target))
                return false;

            if (String.IsNullOrEmpty(Target))
                return false;

            // ToLower uses the current culture. Keys are plain ASCII, so "DrareNo.MFiles.dll"
            // becomes "drareno.mfiles.dll" and matches.
            if (!_configParameters.ContainsKey(Target.ToLower()))
                return false;

            // The label match is exact and case-sensitive, so "baseDirectory" must keep its
            // capital D, and "authmode" differs from the project attribute "auth".
            return (_configParameters[Target.ToLower()].Contains(label));
        }

        // connected
        public bool Connected { get; private set; } = false;

        // object type path
        public string ObjectTypePath { get; set; }

        // object types
        public ObservableCollection<ObjectType> ObjectTypes { get; set; }

        /// <summary>
        /// Backing field for the object class. WriteConfig sends its Id as the rule class only for
        /// cmis, mfiles and filenet, and RegisterDataSources lists mfiles fields by it.
        /// </summary>
        private ObjectClass _objectClass;

        public ObjectClass ObjectClass
        {
            get { return _objectClass; }
            set
            {
                _objectClass = value;

                OnPropertyChanged("Summary");
                OnPropertyChanged("ObjectClass");
            }
        }

        // object class path
        public string ObjectClassPath { get; set; }

        // folders per token
        private string _token = null;

        /// <summary>
        /// The token is the file name of the OAuth token file, both beside the project and in the
        /// data temp folder. It is also written as the "token" attribute of the project file.
        /// </summary>
        public string Token
        {
            // Created lazily, so a token always exists. Setting null makes the next read produce a
            // new GUID.
            get { return _token ?? (_token = Guid.NewGuid().ToString()); }
            // Only null triggers regeneration. An empty string is kept and returned as it is,
            // which is what Connect assigns after an invalid access token.
            set
            {
                _token = value;
                OnPropertyChanged("Token");
            }
        }

        /// <summary>
        /// The constructor sets it to true. It is persisted as "saveToken" and copied by Copy. No
        /// other code here reads it.
        /// </summary>
        private bool _saveToken;

        public bool SaveToken
        {
            get { return _saveToken; }
            set
            {
                _saveToken = value;
                OnPropertyChanged("SaveToken");
            }
        }

        /// <summary>
        /// The token file lives in the data temp folder for wizard projects and in the project
        /// folder otherwise, matching the folder Connect chooses.
        /// </summary>
        public bool HasToken
        {
            get
            {
                // Without a current project there is no folder to look in, so no token is
                // reported.
                Project project = Project.Current;

                if (project == null)
                    return false;

                // Example: for a wizard project the file is looked up as <data dir>\temp\<Token>,
                // and for a batch project as <project folder>\<Token>.
                string path = project.WizardBased ? Path.Combine(SystemVariables.GetDataDir(), "temp") : project.GetProjectPath();

                if (!Directory.Exists(path))
                    return false;

                // Reading Token here creates a new GUID if it was null. That name cannot have a
                // file yet, so the result is then false.
                path = Path.Combine(path, Token);
                return File.Exists(path);
            }
        }

        /// <summary>
        /// Joins the non-empty parts with one separator between them. Example: ("/", "srv", "db")
        /// gives "srv/db". An empty first part gives a leading separator, so ("/", "", "db") gives
        /// "/db".
        /// </summary>
        private static string Combine(string separator, params string[] parameters)
        {
            // Null or empty parts are skipped entirely, so Combine("/", "", null, "") returns "".
            var result = "";

            foreach (var s in parameters)
            {
                if (string.IsNullOrEmpty(s))
                    continue;

                // The separator is added only when neither side already has one, so ("/", "a/",
                // "b") gives "/a/b" with no doubled slash. Because result starts as "" and ""
                // never ends with the separator, the first non-empty part also gets a leading
                // separator unless it starts with one: ("/", "srv", "db") traces to "/srv/db".
                if (!result.EndsWith(separator) && !s.StartsWith(separator))
                    result += separator;

                result += s;
            }

            return result;
        }

        /// <summary>
        /// Example: server "host", database "Main", folder "In" and type "Doc" give
        /// "host/Main/In(Doc)".
        /// </summary>
        public string Summary
        {
            get
            {
                // Server is already trimmed by its setter, so Trim here only matters for
                // consistency. A null or empty server leaves summary as "".
                var summary = string.IsNullOrEmpty(Server) ? "" : Server.Trim();

                if (_database != null)
                    summary = Combine("/", summary, _database.Name);

                // Traced through Combine, server "host", database "Main" and folder "In" give
                // "/host", then "/host/Main", then "/host/Main/In". An empty folder is skipped.
                summary = Combine("/", summary, _folder);

                // The type name is appended without a separator, so "/host/Main/In" with type
                // "Doc" gives "/host/Main/In(Doc)".
                if (ObjectType != null)
                    summary = summary + "(" + ObjectType.Name + ")";

                return summary;
            }
        }

        // Delimiter
        public string Delimiter { get; set; } = "_";

        // Document type extension
        public string DocumentType { get; set; }

        /// <summary>
        /// When true, FillIndexFields adds a mapping for each newly listed field. Edit switches it
        /// off, and Copy carries it into clones.
        /// </summary>
        public bool CreateFieldMapping { get; set; } = true;

        // databases
        public ObservableCollection<Database> Databases { get; set; }

        // classes
        public ObservableCollection<ObjectClass> ObjectClasses { get; set; }

        // index fields
        public ObservableCollection<IndexField> IndexFields { get; set; }

        // fields mapping
        public ObservableCollection<FieldMapping> FieldsMapping { get; set; }

        /// <summary>
        /// Strips the prefix and the .dll suffix for display. For FTP, protocol codes 0, 1 and 2
        /// map to FTP, FTPS and SFTP. Any other code leaves the name unchanged.
        /// </summary>
        public string GetTargetName(string target)
        {
            // Eight characters is the length of "DrareNo.", so "DrareNo.FTP.dll" becomes "FTP.dll"
            // and then "FTP". The check ignores case.
            if (target.StartsWith("DrareNo.", StringComparison.InvariantCultureIgnoreCase))
                target = target.Substring(8);

            // Removes the four characters of ".dll". A name without the suffix is left as it is.
            if (target.EndsWith(".dll", StringComparison.InvariantCultureIgnoreCase))
                target = target.Substring(0, target.Length - 4);

            // @HACK
            if ("mfiles".Equals(target, StringComparison.InvariantCultureIgnoreCase))
                target = "M-Files";

            // The ftp display name depends on the protocol code, not on the target. Example:
            // target "DrareNo.FTP.dll" with _protocol "2" gives "SFTP".
            if ("ftp".Equals(target, StringComparison.InvariantCultureIgnoreCase))
            {

                switch (_protocol)
                {
                    case "0":
                        target = "FTP";
                        break;
                    case "1":
                        target = "FTPS";
                        break;
                    case "2":
                        target = "SFTP";
                        break;
                }


            }


            // Every input other than the ftp and mfiles cases comes back only stripped, for
            // example "DrareNo.Box.dll" gives "Box".
            return target;
        }

        /// <summary>
        /// Reads the target attribute of the first config element in the file. Any read error is
        /// swallowed and Target is returned instead.
        /// </summary>
        public string GetTarget(string path = null)
        {
            // Without a config file, the in-memory Target is used and the path argument is
            // ignored.
            if (string.IsNullOrEmpty(_configFile))
                return Target;

            string result = Target;

            // When no path is passed, it comes from GetConfigFile, which resolves a relative
            // ConfigFile against the project folder.
            if (path == null)
                path = GetConfigFile();

            if (string.IsNullOrEmpty(path))
                return result;

            try
            {
                // Fragment conformance lets the reader accept files whose content has no single
                // root. Skipping whitespace and comments leaves only the nodes the loop checks.
                var settings = new XmlReaderSettings()
                {
                    ConformanceLevel = ConformanceLevel.Fragment,
                    IgnoreWhitespace = true,
                    IgnoreComments = true,
                };

                // XmlReader.Create opens the file. A missing or unreadable file throws into the
                // empty catch, and Target is returned.
                XmlReader xml = XmlReader.Create(path, settings);

                while (xml.Read())
                {
                    // Only the first config element counts, in any letter case. Any later ones are
                    // not read.
                    if (xml.NodeType == XmlNodeType.Element && (string.Compare(xml.Name, "config", StringComparison.OrdinalIgnoreCase) == 0))
                    {
                        // GetAttribute returns null when the config element has no target
                        // attribute, so the method can return null. RegisterDataSources checks for
                        // that.
                        result = xml.GetAttribute("target");
                        break;
                    }
                }

                xml.Close();
            }
            catch
            {
            }

            // When the file holds no config element, result still holds Target.
            return result;
        }

        // config file
        private string _configFile;

        public string ConfigFile
        {
            get { return _configFile; }
            set
            {
                // Null is ignored, but a notification is raised anyway.
                if (value != null)
                    _configFile = value;

                OnPropertyChanged("ConfigFile");
            }
        }

        /// <summary>
        /// Rooted paths come back unchanged, for example D:\cfg\a.xml.
        /// </summary>
        public string GetConfigFile()
        {
            string path = ConfigFile;

            // Relative config paths resolve against the project folder when there is a project.
            if (Path.IsPathRooted(path))
                return path;

            // With no current project, a relative path is returned as it is and resolves against
            // the process working directory when opened.
            var project = Project.Current;

            if (project != null)
                path = Path.Combine(project.GetProjectPath(), path);

            return path;
        }

        // log file
        private string _logFile;

        /// <summary>
        /// Read fills it from the Log element, and Write emits it only when non-empty. Copy does
        /// not carry it.
        /// </summary>
        public string LogFile
        {
            get { return _logFile; }
            set
            {
                // A null assignment is ignored and no notification is raised, unlike ConfigFile.
                if (value != null)
                    _logFile = value;
            }
        }

        // ConfigData
        public string ConfigData;

        /// <summary>
        /// Write persists it only when true. Read leaves the current value when the attribute is
        /// absent, so a false value relies on this default.
        /// </summary>
        private bool _promptForSettings = false;

        public bool PromptForSettings
        {
            get { return _promptForSettings; }
            set
            {
                _promptForSettings = value;
                OnPropertyChanged("PromptForSettings");
            }
        }

        // config
        public DrareNo.Api.Config Config;

        internal ConnectorDrareNoSettings() // for settings
            : this(ConnectorDrareNoFactory.Instance)
        {
        }

        public bool EliminateCounter = false;

        public bool EliminateCounterForSingleDocument = false;

        /// <summary>
        /// WriteConfig turns it into the rule's overwrite attribute, "1" or "0".
        /// </summary>
        public bool OverwriteExistingFiles = false;

        /// <summary>
        /// Edit uses it to choose between the input wizard and the output wizard. Copy carries it,
        /// and Read, Write and SetOption keep it.
        /// </summary>
        public bool Input = false; // used connector as input

        /// <summary>
        /// Read, Write and SetOption keep it. Copy does not carry it, so clones start with false.
        /// </summary>
        public bool ImageMode = false;

        /// <summary>
        /// Set only through SetOption("ipsxmode"). When there is no config file, it makes Write
        /// embed the generated connector config as CDATA.
        /// </summary>
        public bool IpsxMode = false;

        /// <summary>
        /// Assigned only through SetOption("formatid"), which reports true for any value.
        /// </summary>
        public string FormatId;

        // IPSx browser only
        private readonly string _ipsxBrowser = string.Intern("<webbrowser resizable=\"false\" border=\"1\" bcolor=\"0,151,166\">" +
            "\t<titlebar height=\"29\" tbcolor=\"0,151,166\" bbcolor=\"0,151,166\" >" +
            "\t\t<icon visible=\"false\" />" +
            "\t\t<caption text=\"OAuth " + LocalizeDictionary.GetString("Authentication") + "\" posx=\"17\" fcolor=\"255,255,255\">" +
            "\t\t\t<font family=\"Segoe UI\" size=\"12\" style=\"Regular\" />" +
            "\t\t</caption>" +
            "\t\t<buttons rmargin=\"2\" offset=\"0\" width=\"24\" height=\"24\" >" +
            "\t\t\t<closebutton " +
            "\t\t\timage=\"iVBORw0KGgoAAAANSUhEUgAAABgAAAAYCAIAAABvFaqvAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsIAAA7CARUoSoAAAAAadEVYdFNvZnR3YXJlAFBhaW50Lk5FVCB2My41LjExR/NCNwAAARZJREFUOE+t0kFLwgAYxvF9AE+d+gje7Rh0997dg7eufQzvu0QhgwWxjCBRK0pQZk2Ibpqgg4FNNxYq4nU9bNPN5/ii/A7v/927nVQUVT8MbjFuMW4xbjFuMW4xbjFuMW5Vz98+3QzHcGl+Zffl9me8P314ye4T3JGLTn+63oRhWPkeHF0bgAGJJR7RcYJ7q/T2MVqs8LL2Y2sjGwMSSzpLcWecP3cHf0t8Aj8MSDrYw51xYjTNmR9/yHR9JB3s4d46e3xtOS4+Yc0DywswILGksxR3pFhvd10PL99PnILRBAxILPGIjhPcqn5crb1P5/Zq3Zv5mONl7uqu4fxi2fcC/D92xyluMW4xbjFuMW4xbjFuGVX/B4pQD9zJF+kNAAAAAElFTkSuQmCC\" " +
            "\t\t\thimage=\"iVBORw0KGgoAAAANSUhEUgAAABgAAAAYCAIAAABvFaqvAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsIAAA7CARUoSoAAAAAadEVYdFNvZnR3YXJlAFBhaW50Lk5FVCB2My41LjExR/NCNwAAAQ9JREFUOE9jYJi+jDoIiP9TDBAGQU0lC40aRBgNIYM0lm+Zf+MuEJUcO4csnnLgJETcZv1uZHF8Lso+fPrpl29A8Z4L14XmrQEiIAPIBQoCpdAU4zMIiBL2nbj14RNQavHN+4tv3QcygFygIJoyICJgEBCF7jpy/d1HoCwQABlALpoCCIJqR7AwkMmaHcdevAab8//Y89dALpoCCIJqR7BQkf3GPTsfPQdKnXr59tSrt0AGkAsURFMGRPgM8tp64MjzV0DxtfceGa/ZAURABpALFARKoSnGaZDEwnX7n768/+nL8RevgWyIIM+cVdsfPQMKnn71Fpg+4IqBCKdBpKJRgwgjFIMoBFCDqICmLwMA4kGi3KQT+6UAAAAASUVORK5CYII=\" " +
            "\t\t\tpimage=\"iVBORw0KGgoAAAANSUhEUgAAABgAAAAYCAIAAABvFaqvAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsIAAA7CARUoSoAAAAAadEVYdFNvZnR3YXJlAFBhaW50Lk5FVCB2My41LjExR/NCNwAAAQ1JREFUOE9jYMgsoQ4C4v8UA4RBDNOXkY1GDSKMhpBBGsu3zL9xF4hKjp1DFk85cBIibrN+N7I4PhdlHz799Ms3oHjPhetC89YAEZAB5AIFgVJoivEZBEQJ+07c+vAJKLX45v3Ft+4DGUAuUBBNGRARMAiIQncduf7uI1AWCIAMIBdNAQSBtOM3yGTNjmMvXoPN+X/s+WsgF00BBIG04zHIfuOenY+eA6VOvXx76tVbIAPIBQqiKQMifAZ5bT1w5PkroPjae4+M1+wAIiADyAUKAqXQFOM0SGLhuv1PX97/9OX4i9dANkSQZ86q7Y+eAQVPv3oLTB9wxUCE0yBS0ahBhBGKQRQCqEFUQJklAN9PgFxVLa1WAAAAAElFTkSuQmCC\" />" +
            "\t\t\t<maximizebutton visible=\"true\" " +
            "\t\t\timage=\"iVBORw0KGgoAAAANSUhEUgAAABgAAAAYCAIAAABvFaqvAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsIAAA7CARUoSoAAAAAadEVYdFNvZnR3YXJlAFBhaW50Lk5FVCB2My41LjExR/NCNwAAAKJJREFUOE/N0DsKg0AURmGX6BIsXIBLSG+RcgqLdNPappIQCBgkkBCIFnkU7kDSJ3eKNKcYyI+F8jXnOnMFk8T5ebBlbBlbxpaxZWwZW8aWsZ1Pt/vN8IjId0dcCdjOr7rrJ/rYLlwJ2L9F9XPMmhaq2/2PRevLYKeLwwlzY0N7ZQcwD9hLXDTbz7bPvqZ3RHnucSVgy9gytowtY8vYMrbG+S8/+S48py+y5wAAAABJRU5ErkJggg==\" " +
            "\t\t\thimage=\"iVBORw0KGgoAAAANSUhEUgAAABgAAAAYCAIAAABvFaqvAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsIAAA7CARUoSoAAAAAadEVYdFNvZnR3YXJlAFBhaW50Lk5FVCB2My41LjExR/NCNwAAAItJREFUOE9jYJi+jDoIiP9TDBAGQU0lC40aRBgNIYMCdhyaf+MuHpRy4CSyepwGNZy+DBTBA4BmIasHioAYCBYMQQxaf+9xwr4TaGj2tTskGNR/8QZQpODoWWRBCAIKAqWACpAFh5BBVAtsoLX3P33Bg7ovXEdWj9MgUtGoQYQRikEUAqhBVEDTlwEAl+rBPBjqGTIAAAAASUVORK5CYII=\"" +
            "\t\t\tpimage=\"iVBORw0KGgoAAAANSUhEUgAAABgAAAAYCAIAAABvFaqvAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsIAAA7CARUoSoAAAAAadEVYdFNvZnR3YXJlAFBhaW50Lk5FVCB2My41LjExR/NCNwAAAIZJREFUOE9jYMgsoQ4C4v8UA4RBDNOXkY1GDSKMhpBBATsOzb9xFw9KOXASWT1OgxpOXwaK4AFAs5DVA0XwGbT+3uOEfSfQ0Oxrd0gwqP/iDaBIwdGzyIIQBBQESgEVIAsOIYOoFthAa+9/+oIHdV+4jqwep0GkolGDCCMUgygEUIOogDJLAJT4nrzI9y2bAAAAAElFTkSuQmCC\" " +
            "\t\t\trimage=\"iVBORw0KGgoAAAANSUhEUgAAABgAAAAYCAIAAABvFaqvAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsIAAA7CARUoSoAAAAAadEVYdFNvZnR3YXJlAFBhaW50Lk5FVCB2My41LjExR/NCNwAAAMVJREFUOE9jYJi+jDoInU82QufD0NQrt7Y/eoYLOWzcg6Yep0GpB052nLuKFb398TNi91E09VgM2v/0JR4ksXDd51+/fbYdRNOFxaD/eIHCko2kGQQMBTT0/Ot3cgxCEwSi9z9+AsUF5q0Z6gYBwwINPf7yFSI+69ptrRVb0XThNAgXABqEph6K0PnTl93/9AUPklm0AU09FKHzyUbofLIROp9shM4nG6HzyUbofLIROp88NH0ZAJvDVlFUnd0sAAAAAElFTkSuQmCC\" " +
            "\t\t\trhimage=\"iVBORw0KGgoAAAANSUhEUgAAABgAAAAYCAIAAABvFaqvAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsIAAA7CARUoSoAAAAAadEVYdFNvZnR3YXJlAFBhaW50Lk5FVCB2My41LjExR/NCNwAAALlJREFUOE9jYJi+jDoIiP9TDBAGQU0lC41cg6ZeubX90TNcyGHjHrhKAgalHjjZce4qVvT2x8+I3UfhKnEatP/pSzxIYuG6z79++2w7CFeP0yAgFw9QWLKRNIOAoYCGnn/9DhQn2SBkEQh6/+MnUFxg3pqhbhAwLNDQ4y9fIeKzrt3WWrEVWT2IgWAhSeABQIOQFUPUgxgIFgzd//QFD5JZtAFZMRDhNIhUNGoQYYRiEIUAahAV0PRlAPO06VHQ4n7JAAAAAElFTkSuQmCC\" " +
            "\t\t\trpimage=\"iVBORw0KGgoAAAANSUhEUgAAABgAAAAYCAIAAABvFaqvAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsIAAA7CARUoSoAAAAAadEVYdFNvZnR3YXJlAFBhaW50Lk5FVCB2My41LjExR/NCNwAAALRJREFUOE9jYMgsoQ4C4v8UA4RBDNOXkY1GrkFTr9za/ugZLuSwcQ9cJQGDUg+c7Dh3FSt6++NnxO6jcJU4Ddr/9CUeJLFw3edfv322HYSrx2kQkIsHKCzZSJpBwFBAQ8+/fgeKk2wQsggEvf/xEyguMG/NUDcIGBZo6PGXrxDxWddua63Yiqwen0G4ANAgZMUQ9dgNuv/pCx4ks2gDsmIgwmkQqWjUIMIIxSAKAdQgKqDMEgDwwsbRUP/ZqAAAAABJRU5ErkJggg==\"/>" +
            "\t\t\t<minimizebutton visible=\"false\" image=\"\" himage=\"\" pimage=\"\"/>" +
            "\t\t</buttons>" +
            "\t</titlebar>" +
            "</webbrowser>");


        /// <inheritdoc />
        internal ConnectorDrareNoSettings(PluginFactory factory) // for new connector
            : base(factory)
        {

            // default values

            Username = "";
            // Config is still null at this point. The Username and Password setters therefore only
            // store their values, and nothing reaches a connector.
            Password = "";

            // Assigning "" over the initial null passes the Folder setter's guard, so Folder,
            // Summary and DisplayPath notifications fire during construction.
            Folder = "";
            FolderId = "";

            Token = Guid.NewGuid().ToString(); // need a fresh one each settings is created.
            SaveToken = true;

            // An empty document type means Write leaves out the documentType attribute.
            DocumentType = "";

            IndexFields = new ObservableCollection<IndexField>();

            // Written to the field, not the property, so construction raises no Language
            // notification.
            _language = "EN";
            Languages = new ObservableCollection<string> { "EN", "FR", "NL", "DE", "FI" };

            // Database, ObjectType and ObjectClass start null. WriteConfig then falls back to
            // "Document" for type and class and writes no database attribute.
            Database = null;
            Databases = new ObservableCollection<Database>();

            ObjectType = null;
            ObjectTypePath = null;
            ObjectTypes = new ObservableCollection<ObjectType>();

            ObjectClass = null;
            ObjectClassPath = null;
            ObjectClasses = new ObservableCollection<ObjectClass>();

            FieldsMapping = new ObservableCollection<FieldMapping>();

            // DrareNo Path
            try
            {
                // Without the registry key, or if reading it fails, BaseDirectory stays null and
                // External stays false.
                var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\BRAROZO\" + SystemVariables.ApplicationName + @"\DrareNo");

                // The key path is built from the running application's name, so each application
                // reads its own DrareNo entry under HKLM.
                if (key != null)
                {
                    // initialize it to working path

                    BaseDirectory = (string)key.GetValue("Path");
                    // A readonly field can be passed as out only inside a constructor. A
                    // non-string registry value makes the cast throw, and the catch below then
                    // leaves BaseDirectory as it is.
                    Boolean.TryParse((string)key.GetValue("External"), out _external);

                    key.Close();
                }
            }
            catch (Exception)
            {
                // ignore
            }

            // Marks the new settings valid even when no registry key was found.
            IsValid = true;
        }

        /// <summary>
        /// Turns a display name into an identifier-like source name: spaces are dropped and + - * /
        /// ( ) become underscores. Example: "Net+Tax/Item" gives "Net_Tax_Item".
        /// </summary>
        public string Normalize(string name)
        {
            // Spaces are removed, not replaced, so "Due Date" becomes "DueDate". Other characters,
            // dots included, are left as they are.
            name = name.Replace(" ", "");
            name = name.Replace("+", "_");
            name = name.Replace("-", "_");
            name = name.Replace("*", "_");
            name = name.Replace("/", "_");
            name = name.Replace("(", "_");
            name = name.Replace(")", "_");

            return name;
        }

        /// <summary>
        /// Deletes the OAuth token file from the project folder. Errors are ignored.
        /// </summary>
        public override void Cleanup()
        {
            // Reads _token rather than Token, so Cleanup never creates a GUID just to delete a
            // file that cannot exist.
            if (string.IsNullOrEmpty(_token))
                return;

            var project = Project.Current;
            if (project == null)
                return;

            try
            {
                // Only the project-folder copy is deleted. The copy that Connect keeps in the data
                // temp folder for wizard projects is not touched here.
                File.Delete(Path.Combine(project.GetProjectPath(), _token));
            }
            catch (Exception)
            {
                // ignore
            }
        }

        /// <summary>
        /// Target is copied before Server because the Server setter reads Target to decide whether
        /// to drop the database. Database is copied after Server, so that drop cannot wipe the
        /// copied value.
        /// </summary>
        public override void Copy(Settings other)
        {
            // A source of any other settings type is ignored without error, and this instance is
            // left unchanged.
            var settings = other as ConnectorDrareNoSettings;

            if (settings == null)
                return;

            // Protocol, Port and Auth go through their setters, so Summary is notified for each of
            // them.
            Protocol = settings.Protocol;
            Port = settings.Port;
            Auth = settings.Auth;

            Target = settings.Target;

            Server = settings.Server;
            Tenant = settings.Tenant;

            // These setters also push the values into this instance's Config when it is loaded.
            Username = settings.Username;
            Password = settings.Password;
            
            // The token string is shared, so both settings point at the same token file, and a
            // copy keeps the OAuth login of its source.
            Token = settings.Token;
            SaveToken = settings.SaveToken;

            // New Database, ObjectType and ObjectClass instances are built here, so the copy and
            // the source never share them. Later edits through Read or the Fill methods therefore
            // stay local.
            if (settings.Database != null)
                Database = new Database(settings.Database.Id, settings.Database.Name);

            if (settings.ObjectType != null)
                ObjectType = new ObjectType(settings.ObjectType.Id, settings.ObjectType.Name);
            
            ObjectTypePath = settings.ObjectTypePath;

            if (settings.ObjectClass != null)
                ObjectClass = new ObjectClass(settings.ObjectClass.Id, settings.ObjectClass.Name);

            ObjectClassPath = settings.ObjectClassPath;
            
            // Not carried by Copy: Name, ImageMode, OverwriteExistingFiles,
            // EliminateCounterForSingleDocument, PromptForSettings, DocumentType, Delimiter,
            // LogFile and IpsxMode. Edit copies wizard results back only through here.
            Folder = settings.Folder;
            FolderId = settings.FolderId;

            // A null, Database, ObjectType or ObjectClass in the source leaves this instance's
            // value unchanged, because each copy above is guarded by a null check.
            Input = settings.Input;

            // The ConfigFile setter ignores null, so a source without a config file keeps this
            // instance's path.
            ConfigFile = settings.ConfigFile;
            
            // IconString and DisplayName are the display identity of the plugin. GetProviderName
            // reports DisplayName.
            IconString = settings.IconString;
            DisplayName = settings.DisplayName;

            // Each mapping is cloned so the copy and the source never share mutable mapping
            // objects.
            FieldsMapping.Clear();
            foreach (var fieldMapping in settings.FieldsMapping)
                FieldsMapping.Add((FieldMapping)fieldMapping.Clone());

            // Copied last, after the mappings, so the flag matches its source even though
            // FillIndexFields is not run here.
            CreateFieldMapping = settings.CreateFieldMapping;
        }

        public override object Clone()
        {
            // The parameterless constructor binds the clone to the factory singleton.
            var result = new ConnectorDrareNoSettings();
            
            // Copy runs on a freshly constructed instance, so fields that Copy skips keep
            // constructor defaults, for example a new GUID would be replaced by the copied Token
            // but Name stays unset.
            result.Copy(this);

            return result;
        }

        /// <summary>
        /// Reads one Field element. Child names match case-insensitively, so the lowercase source
        /// and target that Write emits are found. A mapping is added only when both are non-empty.
        /// </summary>
        private void ReadField(XmlReader xml)
        {
            // An empty element has no end tag, so the reader just steps past it.
            if (xml.IsEmptyElement)
            {
                // Steps past the empty Field element so the caller's loop resumes at the next
                // sibling.
                xml.Read();
                return;
            }

            // Read All

            string source = null;
            string target = null;

            // Depth of the Field element itself. Its children are one level deeper, and the loop
            // ends at its end tag.
            int depth = xml.Depth;
            // Only Source and Target children are taken. Other children that Write emits, such as
            // name, type and provider, are read past here.
            while (xml.Read() && xml.Depth > depth)
            {
                if (xml.NodeType != XmlNodeType.Element)
                    continue;

                // ReadElementContentAsString moves the reader past the element's end tag, so the
                // value and position are both consumed.
                if (xml.Name.Equals("Source", StringComparison.InvariantCultureIgnoreCase))
                    source = xml.ReadElementContentAsString();

                if (xml.Name.Equals("Target", StringComparison.InvariantCultureIgnoreCase))
                    target = xml.ReadElementContentAsString();
            }

            // A Field with only a source or only a target produces no mapping.
            if (!string.IsNullOrEmpty(source) && !string.IsNullOrEmpty(target))
            {
                FieldsMapping.Add(new FieldMapping(source, target));
            }
        }

        // Merge dll error plus internal error
        public string GetErrorMessage(DrareNo.ErrorMessage errorMessage)
        {

            // Connector error codes are mapped to localized texts. NoAccess deliberately shows the
            // invalid-connection text.
            if (errorMessage.Code == DrareNo.ErrorCode.InvalidConnection)
                return LocalizeDictionary.GetString("ErrInvalidConnection");

            // for safeguard, but operation failed
            if (errorMessage.Code == DrareNo.ErrorCode.InvalidCredentials)
                return LocalizeDictionary.GetString("ErrInvalidCredentials");

            // for safeguard, but operation failed
            if (errorMessage.Code == DrareNo.ErrorCode.NoAccess)
                return LocalizeDictionary.GetString("ErrInvalidConnection");

            // Code checks run before any target-specific text, so a mapped code always gives the
            // localized message, even for the mfiles, torrovan and lanvalio targets.
            if (errorMessage.Code == DrareNo.ErrorCode.ConnectionLost)
                return LocalizeDictionary.GetString("ConnectionLost");

            if (errorMessage.Code == DrareNo.ErrorCode.FileNameInvalidCharacters)
                return LocalizeDictionary.GetString("InvalidFilename");

            if (errorMessage.Code == DrareNo.ErrorCode.InvalidUrl)
                return LocalizeDictionary.GetString("InvalidURL");

            if (errorMessage.Code == DrareNo.ErrorCode.NoMoreSpace)
                return LocalizeDictionary.GetString("NoMoreSpace");

            // Upload request failures are reported as an existing folder only when the connector
            // text says exactly "Folder already exists". Otherwise an existing file is reported.
            if (errorMessage.Code == DrareNo.ErrorCode.CannotCreateUploadRequest
              )
                return LocalizeDictionary.GetString(errorMessage.Text == "Folder already exists" ? "FolderExists" : "FileExists");

            // These targets prefer their own detail text over the generic message.
            if (Target.Equals("DrareNo.MFiles.dll", StringComparison.InvariantCultureIgnoreCase)
                || Target.Equals("DrareNo.TorroVan.dll", StringComparison.InvariantCultureIgnoreCase)
                || Target.Equals("DrareNo.LanvaLio.dll", StringComparison.InvariantCultureIgnoreCase)
                )
            {
                // Text is preferred over Message for these three targets. Every other target
                // ignores Text unless the code is CannotCreateUploadRequest.
                if (!string.IsNullOrEmpty(errorMessage.Text))
                    return errorMessage.Text;

                if (!string.IsNullOrEmpty(errorMessage.Message))
                    return errorMessage.Message;

                return LocalizeDictionary.GetString("InternalError");
            }
            
            // connector message
            if (!string.IsNullOrEmpty(errorMessage.Message))
                return errorMessage.Message;

            // Reached when no code matched and the connector gave no message.
            return LocalizeDictionary.GetString("InternalError");
        }

        /// <summary>
        /// Attributes that are missing or empty leave the current value in place, so constructor
        /// defaults survive older files. Target is read first because later branches depend on it.
        /// </summary>
        public override void Read(XmlReader xml)
        {
            // Boolean attributes are applied only when present and parseable as true or false in
            // any case, so "yes" or "1" keeps the current value.
            bool boolValue;

            string value = xml.GetAttribute("isDisabled");

            if (!String.IsNullOrEmpty(value) && Boolean.TryParse(value, out boolValue))
                IsDisabled = boolValue;

            value = xml.GetAttribute("imageMode");

            if (!String.IsNullOrEmpty(value) && Boolean.TryParse(value, out boolValue))
                ImageMode = boolValue;

            value = xml.GetAttribute("eliminateCounterForSingleDocument");

            if (!String.IsNullOrEmpty(value) && Boolean.TryParse(value, out boolValue))
                EliminateCounterForSingleDocument = boolValue;

            value = xml.GetAttribute("overwriteExistingFiles");

            if (!String.IsNullOrEmpty(value) && Boolean.TryParse(value, out boolValue))
                OverwriteExistingFiles = boolValue;

            value = xml.GetAttribute("promptForSettings");

            if (!String.IsNullOrEmpty(value) && Boolean.TryParse(value, out boolValue))
                PromptForSettings = boolValue;

            value = xml.GetAttribute("input");

            if (!String.IsNullOrEmpty(value) && Boolean.TryParse(value, out boolValue))
                Input = boolValue;
            
            // Applied before every target-dependent branch below. An absent target keeps the
            // current Target, which starts empty, and then no branch matches.
            value = xml.GetAttribute("target");
            
            if (!String.IsNullOrEmpty(value))
                Target = value;
            
            value = xml.GetAttribute("documentType");
            if (!String.IsNullOrEmpty(value))
                DocumentType = value;

            // Goes through the Name setter, so the change notification fires during loading.
            value = xml.GetAttribute("name");
            if (!String.IsNullOrEmpty(value))
                Name = value;

            value = xml.GetAttribute("server");
   
            if (!string.IsNullOrEmpty(value))
            {
                // Server is applied before the database attribute, because for the sharepoint
                // target a changed server clears Database in the Server setter. The database read
                // further down therefore survives.
                Server = value.Trim();
              
            }

            else if (SystemVariables.AssemblyName == "IPSxForXtract")
            {
                // Only for the IPSxForXtract assembly and only when no server attribute exists:
                // the server becomes <user documents>\<project name>, for example a folder named
                // after the project.
                Server = Path.Combine(SystemVariables.UserDocuments, SystemVariables.ProjectName);
                // The folder is created if absent, so the default server path exists after
                // loading.
                if (!Directory.Exists(Server))
                    Directory.CreateDirectory(Server);
            }

            // Tenant is loaded for every target and trimmed, but the therefore branch below clears
            // it again.
            value = xml.GetAttribute("tenant");
            if (!string.IsNullOrEmpty(value))
                Tenant = value.Trim();

            // MFilesServer

            if (Target.Equals("DrareNo.MFiles.dll", StringComparison.InvariantCultureIgnoreCase))
            {
                // M-Files values are written to the backing fields, so no change notification
                // fires. A non-numeric port or auth value becomes 0 through TryParse.
                value = xml.GetAttribute("protocol");

                if (!string.IsNullOrEmpty(value))
                    _protocol = value;

                value = xml.GetAttribute("port");

                if (!string.IsNullOrEmpty(value))
                    Int32.TryParse(value, out _port);

                value = xml.GetAttribute("auth");

                if (!string.IsNullOrEmpty(value))
                    Int32.TryParse(value, out _auth);
            }

            // Therefore
            if (Target.Equals("DrareNo.Therefore.dll", StringComparison.InvariantCultureIgnoreCase))
            {
                // Whatever server and tenant the file held, the therefore target always ends up
                // with both empty, matching the empty values Connect sends for that target.
                Server = "";
                Tenant = "";
            }

            // An absent folder keeps the current value, which the constructor set to "".
            value = xml.GetAttribute("folder");

            if (!string.IsNullOrEmpty(value))
                Folder = value;

            value = xml.GetAttribute("folderID");

            if (!string.IsNullOrEmpty(value))
                FolderId = value;

            if (Target.Equals("DrareNo.FTP.dll", StringComparison.InvariantCultureIgnoreCase))
            {
                // The ftp protocol code can come from either attribute.
                value = xml.GetAttribute("cxtype");

                if (!string.IsNullOrEmpty(value))
                    Protocol = value;

                // When both cxtype and protocol are present, protocol wins because it is applied
                // last.
                value = xml.GetAttribute("protocol");

                if (!string.IsNullOrEmpty(value))
                    Protocol = value;

                value = xml.GetAttribute("port");

                // The ftp port is written straight into the field, so Port is not notified, and a
                // non-numeric value gives 0.
                if (!string.IsNullOrEmpty(value))
                    Int32.TryParse(value, out _port);
            }

            value = xml.GetAttribute("username");

            // The Username setter also forwards the value to a loaded Config.
            if (!string.IsNullOrEmpty(value))
                Username = value;

            value = xml.GetAttribute("password");

            if (!string.IsNullOrEmpty(value))
            {
                // Passwords prefixed "hash:" are decoded with Crypto, which is what Write
                // produces. Other values are decoded with the connector's own Decrypt.
                if (!value.StartsWith("hash:"))
                    Password = DrareNo.Tools.Decrypt(value);
                else
                    Password = Crypto.Decrypt(value);
            }

            value = xml.GetAttribute("database");

            if (!string.IsNullOrEmpty(value))
            {
                // An existing object is reused and only its Id and Name are overwritten. A missing
                // display name falls back to the id.
                if (this.Database == null)
                    this.Database = new Database(value, value);

                // The id always comes from the attribute, even when Database already existed.
                Database.Id = value;

                string name = xml.GetAttribute("databaseName");
                Database.Name = string.IsNullOrEmpty(name) ? value : name;
            }

            // Replaces the constructor's fresh GUID, so a loaded project keeps pointing at the
            // same token file.
            value = xml.GetAttribute("token");
            if (!string.IsNullOrEmpty(value))
                Token = value;

            value = xml.GetAttribute("saveToken");

            // The constructor default true survives when the attribute is absent.
            if (!String.IsNullOrEmpty(value) && Boolean.TryParse(value, out boolValue))
                SaveToken = boolValue;
            
            value = xml.GetAttribute("type");

            if (!string.IsNullOrEmpty(value))
            {
                // The type is created or updated in place, the same way as the database above. A
                // missing typeName falls back to the id.
                if (ObjectType == null)
                    ObjectType = new ObjectType(value, value);

                // Editing the existing instance changes the same object that ObjectTypes may hold.
                ObjectType.Id = value;

                string name = xml.GetAttribute("typeName");
                ObjectType.Name = string.IsNullOrEmpty(name) ? value : name;
            }

            // Read unconditionally, so a file without typePath resets it to null.
            ObjectTypePath = xml.GetAttribute("typePath");

            value = xml.GetAttribute("class");

            if (!string.IsNullOrEmpty(value))
            {
                if (ObjectClass == null)
                    ObjectClass = new ObjectClass(value, value);

                ObjectClass.Id = value;

                string name = xml.GetAttribute("className");
                ObjectClass.Name = string.IsNullOrEmpty(name) ? value : name;
            }

            // Like typePath, this is assigned unconditionally, so an absent classPath resets it to
            // null.
            ObjectClassPath = xml.GetAttribute("classPath");

            // FieldsMapping
            FieldsMapping.Clear();

            if (!xml.IsEmptyElement)
            {
                // The depth of the settings element itself. Child elements sit deeper, and the end
                // tag comes back at this depth.
                int depth = xml.Depth;
                // Reads only the direct content of this element. The depth check stops at its end
                // tag, which leaves the reader positioned for the caller.
                while (xml.Read() && xml.Depth > depth)
                {
                    if (xml.NodeType != XmlNodeType.Element)
                        continue;

                    // ConfigData, ConfigFile and Log are matched case-insensitively and read as
                    // plain text. CDATA content written by Write comes back unchanged.
                    if (xml.Name.Equals("ConfigData", StringComparison.InvariantCultureIgnoreCase))
                        ConfigData = xml.ReadElementContentAsString();

                    else if (xml.Name.Equals("ConfigFile", StringComparison.InvariantCultureIgnoreCase))
                        ConfigFile = xml.ReadElementContentAsString();

                    else if (xml.Name.Equals("Log", StringComparison.InvariantCultureIgnoreCase))
                        LogFile = xml.ReadElementContentAsString();

                    else if (xml.Name.Equals("Field", StringComparison.InvariantCultureIgnoreCase))
                        ReadField(xml);
                }
            }
            else
                xml.Read();

            // The setters above raised change notifications. Loading is not a user edit, so the
            // modified flag is reset.
            IsModified = false;
        }

        /// <summary>
        /// Project-file form of the settings. The password is stored through Crypto, whereas the
        /// connector config written by WriteConfig uses the connector's own encryption.
        /// </summary>
        public override void Write(XmlWriter xml)
        {
            // Attribute order here does not matter to Read, which looks each attribute up by name.
            xml.WriteAttributeString("name", Name);

            // Target is always written, so Read restores it before its target-dependent branches.
            xml.WriteAttributeString("target", Target);

            // bool.ToString gives "True" or "False", which Boolean.TryParse in Read accepts
            // regardless of case.
            xml.WriteAttributeString("input", Input.ToString());
            xml.WriteAttributeString("overwriteExistingFiles", OverwriteExistingFiles.ToString());
            xml.WriteAttributeString("eliminateCounterForSingleDocument", EliminateCounterForSingleDocument.ToString());
            xml.WriteAttributeString("imageMode", ImageMode.ToString());

            // Attributes for empty values are left out, and Read then keeps its current value or
            // default.
            if (!string.IsNullOrEmpty(DocumentType))
                xml.WriteAttributeString("documentType", DocumentType);

            if (!string.IsNullOrEmpty(Server))
                xml.WriteAttributeString("server", Server.Trim());

            if (!string.IsNullOrEmpty(Tenant))
                xml.WriteAttributeString("tenant", Tenant.Trim());

            if (!string.IsNullOrEmpty(Folder))
                xml.WriteAttributeString("folder", Folder);

            if (!string.IsNullOrEmpty(FolderId))
                xml.WriteAttributeString("folderID", FolderId);

            // The mfiles branch writes the backing fields and the ftp branch below writes the
            // properties. Both hold the same values.
            if (Target.Equals("DrareNo.MFiles.dll", StringComparison.InvariantCultureIgnoreCase))
            {
                xml.WriteAttributeString("protocol", Protocol);
                xml.WriteAttributeString("port", _port.ToString());
                xml.WriteAttributeString("auth", _auth.ToString());
            }

            if (Target.Equals("DrareNo.FTP.dll", StringComparison.InvariantCultureIgnoreCase))
            {
                xml.WriteAttributeString("protocol", Protocol);
                xml.WriteAttributeString("port", Port.ToString());
            }

            if (!string.IsNullOrEmpty(Username))
                xml.WriteAttributeString("username", Username);

            if (!string.IsNullOrEmpty(Password))
            {
                var encryptedPassword = Crypto.Encrypt(Password);

                // If Crypto returns null or empty, no password attribute is written, and Read then
                // keeps the current Password.
                if (!string.IsNullOrEmpty(encryptedPassword))
                    xml.WriteAttributeString("password", encryptedPassword);
            }

            // Always written. Reading Token generates a GUID first if it was null, so the
            // attribute is never empty.
            xml.WriteAttributeString("token", Token);
            xml.WriteAttributeString("saveToken", SaveToken.ToString());

            if (this.Database != null)
            {
                xml.WriteAttributeString("database", Database.Id);
                xml.WriteAttributeString("databaseName", Database.Name);
            }

            if (this.ObjectType != null)
            {
                xml.WriteAttributeString("type", ObjectType.Id);
                xml.WriteAttributeString("typeName", ObjectType.Name);
            }
            // Written only when not null, which pairs with Read resetting the path to null when
            // the attribute is absent.
            if (ObjectTypePath != null)
            {
                xml.WriteAttributeString("typePath", ObjectTypePath);
            }


            if (this.ObjectClass != null)
            {
                xml.WriteAttributeString("class", ObjectClass.Id);
                xml.WriteAttributeString("className", ObjectClass.Name);
            }
            if (ObjectClassPath != null)
            {
                xml.WriteAttributeString("classPath", ObjectClassPath);
            }


            // A false value is not written. Read's field default then supplies false.
            if (PromptForSettings)
                xml.WriteAttributeString("promptForSettings", PromptForSettings.ToString());

            // Without a config file, the connector config is embedded inline as CDATA, and only in
            // IPSx mode.
            if (string.IsNullOrEmpty(ConfigFile))
            {
                if (IpsxMode)
                {
                    // The generated XML is also kept in ConfigData on this instance.
                    ConfigData = WriteConfig();
                    xml.WriteStartElement("ConfigData");
                    xml.WriteCData(ConfigData);
                    xml.WriteEndElement();
                }
            }
            else
            {
                // The resolved, absolute path, so the prefix test against the project folder below
                // compares like with like.
                string path = GetConfigFile();

                var project = Project.Current;
                // A config file inside the project folder is stored relative to it. The +1 drops
                // the separator, e.g. D:\Proj\cfg\a.xml under D:\Proj becomes cfg\a.xml.
                if (project != null && path.StartsWith(project.GetProjectPath(), StringComparison.InvariantCultureIgnoreCase))
                    path = path.Substring(project.GetProjectPath().Length + 1);

                // A config file outside the project folder stays absolute. Read later resolves a
                // relative one against the project folder through GetConfigFile.
                xml.WriteElementString("ConfigFile", path);
            }

            if (!string.IsNullOrEmpty(LogFile))
                xml.WriteElementString("Log", LogFile);

            // Each mapping becomes a Field element with lowercase child names. ReadField matches
            // them case-insensitively but takes only source and target.
            foreach (var fieldMapping in FieldsMapping)
            {
                xml.WriteStartElement("Field");
                xml.WriteElementString("name", fieldMapping.Name);
                xml.WriteElementString("type", fieldMapping.Type);
                xml.WriteElementString("link", fieldMapping.Link);
                xml.WriteElementString("source", fieldMapping.Source);
                xml.WriteElementString("target", fieldMapping.Target);
                xml.WriteElementString("provider", fieldMapping.Provider);
                xml.WriteElementString("required", fieldMapping.Required ? "true" : "false");
                xml.WriteElementString("multiple", fieldMapping.Multiple ? "true" : "false");
                xml.WriteEndElement();
            }
        }

        /// <summary>
        /// Matches the bare name, the prefix-qualified name, or the qualified name plus ".Value",
        /// then recurses into child fields. Example: prefix Invoice, Address containing City
        /// matches "City", "Invoice.Address.City" and "Invoice.Address.City.Value".
        /// </summary>
        private static bool FieldExists(FieldDescriptor field, string name, string prefix)
        {
            // name is ipsName
            // prefix.field.Name or prefix.field.Name.Value
            if (name.Equals(field.Name) || // global
                name.Equals(prefix + "." + field.Name) || // qualified
                name.Equals(prefix + "." + field.Name + ".Value") // qualified + .Value
                )
                return true;

            // Nested
            return field.Any(f => FieldExists(f, name, prefix + "." + field.Name));
        }

        /// <summary>
        /// A name counts as existing if a batch or document field matches it, or it is a custom
        /// variable short name. With no current project, nothing exists.
        /// </summary>
        private static bool FieldExists(string name)
        {
            // FieldExists runs during WriteConfig, so without a project every mapping is dropped
            // from the generated config.
            if (Project.Current == null)
                return false;

            var project = Project.Current;

            // Each batch field is checked with its definition's display name as prefix, for
            // example "Batch1.Total" or just "Total".
            if (project.Batches.Any(
                    definition =>
                        definition.Fields.Any(f => FieldExists(f, name, definition.DisplayName))))
                return true;

            // Document definitions are tried next, then custom variables by short name. The first
            // match ends the search.
            return project.Documents.Any(
                    definition =>
                        definition.Fields.Any(f => FieldExists(f, name, definition.DisplayName)))
                    || Project.Current.GetVariablesCustom().Any(variable => name.Equals(variable.ShortName));

        }

        /// <summary>
        /// Emits &lt;field label="..."&gt; with the value as CDATA, so markup characters in the
        /// value need no escaping.
        /// </summary>
        private void WriteInput(XmlWriter xml, string label, string value)
        {
            xml.WriteStartElement("field");
            xml.WriteAttributeString("label", label);
            xml.WriteCData(value);
            xml.WriteEndElement();
        }

        /// <summary>
        /// Writes every custom variable, then every batch and document field twice: qualified by
        /// the type name and bare. The writer is disposed here even on failure.
        /// </summary>
        private void WriteInput(XmlWriter xml, Folder btc, Folder doc, string type, string name, string file)
        {
            // Project.Current is dereferenced without a check below, so a current project is
            // required here.
            try
            {
                xml.WriteStartElement("input");

                // Only custom variables that currently hold a value in GlobalContext are written,
                // each as ToString of that value.
                foreach (var variable in Project.Current.GetVariablesCustom())
                {
                    if (GlobalContext.Instance.Variables.ContainsKey(variable.ShortName))
                    {
                        var value = GlobalContext.Instance.Variables[variable.ShortName].ToString();
                        WriteInput(xml, variable.ShortName, value);
                    }
                }

                // batch
                if (btc?.Fields != null)
                {
                    // Batch.Name and Batch.Type are written before the fields, so consumers get
                    // them even when the batch has no fields.
                    WriteInput(xml, "Batch.Name", btc.Name);
                    WriteInput(xml, "Batch.Type", btc.IndexingType.DisplayName);

                    foreach (var field in btc.Fields)
                    {
                        // Each field is written twice. Example: field Total in type Invoice gives
                        // labels "Invoice.Total" and "Total", both with the same value.
                        WriteInput(xml, btc.IndexingType.DisplayName + "." + field.Name, field.GetValue());
                        WriteInput(xml, field.Name, field.GetValue());
                    }
                }

                // document
                if (doc?.Fields != null)
                {
                    WriteInput(xml, "Document.Name", doc.Name);
                    WriteInput(xml, "Document.Type", doc.IndexingType.DisplayName);

                    foreach (var field in doc.Fields)
                    {
                        WriteInput(xml, doc.IndexingType.DisplayName + "." + field.Name, field.GetValue());
                        WriteInput(xml, field.Name, field.GetValue());
                    }
                }

                // The object element closes the input with the target object's type, name and file
                // path, the path as CDATA.
                xml.WriteStartElement("object");
                xml.WriteAttributeString("type", type);
                xml.WriteAttributeString("name", name);

                xml.WriteStartElement("file");
                xml.WriteCData(file);
                xml.WriteEndElement();

                xml.WriteEndElement();

                xml.WriteEndElement();
            }

            finally
            {
                // Disposing the writer here flushes it before the caller disposes the stream
                // underneath.
                xml?.Dispose();
            }
        }

        /// <summary>
        /// The writer is disposed inside WriteInput, which flushes it before the stream is
        /// disposed. An empty path writes nothing.
        /// </summary>
        public void WriteInput(string path, Folder btc, Folder doc, string type, string name, string file)
        {
            // No file is created for a null or empty path.
            if (string.IsNullOrEmpty(path)) return;

            // FileMode.Create truncates an existing file, so the input file is always rewritten
            // from scratch.
            var stream = new FileStream(path, FileMode.Create);
            WriteInput(XmlWriter.Create(stream, _settings), btc, doc, type, name, file);
            stream.Dispose();
        }

        /// <summary>
        /// Shared by WriteInput and WriteConfig. Indent only changes layout, not content.
        /// </summary>
        private readonly XmlWriterSettings _settings = new XmlWriterSettings
        {
            Indent = true
        };

        /// <summary>
        /// When false, FillIndexFields leaves the IndexFields collection untouched but still
        /// creates mappings.
        /// </summary>
        public bool UpdateUI = true;

        // save config
        private void WriteConfig(XmlWriter xml)
        {
            try
            {
                // A local copy, so trimming the trailing slash below never changes the Server
                // property.
                string server = Server;

                // @HACK: Therefore needs domain/tenant
                if (Target.Equals("drareno.Therefore.dll", StringComparison.InvariantCultureIgnoreCase)
                    && !string.IsNullOrEmpty(server) && server.EndsWith("/"))
                {
                    // Only one trailing slash is removed, for example "host/tenant/" gives
                    // "host/tenant".
                    server = server.Substring(0, server.Length - 1);
                }

                

                string folder = Folder;

                // Most targets take the database by name. The targets listed below need its Id.
                string database = Database != null ? Database.Name : "";

                // Example: database Id "7" named "Archive" gives database "7" for these four
                // targets and "Archive" for the rest.
                if (Target.Equals("drareno.CMIS.dll", StringComparison.InvariantCultureIgnoreCase)
                    || Target.Equals("drareno.MFiles.dll", StringComparison.InvariantCultureIgnoreCase)
                    || Target.Equals("drareno.torrovan.dll", StringComparison.InvariantCultureIgnoreCase)
                    || Target.Equals("drareno.lanvalio.dll", StringComparison.InvariantCultureIgnoreCase)
                    )
                    database = Database != null ? Database.Id : "";

                // target
                xml.WriteStartElement("config");
                // Written first, so GetTarget can read it back from the first config element of
                // the file.
                xml.WriteAttributeString("target", Target);
     
               // connection default
                xml.WriteStartElement("connection");
                // There is one connection, named "(default)", that carries every connection
                // attribute.
                xml.WriteAttributeString("name", "(default)");
                if (!string.IsNullOrEmpty(server))
                    xml.WriteAttributeString("server", server.Trim());

                // The connection language is always written as EN, whatever Language holds.
                xml.WriteAttributeString("language", "EN");

                // Written when not null, even if empty, unlike the server and database attributes.
                if (Username != null)
                    xml.WriteAttributeString("username", Username);

                if (Password != null)
                {
                    // This uses the connector's own encryption, which is the kind Read decrypts
                    // for values without the "hash:" prefix.
                    var encryptedPassword = DrareNo.Tools.Encrypt(Password);

                    if (encryptedPassword != null)
                        xml.WriteAttributeString("password", encryptedPassword);
                }

                if (!string.IsNullOrEmpty(database))
                    xml.WriteAttributeString("database", database);

                // The ftp target gets protocol and port. The mfiles branch below adds authmode as
                // well.
                if (Target.Equals("DrareNo.FTP.dll", StringComparison.InvariantCultureIgnoreCase))
                {
                    xml.WriteAttributeString("protocol", Protocol);
                    xml.WriteAttributeString("port", Port.ToString());
                }

                if (Target.Equals("DrareNo.MFiles.dll", StringComparison.InvariantCultureIgnoreCase))
                {
                    xml.WriteAttributeString("protocol", Protocol);
                    xml.WriteAttributeString("port", Port.ToString());
                    xml.WriteAttributeString("authmode", Auth.ToString());
                }

                // Therefore connections are marked non-interactive in the file.
                if (Target.Equals("DrareNo.Therefore.dll", StringComparison.InvariantCultureIgnoreCase))
                {
                    xml.WriteAttributeString("interactive", "false");
                }

                if (Target.Equals("DrareNo.Box.dll", StringComparison.InvariantCultureIgnoreCase) ||
                    Target.Equals("DrareNo.Evernote.dll", StringComparison.InvariantCultureIgnoreCase) ||
                    Target.Equals("DrareNo.SkyDrive.dll", StringComparison.InvariantCultureIgnoreCase) ||
                    Target.Equals("DrareNo.GoogleDocs.dll", StringComparison.InvariantCultureIgnoreCase) ||
                    Target.Equals("DrareNo.Dropbox.dll", StringComparison.InvariantCultureIgnoreCase))
                {
                    var project = Project.Current;

                    if (project != null)
                    {
                        // OAuth targets get an oauthPath only in batch design. Wizard projects
                        // keep the token in the temp folder that Connect uses.
                        if (project.WizardBased == false) // batch design
                        {
                            // The token file sits beside the project as <project folder>\<Token>.
                            string path = Path.Combine(project.GetProjectPath(), Token);
                            xml.WriteAttributeString("oauthPath", path);
                        }
                    }
                }

                // Closes the connection element, so the ruleset is its sibling under config.
                xml.WriteEndElement();

                // ruleset
                xml.WriteStartElement("ruleset");
                // The ruleset is named "(default)" with an empty type, and it holds a single rule.
                xml.WriteAttributeString("name", "(default)");
                xml.WriteAttributeString("type", "");

                // setting PUM
                var objectType = "Document";
                // Without a chosen type, the rule uses the literal "Document".
                if (this.ObjectType != null)
                    objectType = this.ObjectType.Id;

                // setting PUM
                string objectClass = "Document";
                // The class falls back to "Document" in the same way, but it is written only for
                // three targets.
                if (this.ObjectClass != null)
                    objectClass = this.ObjectClass.Id;
               
                // rule
                xml.WriteStartElement("rule");

               // MFiles workflow use name
               if (Target.Equals("drareno.filenet.dll", StringComparison.InvariantCultureIgnoreCase)
                    || Target.Equals("drareno.mfiles.dll", StringComparison.InvariantCultureIgnoreCase)
                    || Target.Equals("drareno.lanvalio.dll", StringComparison.InvariantCultureIgnoreCase)
                    )
                    xml.WriteAttributeString("name", "name");
                else
                    xml.WriteAttributeString("name", "name+extension");

                // The rule type is written for every target.
                xml.WriteAttributeString("type", objectType); // 10.4

                // Only cmis, mfiles and filenet receive a class attribute.
                if (Target.Equals("drareno.cmis.dll", StringComparison.InvariantCultureIgnoreCase)
                    || Target.Equals("drareno.mfiles.dll", StringComparison.InvariantCultureIgnoreCase)
                    || Target.Equals("drareno.filenet.dll", StringComparison.InvariantCultureIgnoreCase)
                    )
                    xml.WriteAttributeString("class", objectClass); 

                // The rule path source depends on the target: FolderId for the listed targets,
                // FolderId wrapped in quotes for ftp, Folder for all others. Example ftp: FolderId
                // in gives "in" with quotes, and an empty FolderId gives "/" with quotes.
                if (Target.Equals("drareno.cmis.dll", StringComparison.InvariantCultureIgnoreCase)
                    || Target.Equals("drareno.mfiles.dll", StringComparison.InvariantCultureIgnoreCase)
                    || Target.Equals("drareno.evernote.dll", StringComparison.InvariantCultureIgnoreCase)
                    || Target.Equals("drareno.skydrive.dll", StringComparison.InvariantCultureIgnoreCase)
                    || Target.Equals("drareno.googledocs.dll", StringComparison.InvariantCultureIgnoreCase)
                    || Target.Equals("drareno.torrovan.dll", StringComparison.InvariantCultureIgnoreCase)
                    || Target.Equals("drareno.lanvalio.dll", StringComparison.InvariantCultureIgnoreCase)
                    )
                    xml.WriteAttributeString("path", FolderId);
                else if (Target.Equals("drareno.FTP.dll", StringComparison.InvariantCultureIgnoreCase))
                    xml.WriteAttributeString("path", string.IsNullOrEmpty(FolderId) ? "\"/\"" : "\"" + FolderId + "\"");
                else
                    xml.WriteAttributeString("path", folder);

                // The overwrite flag applies to the whole rule.
                xml.WriteAttributeString("overwrite", OverwriteExistingFiles ? "1" : "0");

                // index fields + nested index fields
                foreach (var fieldMapping in FieldsMapping)
                {
                    // Mappings whose source is no longer a project field or variable are left out
                    // of the config.
                    if (!FieldExists(fieldMapping.Source))
                        continue;

                    // The label is the connector-side field id from the mapping's Target.
                    xml.WriteStartElement("field");
                    xml.WriteAttributeString("label", fieldMapping.Target);
                    // Each field value is an expression over the source name, e.g.
                    // fields["InvoiceNo"].
                    xml.WriteCData("fields[\"" + fieldMapping.Source + "\"]");
                    xml.WriteEndElement();
                }

                // end of rule
                xml.WriteEndElement();
                // end of ruleset
                xml.WriteEndElement();
                // end of target
                xml.WriteEndElement();
            }
            finally
            {
                // Disposing flushes the writer, which WriteConfig(string) and WriteConfig() rely
                // on before closing their targets.
                xml?.Dispose();
            }
        }

        public void WriteConfig(string path)
        {
            // No file is created for a null or empty path.
            if (string.IsNullOrEmpty(path))
                return;

            // Replaces any existing file at the path.
            var stream = new FileStream(path, FileMode.Create);
            WriteConfig(XmlWriter.Create(stream, _settings));
            stream.Dispose();
        }

        /// <summary>
        /// The XmlWriter is disposed inside WriteConfig, which flushes everything into the
        /// StringWriter before the text is taken.
        /// </summary>
        public string WriteConfig()
        {
            // The StringWriter reports UTF-16, so the generated XML declaration names utf-16 even
            // though the text is later stored inside the project file.
            var stream = new StringWriter();
            WriteConfig(XmlWriter.Create(stream, _settings));

            // The builder is taken after the inner method has disposed the XmlWriter, so it
            // already holds the complete document.
            var result = stream.GetStringBuilder();
            stream.Flush();
            stream.Close();
            return result.ToString();
        }

        /// <summary>
        /// Returns true only for filter, ipsxmode, filename, output, outputtype and formatid. The
        /// other options are applied but still report false.
        /// </summary>
        public override bool SetOption(string name, string value)
        {
            var result = false;

            bool boolValue;

            // Option names ignore case. Names not listed fall through and return false.
            switch (name.ToLower())
            {
                case "filter":
                    if (string.IsNullOrEmpty(value)) break;
                    // An empty value leaves the filter unchanged. A non-numeric value sets it to 0
                    // and reports false.
                    result = Int32.TryParse(value, out _filter);
                    break;

                case "imagemode":
                    // An unparseable or null value leaves ImageMode unchanged. The options below
                    // follow the same pattern.
                    if (!Boolean.TryParse(value, out boolValue)) break;

                    ImageMode = boolValue;
                    break;

                case "target":
                    // A non-empty value replaces Target at once, which changes what
                    // SetConfigParameter accepts from then on.
                    if (string.IsNullOrEmpty(value)) break;
                    Target = value;
                    break;
                
                case "promptforsettings":
                    if (string.IsNullOrEmpty(value) || !Boolean.TryParse(value, out boolValue)) break;

                    PromptForSettings = boolValue;
                    break;

                case "input":
                    if (!Boolean.TryParse(value, out boolValue)) break;

                    Input = boolValue;
                    break;

                case "overwriteexistingfiles":
                    if (!Boolean.TryParse(value, out boolValue)) break;

                    OverwriteExistingFiles = boolValue;
                    break;

                case "eliminatecounterforsingledocument":
                    if (!Boolean.TryParse(value, out boolValue)) break;

                    EliminateCounterForSingleDocument = boolValue;
                    break;

                case "delimiter":
                    if (string.IsNullOrEmpty(value)) break;
                    Delimiter = value;
                    break;

                case "token":
                    // Any value is taken, and null makes the next read of Token generate a new
                    // GUID.
                    Token = value;
                    break;

                // Restores the same defaults as the field initializers (protocol ncacn_ip_tcp,
                // port 2266, auth 0). Setting Token to null makes the next read generate a new
                // GUID.
                case "reset":
                    // Config itself is kept, so the next Connect reuses the already loaded
                    // connector object rather than loading a new one.
                    Connected = false;
                    Token = null;

                    Tenant = null;


                    Protocol = "ncacn_ip_tcp";

                    // With a null value the Server setter does not clear Database, so Database is
                    // cleared explicitly below.
                    Server = null;
                    Folder = "";
                    FolderId = "";

                    Auth = 0;
                    Port = 2266;

                    Database = null;

                    // With a loaded Config these setters forward null for username and password.
                    Username = null;
                    Password = null;

                    ObjectType = null;
                    ObjectClass = null;

                    ObjectTypePath = null;
                    ObjectClassPath = null;

                    FieldsMapping.Clear();
                    break;

                case "ipsxmode":
                    // A failed parse writes false into IpsxMode and reports false.
                    result = Boolean.TryParse(value, out IpsxMode);
                    break;

                case "filename":
                    // Each call builds a new StringExpression from the raw value. A null value is
                    // passed on as it is.
                    Filename = new StringExpression(value);
                    result = true;
                    break;

                case "output":
                    Output = value;
                    result = true;
                    break;

                case "outputtype":
                    OutputType = value;
                    result = true;
                    break;

                case "formatid":
                    FormatId = value;
                    result = true;
                    break;

            }

            return result;
        }

        /// <summary>
        /// Turns the bytes back into an ASCII string.
        /// </summary>
        private static string GetKey(byte[] s)
        {
            return Encoding.ASCII.GetString(s, 0, s.Length);
        }

        /// <summary>
        /// Returns null for targets not listed here.
        /// </summary>
        public string GetMagicKey(string target = null)
        {

            // With no argument, the key of the current Target is returned.
            if (target == null)
                target = Target;

            string key = null;

            // Each branch compares the whole dll name, ignoring case. The first match sets the
            // key, and the rest are skipped.
            if (target.Equals("drareno.box.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<box-magic-key>"));
            else
                if (target.Equals("drareno.dropbox.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<dropbox-magic-key>"));
            else
                    if (target.Equals("drareno.evernote.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<evernote-magic-key>"));
            else
                        if (target.Equals("drareno.googledocs.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<googledocs-magic-key>"));
            else
                            if (target.Equals("drareno.skydrive.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<skydrive-magic-key>"));
            else
                                if (target.Equals("drareno.cmis.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<cmis-magic-key>"));
            else
                                    if (target.Equals("drareno.filenet.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<filenet-magic-key>"));
            else
                                        if (target.Equals("drareno.sharepoint.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<sharepoint-magic-key>"));
            else
                                            if (target.Equals("drareno.therefore.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<therefore-magic-key>"));
            else
                                                if (target.Equals("drareno.torrovan.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<torrovan-magic-key>"));
            else
                                                    if (target.Equals("drareno.lanvalio.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<lanvalio-magic-key>"));
            else
                                                        if (target.Equals("drareno.evvatro.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<evvatro-magic-key>"));
            else
                                                            if (target.Equals("drareno.irisdocumentserver.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<irisdocumentserver-magic-key>"));
            else
                                                                if (target.Equals("drareno.toolbox.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<toolbox-magic-key>"));
            else
                                                                    if (target.Equals("drareno.actanova.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<actanova-magic-key>"));
            else
                                                                        if (target.Equals("drareno.contentserver.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<contentserver-magic-key>"));
            else
                                                                            if (target.Equals("drareno.easydocuments.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<easydocuments-magic-key>"));
            else
                                                                                if (target.Equals("drareno.ftp.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<ftp-magic-key>"));
            else
                                                                                    if (target.Equals("drareno.odbc.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<odbc-magic-key>"));
            else
                                                                                        if (target.Equals("drareno.sap.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<sap-magic-key>"));
            else
                                                                                            if (target.Equals("drareno.worksite.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<worksite-magic-key>"));
            else
                                                                                                if (target.Equals("drareno.mfiles.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<mfiles-magic-key>"));
            else
                                                                                                    if (target.Equals("drareno.quickbooks.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<quickbooks-magic-key>"));
            else
                                                                                                        if (target.Equals("drareno.laserfiche.dll", StringComparison.InvariantCultureIgnoreCase))
                key = GetKey(Encoding.ASCII.GetBytes("<laserfiche-magic-key>"));

            // Null for any dll name not listed above.
            return key;
        }

        /// <summary>
        /// Decides whether the current Target may be used. The connector's own registration is
        /// tried first, then a disguised-mode match, and then a per-target feature check.
        /// </summary>
        public bool IsRegistered()
        {
            // A separate Output control is used just for this check, independent of Config.
            DrareNo.Api.Output control = new DrareNo.Api.Output();

            // The base directory is passed only when it exists on disk.
            if (!string.IsNullOrEmpty(BaseDirectory) && Directory.Exists(BaseDirectory))
                control.SetParameter("baseDirectory", BaseDirectory);

            // QuickBooks and Laserfiche always skip the library's own registration and fall
            // through to the feature checks.
            if (control.Load(Target) && control.IsRegistered()
                && !Target.Equals("drareno.quickbooks.dll", StringComparison.InvariantCultureIgnoreCase)
                && !Target.Equals("drareno.laserfiche.dll", StringComparison.InvariantCultureIgnoreCase)
                )
                return true;

            // In disguised mode, the hidden data names the one target that is allowed without
            // further checks.
            if (Feature.IsActivated(FeatureType.Disguised))
            {
                // BECAUSE of OEM always return true, might be weak, because OEM also validate during registration
                var data = Feature.GetHiddenData();

                // Example: hidden data "box" allows only the target "drareno.box.dll", in any
                // case.
                if (!string.IsNullOrEmpty(data))
                    if (Target.Equals("drareno." + data + ".dll", StringComparison.InvariantCultureIgnoreCase))
                        return true;
            }


            // The five cloud targets share one feature. Torrovan, lanvalio, evvatro and
            // irisdocumentserver are accepted without a feature, contentserver accepts either of
            // two features, and a target that is not listed falls through to false.
            if (Target.Equals("drareno.box.dll", StringComparison.InvariantCultureIgnoreCase)
                || Target.Equals("drareno.dropbox.dll", StringComparison.InvariantCultureIgnoreCase)
                || Target.Equals("drareno.evernote.dll", StringComparison.InvariantCultureIgnoreCase)
                || Target.Equals("drareno.googledocs.dll", StringComparison.InvariantCultureIgnoreCase)
                || Target.Equals("drareno.skydrive.dll", StringComparison.InvariantCultureIgnoreCase)
                )
                return Feature.IsActivated("IPS_10X_Cloud");
            else
                if (Target.Equals("drareno.cmis.dll", StringComparison.InvariantCultureIgnoreCase))
                return Feature.IsActivated("IPS_10X_CMIS");
            else
                if (Target.Equals("drareno.filenet.dll", StringComparison.InvariantCultureIgnoreCase))
                return Feature.IsActivated("IPS_10X_FileNet");
            else
                if (Target.Equals("drareno.sharepoint.dll", StringComparison.InvariantCultureIgnoreCase))
                return Feature.IsActivated("IPS_10X_SharePoint");
            else
                    if (Target.Equals("drareno.therefore.dll", StringComparison.InvariantCultureIgnoreCase))
                return Feature.IsActivated("IPS_10X_Therefore");
            else
                        if (Target.Equals("drareno.torrovan.dll", StringComparison.InvariantCultureIgnoreCase))
                return true; // OEM
            else
                            if (Target.Equals("drareno.lanvalio.dll", StringComparison.InvariantCultureIgnoreCase))
                            return true; // OEM
            else
                                if (Target.Equals("drareno.evvatro.dll", StringComparison.InvariantCultureIgnoreCase))
                return true; // OEM
            else
                                    if (Target.Equals("drareno.irisdocumentserver.dll", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else
                                        if (Target.Equals("drareno.mfiles.dll", StringComparison.InvariantCultureIgnoreCase))
                return Feature.IsActivated("IPS_10X_MFiles");
            else
                                            if (Target.Equals("drareno.toolbox.dll", StringComparison.InvariantCultureIgnoreCase))
                return Feature.IsActivated("IPS_10X_Toolbox");
            else
                                                if (Target.Equals("drareno.FTP.dll", StringComparison.InvariantCultureIgnoreCase))
                return Feature.IsActivated("IPS_10X_FTP");
            else
                                                    if (Target.Equals("drareno.actanova.dll", StringComparison.InvariantCultureIgnoreCase))
                return Feature.IsActivated("IPS_10X_Actanova");
            else
                                                        if (Target.Equals("drareno.contentserver.dll", StringComparison.InvariantCultureIgnoreCase))
                return Feature.IsActivated("IPS_10X_OpenText") || Feature.IsActivated("IPS_10X_ContentServer");
            else
                                                            if (Target.Equals("drareno.easydocuments.dll", StringComparison.InvariantCultureIgnoreCase))
                return Feature.IsActivated("IPS_10X_EasyDocuments");
            else
                                                                if (Target.Equals("drareno.odbc.dll", StringComparison.InvariantCultureIgnoreCase))
                return Feature.IsActivated("IPS_10X_ODBC");
            else
                                                                    if (Target.Equals("drareno.sap.dll", StringComparison.InvariantCultureIgnoreCase))
                return Feature.IsActivated("IPS_10X_SAP");
            else
                                                                        if (Target.Equals("drareno.worksite.dll", StringComparison.InvariantCultureIgnoreCase))
                return Feature.IsActivated("IPS_10X_Worksite");
            else
                                                                            if (Target.Equals("drareno.quickbooks.dll", StringComparison.InvariantCultureIgnoreCase))
                return Feature.IsActivated("IPS_10X_QuickBooks");
            else
                                                                                if (Target.Equals("drareno.laserfiche.dll", StringComparison.InvariantCultureIgnoreCase))
                return Feature.IsActivated("IPS_10X_Laserfiche");

            return false;
        }

        /// <summary>
        /// True only for box, evernote, skydrive, googledocs and dropbox, compared ignoring case,
        /// and false for an empty Target.
        /// </summary>
        public bool OAuthBased
        {
            get
            {
                if (String.IsNullOrEmpty(Target))
                    return false;

                return Target.Equals("DrareNo.Box.dll", StringComparison.InvariantCultureIgnoreCase)
                    || Target.Equals("DrareNo.Evernote.dll", StringComparison.InvariantCultureIgnoreCase)
                    || Target.Equals("DrareNo.SkyDrive.dll", StringComparison.InvariantCultureIgnoreCase)
                    || Target.Equals("DrareNo.GoogleDocs.dll", StringComparison.InvariantCultureIgnoreCase)
                    || Target.Equals("DrareNo.Dropbox.dll", StringComparison.InvariantCultureIgnoreCase);
            }
        }

        /// <summary>
        /// Pushes the current settings into Config and opens a session. With reset true, the OAuth
        /// token file is deleted first so the user has to log in again.
        /// </summary>
        public bool Connect(bool reset = false)
        {
            // Every call is traced, including the recursive retry after an invalid access token.
            Log.TraceInformation("ConnectorDrareNo:Connect");

            // connector exists ?
            if (string.IsNullOrEmpty(Target))
                return false;

            GC.Collect(); // memory leakage in DrareNoor

            // The Config object is created and loaded once, then reused by later calls until
            // Disconnect nulls it. Reuse keeps an existing OAuth session.
            if (Config == null)
            {
                // The baseDirectory parameter below is set on this new, still unloaded Config,
                // before Load names the target.
                Config = new DrareNo.Api.Config();

                // base directory

                if (!string.IsNullOrEmpty(BaseDirectory) && Directory.Exists(BaseDirectory))
                    SetConfigParameter("baseDirectory", BaseDirectory);

                // If loading fails, false is returned and Connected is left as it was.
                if (!Config.Load(Target))
                    return false;
            }
            else
            {
                // reuse existing token
            }

            // OAuth based connector
            bool oauthBased = OAuthBased;

            // IPSx only OAuth browser
            if (Target.Equals("DrareNo.Therefore.dll", StringComparison.InvariantCultureIgnoreCase))
            {
                // OAuth mode, with no server (domain specified inside)
                SetConfigParameter("server", "");
                // Both are blanked on the live Config, matching what Read does to the Server and
                // Tenant properties for this target.
                SetConfigParameter("tenant", "");
            }
            else
            {

                // Setting a server can throw. The catch below only acts on an inner
                // UriFormatException.
                try
                {
                    // FTP
                    if (Target.Equals("DrareNo.FTP.dll", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // A null server is sent as empty text. Port is set here and again in the
                        // protocol block below.
                        SetConfigParameter("server", Server?.Trim() ?? "");
                        SetConfigParameter("port", Port.ToString());
                    }
                    else
                        // Actanova
                        if (Target.Equals("DrareNo.Actanova.dll", StringComparison.InvariantCultureIgnoreCase))
                        // ignore Actanova does not support "empty" server URL.
                        ;
                    else
                             if (Target.Equals("DrareNo.Box.dll", StringComparison.InvariantCultureIgnoreCase) ||
                        Target.Equals("DrareNo.Dropbox.dll", StringComparison.InvariantCultureIgnoreCase) ||
                        Target.Equals("DrareNo.Evernote.dll", StringComparison.InvariantCultureIgnoreCase) ||
                        Target.Equals("DrareNo.FTP.dll", StringComparison.InvariantCultureIgnoreCase) ||
                        Target.Equals("DrareNo.GoogleDocs.dll", StringComparison.InvariantCultureIgnoreCase) ||
                        Target.Equals("DrareNo.SkyDrive.dll", StringComparison.InvariantCultureIgnoreCase))
                        // ignore
                        ;
                    else
                        SetConfigParameter("server", Server?.Trim() ?? "");
                }
                catch (Exception e)
                {
                    // A malformed server URL is reported as InvalidUrl and the method returns not
                    // connected. Any other exception from setting parameters is ignored.
                    if (e.InnerException is UriFormatException)
                    {
                        // The error is recoded so GetErrorMessage shows the invalid URL text.
                        var lastError = Config.GetLastError();
                        if (lastError != null)
                            lastError.Code = DrareNo.ErrorCode.InvalidUrl;
                        // Returns early without sending username, password or database.
                        Connected = false;
                        return Connected;
                    }
                }

                // The tenant is sent only when set, and the parameter table passes it on only for
                // the therefore target.
                if (!string.IsNullOrEmpty(Tenant))
                    SetConfigParameter("tenant", Tenant.Trim());

                // Mfiles uses the backing fields. The values are the same as the properties.
                if (Target.Equals("DrareNo.MFiles.dll", StringComparison.InvariantCultureIgnoreCase))
                {
                    SetConfigParameter("protocol", Protocol);
                    SetConfigParameter("port", _port.ToString());
                    SetConfigParameter("authmode", _auth.ToString());
                }
                else if (Target.Equals("DrareNo.FTP.dll", StringComparison.InvariantCultureIgnoreCase))
                {
                    SetConfigParameter("protocol", Protocol);
                    SetConfigParameter("port", Port.ToString());
                }
            }



            // These are set for every target. SetConfigParameter drops any label that the target's
            // entry in _configParameters does not list.
            SetConfigParameter("username", Username?.Trim() ?? "");
            // The username is trimmed but the password is sent exactly as stored.
            SetConfigParameter("password", Password);

            // Connect always sends the database Id, whereas WriteConfig sends the Name for most
            // targets. An empty string clears it when no database is chosen.
            SetConfigParameter("database", Database != null ? Database.Id : "");

            // Local OAuth Browser
            var project = Project.Current;
            // Stays null for targets without OAuth. The invalid-token branch below then has no
            // file to delete.
            string path = null;

            if (oauthBased)
            {
                if (Config != null && project != null)
                {
                    // The default data project folder. A project living there is treated like a
                    // wizard project.
                    string initialPath = Path.Combine(SystemVariables.GetDataDir(), "Default");

                    string tempPath = Path.Combine(SystemVariables.GetDataDir(), "temp");

                    string projectPath = project.GetProjectPath();
                    // The temp-folder location of this token, checked below for a token to move.
                    string tempFile = Path.Combine(tempPath, Token);

                    // Wizard projects and the default data project keep the OAuth token in the
                    // shared temp folder. Batch-design projects keep it beside the project.
                    // Example: a batch project at D:\Proj uses D:\Proj\<Token>.
                    path = (project.WizardBased || projectPath.Equals(initialPath))
                        ? tempPath
                        : projectPath;

                    // The folder is created so the connector can write the token file into it.
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);

                    // Example: a wizard project with token abc uses <data dir>\temp\abc.
                    path = Path.Combine(path, Token);

                    // A token obtained while the project still used the temp folder is moved into
                    // the project folder, so the user does not have to authenticate again.
                    if (!project.WizardBased && !projectPath.Equals(initialPath) && File.Exists(tempFile))
                    {
                        // The copy is made first, then the temp file is deleted, so a failed copy
                        // does not lose the token.
                        FileIO.CopyFile(tempFile, path);
                        FileIO.TryDelete(tempFile);
                    }


                    // Only an explicit reset deletes the token file, which forces a fresh login.
                    // Failures are ignored so that read-only folders do not block connecting.
                    if (reset)
                    {
                        try
                        {
                            // force refresh/re-authenticate  on "Connect" only
                            FileIO.TryDelete(path);
                        }
                        catch (Exception)
                        {
                            // ignore when read-only folder
                        }
                    }

                    // Tells the connector where to read and store the OAuth token.
                    SetConfigParameter("oauthPath", path);
                    // Passes the browser window layout, with its localized title, that the
                    // connector shows for the OAuth login.
                    SetConfigParameter("oauthStyle", _ipsxBrowser);
                }
            }

            // Cleared before trying, so any exception from Config.Connect leaves the result false.
            Connected = false;

            try
            {
                // The raw connector result. For mfiles it is replaced below by the vault check.
                Connected = Config.Connect();

                // FileNet issue when settings => Not Connected
                // let it go

                // CMIS needs database

                // M-Files needs database

                // SharePoint needs database

                // TorroVan needs database

                if (Target.Equals("drareno.cmis.dll", StringComparison.InvariantCultureIgnoreCase)
                    || Target.Equals("drareno.mfiles.dll", StringComparison.InvariantCultureIgnoreCase)
                    || Target.Equals("drareno.sharepoint.dll", StringComparison.InvariantCultureIgnoreCase)
                )
                {
                    // Databases and ObjectTypes are observable collections, so they are filled on
                    // the UI dispatcher. The selected database and type are then re-pointed at the
                    // freshly listed instances with the same name.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Runs synchronously on the UI thread through Invoke, so Databases is
                        // filled before the mfiles count below is read.
                        if (GetDatabases())
                        {
                            foreach (var database in Databases)
                            {
                                if (database.Name.Equals(this._database))
                                {
                                    Database = database;
                                    break;
                                }
                            }
                        }

                        // update database, because of SPNext

                        if (Target.Equals("DrareNo.SharePoint.dll", StringComparison.InvariantCultureIgnoreCase) &&
                            Database != null)
                        {
                            // Type lists are refreshed only for sharepoint, and only when a
                            // database is chosen.
                            if (GetObjectTypes(Database.Id))
                            {
                                foreach (var objectType in ObjectTypes)
                                {
                                    if (ObjectType != null && objectType.Name.Equals(ObjectType.Name))
                                    {
                                        ObjectType = objectType;
                                        break;
                                    }
                                }
                            }
                        }
                    }));

                    // For M-Files, a session only counts as connected when at least one vault
                    // (database) was listed.
                    if (Target.Equals("DrareNo.MFiles.dll", StringComparison.InvariantCultureIgnoreCase))
                        Connected = (Databases.Count > 0);
                }
            }
            catch (UriFormatException)
            {
                // case of OAuth flow when no backup
            }
            catch
            {
            }

            // Runs even after a failed or throwing connect. The error codes set below are what
            // GetErrorMessage later turns into user text.
            var lastErrorMessage = Config.GetLastError();

            // Force re-authentication case of invalid access token except in OEM mode
            if (oauthBased && lastErrorMessage.Code == DrareNo.ErrorCode.InvalidAccessToken && !SystemVariables.IsService)
            {
                // The stale token file is removed so that the retry has to log in again.
                if (!string.IsNullOrEmpty(path))
                {
                    // force refresh/re-authentication in case of invalid token.
                    FileIO.TryDelete(path);
                }

                // Set to empty, not null, so the Token getter does not produce a new GUID.
                Token = "";

                // The retry runs without reset, and its result becomes this call's result. The
                // error remapping below is skipped for this call.
                Connect(false); // to re-authenticate

                return Connected;
            }

            // Cmis reports bad credentials only in the message text. Recoding it makes
            // GetErrorMessage show the credentials text rather than the raw message.
            if (Target.Equals("drareno.cmis.dll", StringComparison.InvariantCultureIgnoreCase)
                && (lastErrorMessage.Message != null) && lastErrorMessage.Message.Contains("Invalid user name"))
                lastErrorMessage.Code = DrareNo.ErrorCode.InvalidCredentials;

            // Filenet's E_NOT_AUTHENTICATED is recoded to InvalidCredentials in the same way.
            if (Target.Equals("drareno.filenet.dll", StringComparison.InvariantCultureIgnoreCase)
                && (lastErrorMessage.Message != null) && lastErrorMessage.Message.Contains("E_NOT_AUTHENTICATED"))
                lastErrorMessage.Code = DrareNo.ErrorCode.InvalidCredentials;


            // For these two targets the URL error is recognised from Text, not Message.
            if (Target.Equals("drareno.torrovan.dll", StringComparison.InvariantCultureIgnoreCase) || Target.Equals("drareno.lanvalio.dll", StringComparison.InvariantCultureIgnoreCase))
            {
                if (lastErrorMessage.Text != null && lastErrorMessage.Text.Contains("Invalid URL"))
                    lastErrorMessage.Code = DrareNo.ErrorCode.InvalidUrl;
            }

            // A 404 in the text is recoded as InvalidUrl, so the user sees the invalid URL
            // message.
            if (Target.Equals("drareno.sharepoint.dll", StringComparison.InvariantCultureIgnoreCase))
            {
                // SAML "" returns 404 instead of 511
                if (lastErrorMessage.Text != null && lastErrorMessage.Text.Contains("404"))
                    lastErrorMessage.Code = DrareNo.ErrorCode.InvalidUrl;
            }
            // Connected is returned even when it is false. The recoded error stays on Config for
            // GetErrorMessage.
            return Connected;
        }

        /// <summary>
        /// Config is dropped so the next Connect loads the connector again. Errors are only logged.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                // The connector is only told to disconnect when the last Connect succeeded.
                if (Config != null && Connected)
                    Config.Disconnect();

                // Connected is not cleared here, so callers test Config == null as well before
                // reconnecting.
                Config = null;

                GC.Collect(); // memory leakage in DrareNo
            }
            catch (Exception e)
            {
                Log.TraceException(e);
            }
        }

        /// <summary>
        /// The listing runs on the calling thread and only the fill is marshalled to the
        /// dispatcher. With a null dispatcher nothing is filled, but success is still reported.
        /// </summary>
        public bool GetDatabasesFromAsync(Dispatcher dispatcher)
        {
            // Nothing can be listed before Connect has created Config.
            if (Config == null) return false;

            // Clearing first makes the error checked below belong to this listing only.
            Config.ClearLastError();

            var databases = Config.GetDatabases();
            var lastError = Config.GetLastError();

            if (dispatcher != null)
                dispatcher.Invoke(new Action(() => { FillDatabases(databases); }));

            // Success depends only on the error code, so an empty list with NoError still counts
            // as success.
            return lastError.Code == DrareNo.ErrorCode.NoError;
        }

        /// <summary>
        /// Same steps as GetDatabasesFromAsync, but the fill happens on the calling thread. Connect
        /// calls it inside a dispatcher Invoke.
        /// </summary>
        public bool GetDatabases()
        {
            if (Config == null) return false;

            Config.ClearLastError();

            var databases = Config.GetDatabases();
            var lastError = Config.GetLastError();

            // The list is rebuilt even when the listing failed, and a failed listing usually
            // leaves it empty.
            FillDatabases(databases);

            return lastError.Code == DrareNo.ErrorCode.NoError;
        }

        /// <summary>
        /// Rebuilds the list sorted by name with an ordinal, case-insensitive comparison. Each item
        /// is inserted before the first item that sorts greater, so equal names keep their listing
        /// order.
        /// </summary>
        private void FillDatabases(DrareNo.Database[] databases)
        {
            // The old selection is captured before Clear, so it can be matched against the new
            // entries.
            var database = Database;
            Databases.Clear();

            for (int i = 0; i < databases.Length; i++)
            {
                // A new instance is built for each entry, so the collection never holds the
                // connector's own objects.
                Database db = new Database(databases[i].Id, databases[i].Name);

                // Re-selects the previous database by id or name. If several match, the last one
                // wins, and the selected instance is then the one shown in the list.
                if (database != null)
                {
                    if (database.Id.Equals(db.Id, StringComparison.InvariantCultureIgnoreCase)
                        || database.Name.Equals(db.Name, StringComparison.InvariantCultureIgnoreCase))
                        Database = db;
                }

                // Insertion sort by name. Example: listing "b", "A", "a" gives [b], then [A, b],
                // then [A, a, b], because "a" equals "A" and goes after it.
                for (int index = 0; index < Databases.Count; index++)
                {
                    if (string.Compare(db.Name, Databases[index].Name, StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        // insert
                        Databases.Insert(index, db);
                        db = null;
                        break;
                    }
                }

                // A name that sorts after every existing entry is appended at the end.
                if (db != null)
                    Databases.Add(db);
            }
        }

        public bool GetObjectTypesFromAsync(string id, Dispatcher dispatcher)
        {
            if (Config == null) return false;

            // CMIS and M-Files address the database by Id, other targets by Name. The synchronous
            // GetObjectTypes always sends the Id.
            if (_database != null)
            {
                // CMIS / MFiles use ID
                if (Target.Equals("drareno.cmis.dll", StringComparison.InvariantCultureIgnoreCase) ||
                    Target.Equals("drareno.mfiles.dll", StringComparison.InvariantCultureIgnoreCase))
                    SetConfigParameter("database", _database.Id);
                else
                    SetConfigParameter("database", _database.Name);
            }

            Config.ClearLastError();

            // The id is passed to the connector as given, and its meaning depends on the target.
            var objectTypes = Config.GetObjectTypes(id);
            var lastError = Config.GetLastError();

            if (dispatcher != null)
                dispatcher.Invoke(new Action(() => { FillObjectTypes(objectTypes); }));

            return lastError.Code == DrareNo.ErrorCode.NoError;
        }

        /// <summary>
        /// Same as GetObjectTypesFromAsync but synchronous, and the fill happens on the calling
        /// thread.
        /// </summary>
        public bool GetObjectTypes(string id)
        {
            if (Config == null) return false;

            // This sends the Id for every target, unlike the async variant.
            if (_database != null)
                SetConfigParameter("database", _database.Id);

            Config.ClearLastError();

            var objectTypes = Config.GetObjectTypes(id);
            var lastError = Config.GetLastError();

            FillObjectTypes(objectTypes);

            return lastError.Code == DrareNo.ErrorCode.NoError;
        }

        private void FillObjectTypes(DrareNo.ObjectType[] objectTypes)
        {
            // Re-selection and sorting follow the same rules as FillDatabases.
            var objType = ObjectType;
            ObjectTypes.Clear();

            foreach (var objectType in objectTypes)
            {
                // Folder types are never offered as a document object type.
                if (objectType.Id.Equals("Folder", StringComparison.InvariantCultureIgnoreCase))
                    continue;

                ObjectType ot = new ObjectType(objectType.Id, objectType.Name);

                // The id or the name is compared ignoring case. A match replaces ObjectType with
                // the listed instance.
                if (objType != null)
                {
                    if (objType.Id.Equals(ot.Id, StringComparison.InvariantCultureIgnoreCase)
                        || objType.Name.Equals(ot.Name, StringComparison.InvariantCultureIgnoreCase))
                        ObjectType = ot;
                }

                // The same ordinal, case-insensitive insertion sort as in FillDatabases.
                for (int index = 0; index < ObjectTypes.Count; index++)
                {
                    if (string.Compare(ot.Name, ObjectTypes[index].Name, StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        // insert
                        ObjectTypes.Insert(index, ot);
                        ot = null;
                        break;
                    }
                }

                if (ot != null)
                    ObjectTypes.Add(ot);
            }
        }

        /// <summary>
        /// Object classes always go by the database Id, for every target.
        /// </summary>
        public bool GetObjectClassesFromAsync(string id, Dispatcher dispatcher)
        {
            if (Config == null) return false;

            if (_database != null)
                SetConfigParameter("database", _database.Id);

            Config.ClearLastError();

            // The class listing takes the same id parameter as the type listing.
            var objectClasses = Config.GetObjectClasses(id);
            var lastError = Config.GetLastError();

            if (dispatcher != null)
                dispatcher.Invoke(new Action(() =>
                {
                    FillObjectClasses(objectClasses);
                }));

            return lastError.Code == DrareNo.ErrorCode.NoError;
        }

        /// <summary>
        /// Synchronous variant of GetObjectClassesFromAsync.
        /// </summary>
        public bool GetObjectClasses(string id)
        {
            if (Config == null) return false;

            if (_database != null)
                SetConfigParameter("database", _database.Id);

            Config.ClearLastError();

            var objectClasses = Config.GetObjectClasses(id);

            var lastError = Config.GetLastError();

            FillObjectClasses(objectClasses);

            return lastError.Code == DrareNo.ErrorCode.NoError;
        }

        /// <summary>
        /// Unlike FillObjectTypes, no entries are filtered out here, and classes with the id Folder
        /// are kept.
        /// </summary>
        private void FillObjectClasses(DrareNo.ObjectClass[] objectClasses)
        {
            var objClass = ObjectClass;
            ObjectClasses.Clear();

            foreach (var objectClass in objectClasses)
            {
                ObjectClass oc = new ObjectClass(objectClass.Id, objectClass.Name);

                if (objClass != null)
                {
                    if (objClass.Id.Equals(oc.Id, StringComparison.InvariantCultureIgnoreCase) 
                        || objClass.Name.Equals(oc.Name, StringComparison.InvariantCultureIgnoreCase))
                        ObjectClass = oc;
                }

                for (int index = 0; index < ObjectClasses.Count; index++)
                {
                    if (string.Compare(oc.Name, ObjectClasses[index].Name, StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        // insert
                        ObjectClasses.Insert(index, oc);
                        oc = null;
                        break;
                    }
                }

                if (oc != null)
                    ObjectClasses.Add(oc);
            }
        }

        /// <summary>
        /// Index fields are listed off the UI thread and then filled through the dispatcher. Any
        /// mapping changes happen inside that fill.
        /// </summary>
        public bool GetIndexFieldsFromAsync(string id, Dispatcher dispatcher)
        {
            if (Config == null)
                return false;

            if (_database != null)
                SetConfigParameter("database", _database.Id);

            Config.ClearLastError();

            var indexFields = Config.GetIndexFields(id);
            var lastError = Config.GetLastError();

            if (dispatcher != null)
                dispatcher.Invoke(new Action(() => { FillIndexFields(indexFields); }));

            return lastError.Code == DrareNo.ErrorCode.NoError;
        }

        /// <summary>
        /// Synchronous variant. FillIndexFields may add to FieldsMapping on the calling thread.
        /// </summary>
        public bool GetIndexFields(string id)
        {
            if (Config == null)
                return false;

            // The check reads the Database property, but the id sent comes from the same backing
            // field.
            if (this.Database != null)
                SetConfigParameter("database", _database.Id);

            Config.ClearLastError();

            var indexFields = Config.GetIndexFields(id);
            var lastError = Config.GetLastError();

            FillIndexFields(indexFields);

            return lastError.Code == DrareNo.ErrorCode.NoError;
        }

        /// <summary>
        /// With UpdateUI off, the visible list is left untouched while mappings are still created.
        /// Fields of type file and forbidden fields never appear in either.
        /// </summary>
        private void FillIndexFields(DrareNo.IndexField[] indexFields)
        {
            if (UpdateUI)
                IndexFields.Clear();

            foreach (var indexField in indexFields)
            {
                // File-typed fields are skipped before any other check.
                if (indexField.Type.Equals("file", StringComparison.InvariantCultureIgnoreCase))
                    continue;

                // Forbidden fields are skipped unless the therefore exception below clears the
                // flag.
                bool forbidden = indexField.IsForbidden();

                // @HACK: Therefore that sets PUM as unique and required, let it flow
                if (Target.Equals("drareno.therefore.dll", StringComparison.InvariantCultureIgnoreCase)
                    && indexField.IsUnique() && indexField.IsRequired())
                    forbidden = false;

                if (forbidden)
                    continue;

                // The listed Required flag is carried into the visible field.
                IndexField field = new IndexField(indexField.Id, indexField.Name, indexField.Type, indexField.Required);

                if (UpdateUI)
                    IndexFields.Add(field);

                if (CreateFieldMapping)
                {
                    // A mapping is created only when no existing mapping targets this field id.
                    // Existing ones are just marked checked, so user edits survive a refresh.
                    var fieldMapping = FieldsMapping.FirstOrDefault(f => f.Target == indexField.Id);

                    if (fieldMapping == null)
                    {
                        // The source name is the field name made into an identifier by Normalize,
                        // e.g. "Due Date (UTC)" becomes "DueDate_UTC_".
                        string source = Normalize(indexField.Name);
                        // The mapping targets the connector field id, which WriteConfig writes as
                        // the field label.
                        string target = indexField.Id;

                        fieldMapping = new FieldMapping(source, target)
                        {
                            Name = indexField.Name
                        };

                        // Starts from the connector type. Any field with a value list is treated
                        // as "list" whatever its type.
                        string type = indexField.Type;

                        // An empty List keeps the original type, so no Provider is set.
                        if (!string.IsNullOrEmpty(indexField.List))
                            type = "list";

                        fieldMapping.Type = type;

                        // Dependent lists get a link of the form drareno:<type id>/<link>,
                        // e.g. "drareno:12/34". A link of "0" means no dependency.
                        if (ObjectType != null && !string.IsNullOrEmpty(indexField.Link) && !string.IsNullOrEmpty(indexField.List) && indexField.Link != "0")
                            fieldMapping.Link = "drareno:" + ObjectType.Id + "/" + indexField.Link;

                        // List fields are served through this plugin's data source under
                        // drareno:<list>, the key that RegisterDataSources registers.
                        if (type.Equals("list", StringComparison.InvariantCultureIgnoreCase))
                            fieldMapping.Provider = "drareno:" + indexField.List;

                        // Required is copied as listed. Multiple also depends on the TreeList type
                        // below.
                        fieldMapping.Required = indexField.Required;
                        // TreeList fields always accept multiple values.
                        fieldMapping.Multiple = indexField.Multiple || indexField.Type.Equals("TreeList", StringComparison.InvariantCultureIgnoreCase);

                        FieldsMapping.Add(fieldMapping);
                    }
                    else
                    {
                        fieldMapping.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the current settings as a stand-alone connector config file chosen by the user.
        /// </summary>
        public void SaveAs()
        {
            // A clone is written, taken before the dialog opens.
            var settings = (ConnectorDrareNoSettings)Clone();

            var dialog = new SaveFileDialog
            {
                Title = LocalizeDictionary.GetString("SaveAs"),
                RestoreDirectory = true,
                InitialDirectory = SystemVariables.GetDataDir(),
                Filter = LocalizeDictionary.GetString("IcConfigFiles") + "|*.xml", // define filter
                DefaultExt = ".xml", // Default file extension
            };

            // Nothing is written when the user cancels.
            if (dialog.ShowDialog() == true)
                settings?.WriteConfig(dialog.FileName);
        }

        /// <summary>
        /// Log level maps Low to 1, Normal to 2 and anything else to 3. The wizard edits a clone,
        /// and changes are copied back only when it closes with OK.
        /// </summary>
        public void Edit()
        {
            int level = Log.LogLevel == LogLevel.Low ? 1 
                : Log.LogLevel == LogLevel.Normal ? 2 : 3;

            // Connector tracing writes DrareNo.log under <temp dir>\Logs for the design session
            // and is stopped at the end of Edit.
            DrareNo.Logger.StartTracing(SystemVariables.ApplicationName, System.Diagnostics.SourceLevels.All,
                Path.Combine(SystemVariables.TempDir, "Logs"), "DrareNo.log", "design", level);

            // The display name of the target, used for both titles of the wizard type.
            var name = GetTargetName(Target);

            // Automatic mapping creation stays off from here on, so refreshing fields in the
            // wizard does not add mappings.
            CreateFieldMapping = false;

            // Input settings open with an InputType, and all others with an OutputDestination.
            // Both carry a clone, so cancelling leaves this instance unchanged.
            if (Input)
            {
                var inputType = new InputType("ConnectorDrareNo", name, name)
                {
                    Settings = (ConnectorDrareNoSettings)Clone(),
                };

                var wizard = new WizardControl(inputType, false);

                // The wizard is modal at 640 by 540.
                var dialogResult = wizard.ShowDialog(640, 540);
                if (dialogResult == true)
                    Copy(inputType.Settings);
            }
            else
            {
                var outputType = new OutputDestination(name, name)
                {
                    Settings = (ConnectorDrareNoSettings) Clone()
                };

                var wizard = new WizardControl(outputType, false);

                var dialogResult = wizard.ShowDialog(640, 540);
                if (dialogResult == true)
                    Copy(outputType.Settings);
            }

            // Tracing stops after either wizard closes, whether or not it was confirmed.
            DrareNo.Logger.StopTracing(SystemVariables.ApplicationName);
        }

        /// <summary>
        /// Always returns true. Only Therefore, SharePoint, licensed M-Files, torrovan and
        /// lanvalio register value lists.
        /// </summary>
        public bool RegisterDataSources()
        {
            // The target is read from the config file when one is set, otherwise it is the current
            // Target.
            var target = GetTarget();
            if (string.IsNullOrEmpty(target))
                return true; // should never happen

            // After lowercasing, the Equals checks below compare against lowercase names.
            target = target.ToLower(); // just to be safe

            // Substring tests, so any target whose name contains one of these words passes. Mfiles
            // also needs its feature to be active.
            if (!target.Contains("therefore")
                && !target.Contains("sharepoint")
                && !(target.Contains("mfiles") && Feature.IsActivated("IPS_10X_MFiles"))
                && !target.Contains("torrovan")
                && !target.Contains("lanvalio"))
                return true;


            // Disconnecting first makes Connect create and load a fresh Config.
            Disconnect();

            // A failed connection registers nothing but is still reported as true.
            if (Connect() == false)
                return true;

            // The database Id is sent before listing fields.
            if (this.Database != null)
                SetConfigParameter("database", this.Database.Id);

            Log.TraceInformation("ConnectorDrareNo:RegisterDataSource");

            // make list available for all index types
            var type = "";

            // For these targets the fields of the chosen object type are listed. Sharepoint uses
            // an empty type.
            if (target.Equals("drareno.therefore.dll")
                || target.Equals("drareno.torrovan.dll")
                || target.Equals("drareno.lanvalio.dll")
                )
                type = (this.ObjectType != null) ? this.ObjectType.Id : "";

            // M-Files lists the fields of the selected class rather than the type.
            if (target.Equals("drareno.mfiles.dll"))
                type = (this.ObjectClass != null) ? this.ObjectClass.Id : "";

            // Only fields with a value list are registered. Other field types are ignored.
            foreach (var indexField in Config.GetIndexFields(type))
            {
                if (indexField.Type.Equals("file", StringComparison.InvariantCultureIgnoreCase))
                    continue;

                string fieldType = indexField.Type;

                if (!string.IsNullOrEmpty(indexField.List))
                    fieldType = "list";

                // Registers this provider under drareno:<list>, the same key that FillIndexFields
                // stores in a mapping's Provider.
                if (fieldType.Equals("list", StringComparison.InvariantCultureIgnoreCase))
                    DataSourceContext.Instance.Register("drareno:" + indexField.List, this);
            }

            // The session is closed again, so later lookups connect on demand.
            Disconnect();

            return true;
        }

        /// <summary>
        /// Builds a values provider for one list by connecting, reading the list and disconnecting
        /// on every call.
        /// </summary>
        public IDataSourceValuesProvider GetValuesProvider(string parameter)
        {
            // Connected alone is not enough, because Disconnect nulls Config without clearing it.
            if (!Connected || Config == null)
                Connect();

            var table = parameter;

            // "drareno:Cities" becomes "Cities". A colon at position 0 is kept because the
            // check needs an index above 0.
            var index = table.IndexOf(':');
            if (index > 0)
                table = parameter.Substring(index + 1);

            // An empty provider is returned if the list cannot be read.
            var provider = new DataSourceValuesProvider();

            Log.TraceInformation("ConnectorDrareNo:GetValuesProvider(" + parameter + ")");

            try
            {
                // Each value becomes one entry in the order the connector lists them.
                foreach (var value in Config.GetList(table))
                    provider.Add(value);
            }
            catch (Exception)
            {
                // ignore all
            }

            // Disconnects even after a failure, so each call opens its own session.
            Disconnect();

            return provider;
        }

        /// <summary>
        /// Empties the list cache, so the next GetValues for each table reads from the connector
        /// again.
        /// </summary>
        public virtual void ClearCache()
        {
            _cache.Clear();
        }

        /// <summary>
        /// Caching is always on, since this readonly flag starts true.
        /// </summary>
        private readonly bool _caching = true;
        /// <summary>
        /// The number of lists kept before the oldest is evicted.
        /// </summary>
        private readonly int _cacheSize = 99;
        /// <summary>
        /// Kept in insertion order and searched linearly by table name. Index 0 is always the
        /// oldest entry.
        /// </summary>
        private readonly List<KeyValuePair<string, List<string>>> _cache = new List<KeyValuePair<string, List<string>>>();

        /// <summary>
        /// Returns the values of one list as a List&lt;string&gt;, served from the cache when
        /// possible.
        /// </summary>
        public object GetValues(string parameter)
        {
            // A null parameter is treated as empty, and then the table name is empty too.
            if (parameter == null)
                parameter = "";

            Log.TraceInformation("ConnectorDrareNoSettings:GetValues(" + parameter + ")");

            var table = parameter;

            var index = table.IndexOf(':');
            if (index > 0)
                table = parameter.Substring(index + 1);

            // The cache is keyed by table name, so different prefixes share one entry. The same
            // list instance is returned on every hit.
            if (_caching)
            {
                // @DONE: cannot keep the Config thread safe, but we can cached the result per parameter (value list)

                foreach (KeyValuePair<string, List<string>> pair in _cache)
                    if (pair.Key == table)
                        return pair.Value;
            }

            // The list is built and returned even when fetching fails, and then it holds whatever
            // was added.
            List<string> result = new List<string>();

            try
            {
                // The same Connected and Config test as GetValuesProvider.
                if (!Connected || Config == null)
                    Connect();

                // GetList is called on Config even when Connect failed. An exception is logged
                // below.
                string[] values = Config.GetList(table);
                result.AddRange(values);

                // At most 99 lists are kept and the oldest is evicted first. Failed fetches are
                // never cached.
                if (_caching)
                {
                    _cache.Add(new KeyValuePair<string, List<string>>(table, result));

                    if (_cache.Count > _cacheSize)
                        _cache.RemoveAt(0);
                }

                // Only the count is traced, not the values.
                Log.TraceInformation($"ConnectorDrareNoSettings:GetValues:{result.Count}");
            }
            catch (Exception ex)
            {
                // The warning includes the full exception text.
                Log.TraceWarning($"ConnectorDrareNoSettings:GetValues:{ex}");
            }

            // Each lookup connects and disconnects, so the next call on a cache miss connects
            // again.
            Disconnect();

            // On a cache hit the method returns before this point, so it does not disconnect.
            return result;
        }

        /// <summary>
        /// No variables are supplied to the data-source system, and null is returned.
        /// </summary>
        public List<Variable> GetVariables()
        {
            // no variables for now
            return null;
        }

        /// <summary>
        /// The value lists are read-only through this provider: removing, editing and inserting
        /// report false, GetRow gives null and SetRow gives -1.
        /// </summary>
        public bool RemoveItem(string parameter, string id)
        {
            return false;
        }

        public bool EditItem(string parameter, string oldKey, string key, string value)
        {
            return false;
        }

        public bool InsertItem(string parameter, string afterKey, string key, string value)
        {
            return false;
        }

        public IList<string> GetRow(string parameter, string id)
        {
            return null;
        }

        public int SetRow(string parameter, string id, string[] content, int uniqueColumnIndex)
        {
            return -1;
        }

        /// <summary>
        /// The plugin display name that Copy carries over.
        /// </summary>
        public string GetProviderName()
        {
            return DisplayName;
        }

        /// <summary>
        /// Resolves dependent-list values for one field and returns them keyed by
        /// drareno:&lt;type&gt;/&lt;field id&gt;.
        /// </summary>
        public Dictionary<string, object> GetDependencies(string parameter, string label, string value)
        {
            // A null parameter becomes "", which has no colon, so an empty result is returned
            // below.
            if (parameter == null)
                parameter = "";

            Log.TraceInformation("ConnectorDrareNoSettings:GetDependencies(" + parameter + ")");

            var result = new Dictionary<string, object>();

            // The parameter takes the form prefix:type/field, e.g. "drareno:12/34" gives type
            // "12" and field "34". Anything else returns an empty result.
            var index = parameter.IndexOf(':');
            if (index < 0)
                return result;

            // The text after the first colon holds type and field.
            var table = parameter.Substring(index + 1);

            index = table.IndexOf('/');
            if (index < 0)
                return result;

            // The format is validated before connecting, so malformed parameters never open a
            // session.
            if (!Connected || Config == null)
                Connect();

            // If the session still cannot be opened, the empty result is returned.
            if (!Connected || Config == null)
            {
                // UI not associate
                return result;
            }

            // Example: "12/34" gives type "12" and field "34".
            var type = table.Substring(0, index);
            // Only the first slash splits, so "12/34/5" gives field "34/5".
            var indexTable = table.Substring(index + 1);

            // Without a value, every field dependent on this one is returned with an empty value.
            // With a value, only dependents that received a non-empty value are returned, so
            // others are not cleared.
            if (string.IsNullOrEmpty(value))
            {
                foreach (var indexField in Config.GetIndexFields(type))
                {
                    // Only dependent fields linked to this exact field id are returned.
                    if (indexField.Dependent && (indexField.Link == indexTable))
                    {
                        result["drareno:" + type + "/" + indexField.Id] = "";
                    }
                }
            }
            else
            {
                // SetIndexFields gets the new value and returns fields with their resulting
                // values.
                foreach (var indexField in Config.SetIndexFields(type, indexTable, value))
                {
                    // Do not send empty value to avoid clearing dependents
                    if (!string.IsNullOrEmpty(indexField.Value))
                        result["drareno:" + type + "/" + indexField.Id] = indexField.Value;
                }
            }

            // Closes the session that this call opened or reused.
            Disconnect();

            // Returns an empty dictionary when nothing depends on the field.
            return result;
        }
    }
}
