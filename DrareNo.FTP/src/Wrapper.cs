/*
 * Connects to FTP, FTPS or SFTP servers, lists remote folders and uploads files into server
 * folders built from evaluated rules. SetParameter stores connection settings and clears the
 * connected and logged-in flags whenever one changes. Connect checks FTP and FTPS settings with
 * one-off helper calls, while SFTP opens a session that FtpHelper keeps: later SFTP calls pass
 * only paths, and Reset closes that session. AddObject walks a rule set in order, and the rule
 * set's Context.CurrentNode carries the current destination folder from one rule to the next.
 * Folder rules move it into the folder they create or find, and document rules upload every file
 * into it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DrareNo.Base;
using Renci.SshNet;
using Protocol = DrareNo.FTP.ConnectionType;

namespace DrareNo.FTP
{
    class Wrapper : DrareNo.Base.Wrapper
    {
        /// <summary>
        /// Per-rule-set state shared by the rules of one AddObject call.
        /// </summary>
        public class Context
        {
            /// <summary>
            /// Destination path that later rules build on; it starts at the root for FTP and FTPS
            /// and empty for SFTP, and each folder rule moves it.
            /// </summary>
            public string CurrentNode;
        }

        /// <summary>
        /// Root of the remote tree; GetNodes and the FTP/FTPS start of AddObject build every path
        /// from it.
        /// </summary>
        private readonly string _path = "/";
        private Protocol _protocol;
        private string _host;
        private int _port;
        private string _hostKeyFingerprint;
        private string _username;
        private AuthenticationMode _authenticationMode;
        private string _password;
        private string _keyPath;
        private string _certificatePath;
        private bool _disableStrictHostKeyVerification;

        public Wrapper(ConfigBase config) : base(config)
        {
        }

        /// <summary>
        /// Lets the base class handle a label first, then matches the connection labels
        /// case-insensitively and returns false for any label it does not know. For each known
        /// label a null value or a change from the stored value clears Connected and Logged, so the
        /// next use must connect again. Setting the same value again leaves both flags as they are.
        /// </summary>
        public override bool SetParameter(string label, string value)
        {
            Logger.TraceVerbose($"FTP.Wrapper.SetParameter:: \"{label}\"");
            if (base.SetParameter(label, value))
                return true;

            if (label.Equals(Metadata.Config.Connection.Attribute.Protocol, StringComparison.InvariantCultureIgnoreCase))
            {
                // Convert.ToInt32 returns 0 for null and throws a FormatException for non-numeric
                // text, so a null protocol is stored as value 0.
                if (value == null || Convert.ToInt32(value) != (int) _protocol)
                {
                    Connected = Logged = false;
                }

                _protocol = (Protocol) Convert.ToInt32(value);
                return true;
            }

            if (label.Equals(Metadata.Config.Connection.Attribute.Server, StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_host, StringComparison.InvariantCultureIgnoreCase))
                {
                    Connected = Logged = false;
                }

                _host = value;
                return true;
            }

            if (label.Equals(Metadata.Config.Connection.Attribute.Port, StringComparison.InvariantCultureIgnoreCase))
            {
                var port = 0;
                // A value that does not parse leaves port at 0, so 0 is stored and the connection
                // flags are cleared. For example, "abc" gives port 0, while "21" gives 21 and
                // clears the flags only when the stored port is not already 21.
                if (value == null || !int.TryParse(value, out port) || port != _port)
                {
                    Connected = Logged = false;
                }

                _port = port;
                return true;
            }

            if (label.Equals(Metadata.Config.Connection.Attribute.HostKeyFingerprint, StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_hostKeyFingerprint, StringComparison.InvariantCultureIgnoreCase))
                {
                    Connected = Logged = false;
                }

                _hostKeyFingerprint = value;
                return true;
            }

            if (label.Equals(Metadata.Config.Connection.Attribute.Username, StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_username, StringComparison.InvariantCultureIgnoreCase))
                {
                    Connected = Logged = false;
                }

                _username = value;
                return true;
            }

            // Both attribute names set the same field, so either spelling in a configuration
            // selects the authentication mode.
            if (label.Equals(Metadata.Config.Connection.Attribute.AuthMode, StringComparison.InvariantCultureIgnoreCase) ||
                label.Equals(Metadata.Config.Connection.Attribute.AuthenticationMode, StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || Convert.ToInt32(value) != (int) _authenticationMode)
                {
                    Connected = Logged = false;
                }

                _authenticationMode = (AuthenticationMode) Convert.ToInt32(value);
                return true;
            }

            if (label.Equals(Metadata.Config.Connection.Attribute.Password, StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_password, StringComparison.InvariantCultureIgnoreCase))
                {
                    Connected = Logged = false;
                }

                _password = value;
                return true;
            }

            if (label.Equals(Metadata.Config.Connection.Attribute.KeyPath, StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_keyPath, StringComparison.InvariantCultureIgnoreCase))
                {
                    Connected = Logged = false;
                }

                _keyPath = value;
                return true;
            }

            if (label.Equals(Metadata.Config.Connection.Attribute.CertPath, StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_certificatePath, StringComparison.InvariantCultureIgnoreCase))
                {
                    Connected = Logged = false;
                }

                _certificatePath = value;
                return true;
            }

            if (label.Equals(Metadata.Config.Connection.Attribute.DisableStrictHostKeyVerification, StringComparison.InvariantCultureIgnoreCase))
            {
                // The flag is set by the attribute's presence, unless its text means false
                // ("false" or "0"), which keeps strict checking on.
                var disableStrictHostKeyVerification = value != null
                    && !bool.FalseString.Equals(value.Trim(), StringComparison.InvariantCultureIgnoreCase)
                    && value.Trim() != "0";
                // Only a real change in the parsed flag resets the connection; "False" and "0"
                // both parse to false and count as the same value.
                if (disableStrictHostKeyVerification != _disableStrictHostKeyVerification)
                {
                    Connected = Logged = false;
                }

                _disableStrictHostKeyVerification = disableStrictHostKeyVerification;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Answers three kinds of query on the lower-cased label: the overwrite choices for an
        /// object type, a fixed XML descriptor of the setup steps, and the current configuration as
        /// XML. Any other label, including an unknown "overwrite." object type, falls through and
        /// returns an empty string.
        /// </summary>
        public override string GetParameter(string label)
        {
            Logger.TraceVerbose($"FTP.Wrapper.GetParameter:: \"{label}\"");

            var result = "";
            if (string.IsNullOrEmpty(label))
                return result;

            label = label.ToLower();
            if (label.StartsWith("overwrite."))
            {
                var objectType = label.Substring("overwrite.".Length);
                if (string.IsNullOrEmpty(objectType))
                    return result;

                // Folders and documents offer the same three overwrite choices as a
                // semicolon-separated list, "0;1;2".
                if (objectType.ToLower().Equals("folder"))
                {
                    var sb = new StringBuilder();
                    sb.Append("0;");
                    sb.Append("1;");
                    sb.Append("2");
                    return sb.ToString();
                }
                if (objectType.ToLower().Equals("document"))
                {
                    var sb = new StringBuilder();
                    sb.Append("0;");
                    sb.Append("1;");
                    sb.Append("2");
                    return sb.ToString();
                }
            }

            // The descriptor lists the five connection parameters as one step, followed by an
            // optional object-type step.
            if ("descriptor".Equals(label, StringComparison.InvariantCultureIgnoreCase))
            {
                result += "<descriptor>";
                result += "<step name=\"connection\">";
                result += "<parameter name=\"protocol\" type=\"protocol\"/>";
                result += "<parameter name=\"server\" type=\"server\"/>";
                result += "<parameter name=\"port\" type=\"port\"/>";
                result += "<parameter name=\"username\" type=\"username\"/>";
                result += "<parameter name=\"password\" type=\"password\"/>";
                result += "</step>";
                // Step object type
                result += "<step name=\"objectType\" optional=\"true\"/>";
                result += "</descriptor>";
            }

            if ("configuration".Equals(label, StringComparison.InvariantCultureIgnoreCase))
            {
                // Only the password is encrypted before it is written; the other connection values
                // go into the XML as they are stored.
                var password = Crypto.Encrypt(_password);

                result += "<config target=\"DrareNo.FTP.dll\">";
                result += "<connection ";
                result += $"protocol=\"{(int) _protocol}\" ";
                result += $"server=\"{_host}\" ";
                result += $"port=\"{_port}\" ";
                result += $"username=\"{_username}\" ";
                result += $"password=\"{password}\">";
                result += "<ruleset>";
                result += "<rule";
                // The single rule carries the object type and field mappings that the base class
                // keeps, through its ObjectType and WriteFields.
                result += $" type=\"{ObjectType}\"";
                result += ">";
                result += WriteFields();
                result += "</rule>";
                result += "</ruleset>";
                result += "</connection>";
                result += "</config>";
            }

            return result;
        }

        /// <summary>
        /// Calls Disconnect first, then checks the connection for the stored protocol. Any
        /// exception from the helpers propagates before the flags are set, so Connected and Logged
        /// become true only after a successful check. An unknown protocol value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override bool Connect()
        {
            Logger.TraceVerbose("FTP.Wrapper.Connect::");

            Disconnect();
            switch (_protocol)
            {
                case Protocol.Ftp:
                    ConnectToFtpServer(_host, _port, _path, _username, _password);
                    break;
                case Protocol.Ftps:
                    ConnectToFtpsServer(_host, _port, _path, _username, _password);
                    break;
                case Protocol.Sftp:
                    // SFTP is the only protocol that receives the host key fingerprint, the
                    // strict-verification switch and the key path.
                    ConnectToSftpServer(_host, _port, _hostKeyFingerprint, _disableStrictHostKeyVerification, _path, _username, _password, _keyPath);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return Connected = Logged = true;
        }

        private void ConnectToFtpServer(string host, int port, string path, string username, string password)
        {
            FtpHelper.CheckFtpConnection(host, port, path, username, password);
        }

        private void ConnectToFtpsServer(string host, int port, string path, string username, string password)
        {
            FtpHelper.CheckFtpsConnection(host, port, path, username, password);
        }

        /// <summary>
        /// Chooses how SFTP credentials are built from the stored _authenticationMode and
        /// _certificatePath fields rather than from the parameters. The password is passed in every
        /// mode, together with no key, a key loaded from a file, or a key taken from a certificate
        /// in the Windows store.
        /// </summary>
        private void ConnectToSftpServer(string host, int port, string hostKeyFingerprint, bool disableStrictHostKeyVerification, string path, string username, string password, string keyPath)
        {
            switch (_authenticationMode)
            {
                case AuthenticationMode.Password:
                    FtpHelper.SftpConnect(host, port, hostKeyFingerprint, disableStrictHostKeyVerification, path, username, password, null);
                    break;
                case AuthenticationMode.Key:
                    // In key mode the password is also handed to the key loader along with the key
                    // file path; a null result is reported as a missing file.
                    var privateKey = FtpHelper.PrivateKeyFromFile(keyPath, password);
                    if (privateKey == null)
                        throw new ICException(ErrorCode.ERROR_FILE_NOT_FOUND, "File not found", $"Private key file [{keyPath}] not found.");

                    var privateKeys = new[] {privateKey};
                    FtpHelper.SftpConnect(host, port, hostKeyFingerprint, disableStrictHostKeyVerification, path, username, password, privateKeys);
                    break;
                case AuthenticationMode.Certificate:
                    if (string.IsNullOrEmpty(_certificatePath))
                        throw new ICException(ErrorCode.ERROR_PLUGIN_INVALID_CONFIGURATION, "Invalid configuration", "Certificate path is null or empty.");

                    // The certificate text is split on both '@' and ':', and only an exact
                    // three-part result is used. "subj@ab=Iss:cd=0A1B", for example, gives subject
                    // "subj", issuer "Iss" and serial "0A1B", because the first three characters
                    // of the second and third parts are dropped. Any other part count leaves all
                    // three null for the store lookup.
                    var certificateElements = _certificatePath.Split('@',':');
                    string subject = null, issuer = null, serial = null;
                    if (certificateElements.Length == 3)
                    {
                        subject = certificateElements[0];
                        issuer = certificateElements[1].Substring(3);
                        serial = certificateElements[2].Substring(3);
                    }

                    var certificate = FtpHelper.CertificateFromWindowsStore(subject, issuer, serial);
                    if (certificate == null)
                        throw new ICException(ErrorCode.ERROR_INTERNAL, "Internal error", $"Certificate [{_certificatePath}] not found.");
                    
                    // privateKey and privateKeys were declared in the Key case; C# switch sections
                    // share one scope, so this case assigns them again instead of declaring new
                    // ones.
                    privateKey = FtpHelper.PrivateKeyFromCertificate(certificate, password);
                    if (privateKey == null)
                        throw new ICException(ErrorCode.ERROR_INTERNAL, "Internal error", $"Unable to get private key from certificate [{_certificatePath}].");
                    
                    privateKeys = new[] {privateKey};
                    FtpHelper.SftpConnect(host, port, hostKeyFingerprint, disableStrictHostKeyVerification, path, username, password, privateKeys);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// SFTP is the only protocol with a lasting helper session to close; FTP and FTPS have
        /// nothing to release.
        /// </summary>
        protected override void Reset()
        {
            switch (_protocol)
            {
                case Protocol.Sftp:
                    FtpHelper.SftpDisconnect();
                    break;
                case Protocol.Ftp:
                case Protocol.Ftps:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// An empty id returns a single virtual root folder node named after _path. Otherwise the
        /// id is combined with the root, and the subdirectory names found there become folder
        /// nodes, with "." and ".." left out. Each node's Id is the bare directory name, not a full
        /// path. When Prepare fails, an empty list is returned.
        /// </summary>
        public override List<Node> GetNodes(string id)
        {
            Logger.TraceVerbose($"FTP.Wrapper.GetNodes:: \"{id}\"");
            var nodeList = new List<Node>();
            if (!Prepare())
                return nodeList;

            var path = _path;
            if (string.IsNullOrEmpty(id))
            {
                var virtualRootNode = new Node {Id = path, Name = path, Type = "folder"};
                nodeList.Add(virtualRootNode);
            }
            else
            {
                // Path.Combine("/", "docs") gives "/docs", since the root already ends in a
                // separator.
                path = Path.Combine(path, id);
                switch (_protocol)
                {
                    case Protocol.Ftp:
                        var ftpDirectories = FtpHelper.FtpDirectories(_host, _port, path, _username, _password);
                        foreach (var directory in ftpDirectories)
                        {
                            if ((".".Equals(directory)) || ("..".Equals(directory)))
                                continue;

                            var node = new Node {Id = directory, Name = directory, Type = "folder"};
                            nodeList.Add(node);
                        }
                        break;
                    case Protocol.Ftps:
                        var ftpsDirectories = FtpHelper.FtpsDirectories(_host, _port, path, _username, _password, _certificatePath);
                        foreach (var directory in ftpsDirectories)
                        {
                            if ((".".Equals(directory)) || ("..".Equals(directory)))
                                continue;

                            var node = new Node {Id = directory, Name = directory, Type = "folder"};
                            nodeList.Add(node);
                        }
                        break;
                    case Protocol.Sftp:
                        // The SFTP listing takes only the path because the host and credentials
                        // live in the session that Connect opened.
                        var sftpDirectories = FtpHelper.SftpDirectories(path);
                        foreach (var directory in sftpDirectories)
                        {
                            if (("." == directory) || (".." == directory))
                                continue;

                            var node = new Node {Id = directory, Name = directory, Type = "folder"};
                            nodeList.Add(node);
                        }
                        break;
                }
            }

            return nodeList;
        }

        public override List<ObjectType> GetObjectTypes(string id)
        {
            Logger.TraceVerbose($"FTP.Wrapper.ObjectTypes:: \"{id}\"");
            if (!Prepare())
                return new List<ObjectType>();

            // The two object types match the rule types that AddObject accepts.
            return new List<ObjectType> {new ObjectType {Id = "folder", Name = "Folder"},
                new ObjectType {Id = "document", Name = "Document"}};
        }

        /// <summary>
        /// Runs every rule of the rule set in its listed order, starting from the protocol's root
        /// node. Folder rules move Context.CurrentNode, so a document rule placed after a folder
        /// rule uploads into that folder. Any rule type other than folder or document throws, and
        /// rules before it have already run. The result is true when every rule completes.
        /// </summary>
        public override bool AddObject<T>(T ruleSetBase, Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files)
        {
            Logger.TraceVerbose("FTP.Wrapper.AddObject::");

            // The files are turned into a list once, so each document rule can go over them again
            // without enumerating the source twice.
            var fileList = (files as IList<string>) ?? files.ToList();

            if (!(ruleSetBase is Config.RuleSet ruleSet))
                throw new ICException(ErrorCode.ERROR_INTERNAL, "Internal error", "Provided ruleset is incompatible");

            switch (_protocol)
            {
                case Protocol.Ftp:
                case Protocol.Ftps:
                    ruleSet.Context.CurrentNode = _path;
                    break;
                case Protocol.Sftp:
                    // SFTP paths start empty, so with no rule path a name "x" becomes "/x", and a
                    // rule path "in" becomes "in" and is not appended to the root.
                    ruleSet.Context.CurrentNode = "";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            foreach (var ruleBase in ruleSet.Rules)
            {
                var rule = (Config.Rule) ruleBase;

                if (rule.ObjectType.Equals("folder", StringComparison.InvariantCultureIgnoreCase))
                {
                    CreateFolder(ruleSet, rule, evaluator, fields);
                }
                else if ("document".Equals(rule.ObjectType, StringComparison.InvariantCultureIgnoreCase))
                {
                    CreateObject(ruleSet, rule, evaluator, fields, fileList);
                }
                else
                {
                    throw new ICException(ErrorCode.ERROR_INVALID_OBJECT_TYPE, "Invalid object type", $"Invalid object type '{rule.ObjectType}'");
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the folder name and its parent path, handles an existing folder by the rule's
        /// overwrite setting, creates the folder, and makes it the current node.
        /// </summary>
        private void CreateFolder(Config.RuleSet ruleSet, Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields)
        {
            // folder name (file name)
            var name = rule.Name.Length > 0 ? rule.Name : "name";
            // When the rule has no name the expression "name" is evaluated. The characters < > : "
            // / \ | ? * in the result become '_', which also keeps the name to a single path
            // segment.
            name = evaluator.Evaluate(name, fields)
                .Replace('<', '_').Replace('>', '_').Replace(':', '_').Replace('"', '_').Replace('/', '_')
                .Replace('\\', '_').Replace('|', '_').Replace('?', '_').Replace('*', '_');

            // destination folder path (server folder path)
            var folder = ruleSet.Context.CurrentNode;
            // A trailing slash is removed from the parent and a leading one from the rule path so
            // that joining them adds exactly one '/'. For FTP from the root with path "in/", the
            // parent is "", the joined path is "/in/", and the last trim leaves "/in", giving
            // "/in/Name".
            RemoveTrailingChars("/", ref folder);
            var path = evaluator.Evaluate(rule.Path, fields);
            RemoveLeadingChars("/", ref path);
            if (!string.IsNullOrEmpty(path))
            {
                // For SFTP a non-empty rule path replaces the current node instead of extending
                // it.
                folder = _protocol == Protocol.Sftp ? path : $"{folder}/{path}";
            }
            RemoveTrailingChars("/", ref folder);
            var fullPath = $"{folder}/{name}";

            switch (_protocol)
            {
                case Protocol.Ftp:
                    if (FtpHelper.FindFtpDirectory(_host, _port, fullPath, _username, _password))
                    {
                        switch (rule.Overwrite)
                        {
                            case ConfigBase.OverWrite.Skip:
                                // Skip keeps the existing folder and still makes it the current
                                // node, so the following rules place their output inside it.
                                ruleSet.Context.CurrentNode = fullPath;
                                return;
                            case ConfigBase.OverWrite.Rename:
                                // Rename asks the renamer for further names until the server
                                // reports none of them. Only fullPath changes here, because the
                                // FTP create call takes the full path.
                                var renamer = Renamer.Init(name);
                                do
                                {
                                    var newName = renamer.Next();
                                    fullPath = $"{folder}/{newName}";
                                } while (FtpHelper.FindFtpDirectory(_host, _port, fullPath, _username, _password));
                                break;
                            default:
                                throw new ICException(ErrorCode.ERROR_FILE_ALREADY_EXIST, "Folder already exists", $"Folder {name} already exists");
                        }
                    }
                    FtpHelper.CreateFtpFolder(_host, _port, fullPath, _username, _password);
                    break;
                case Protocol.Ftps:
                    if (FtpHelper.FindFtpsDirectory(_host, _port, fullPath, _username, _password))
                    {
                        switch (rule.Overwrite)
                        {
                            case ConfigBase.OverWrite.Skip:
                                ruleSet.Context.CurrentNode = fullPath;
                                return;
                            case ConfigBase.OverWrite.Rename:
                                var renamer = Renamer.Init(name);
                                do
                                {
                                    var newName = renamer.Next();
                                    fullPath = $"{folder}/{newName}";
                                } while (FtpHelper.FindFtpsDirectory(_host, _port, fullPath, _username, _password));
                                break;
                            default:
                                throw new ICException(ErrorCode.ERROR_FILE_ALREADY_EXIST, "Folder already exists", $"Folder {name} already exists");
                        }
                    }
                    FtpHelper.CreateFtpsDirectory(_host, _port, fullPath, _username, _password);
                    break;
                case Protocol.Sftp:
                    if (FtpHelper.FindSftp(folder, name))
                    {
                        switch (rule.Overwrite)
                        {
                            case ConfigBase.OverWrite.Skip:
                                ruleSet.Context.CurrentNode = fullPath;
                                return;
                            case ConfigBase.OverWrite.Rename:
                                var renamer = Renamer.Init(name);
                                string newName;
                                do
                                {
                                    newName = renamer.Next();
                                } while (FtpHelper.FindSftp(folder, newName));
                                // SFTP creation takes the parent and the name separately, so the
                                // new name itself is kept and fullPath is rebuilt from it.
                                name = newName;
                                fullPath = $"{folder}/{name}";
                                break;
                            default:
                                throw new ICException(ErrorCode.ERROR_FILE_ALREADY_EXIST, "Folder already exists", $"Folder {name} already exists");
                        }
                    }
                    FtpHelper.CreateSftpFolder(folder, name);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // The created folder becomes the parent for the rules that follow.
            ruleSet.Context.CurrentNode = fullPath;
        }
        /// <summary>
        /// Removes at most one occurrence of chars from the start, so "//a" becomes "/a".
        /// </summary>
        private void RemoveLeadingChars(string chars, ref string str)
        {
            if (str.StartsWith(chars))
                str = str.Substring(chars.Length);
        }

        /// <summary>
        /// Removes at most one occurrence of chars from the end, so "a//" becomes "a/".
        /// </summary>
        private void RemoveTrailingChars(string chars, ref string str)
        {
            if (str.EndsWith(chars))
                str = str.Remove(str.Length - chars.Length);
        }

        /// <summary>
        /// Uploads each file to the current node plus the rule's path under an evaluated name,
        /// handling an existing file by the overwrite setting and saving a trace URL for every
        /// upload. The current node is not changed, so every file of a rule goes to the same
        /// folder.
        /// </summary>
        private void CreateObject(Config.RuleSet ruleSet, Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files)
        {
            foreach (var filename in files)
            {
                var name = rule.Name.Length > 0 ? rule.Name : "filename";
                // These variables are set again for each file before the name is evaluated, so the
                // name expression can use the file's name, full path and extension. With no rule
                // name the expression "filename" is evaluated.
                evaluator.Variables["filename"] = Path.GetFileName(filename);
                evaluator.Variables["filepath"] = Path.GetFullPath(filename);
                evaluator.Variables["extension"] = GetFileExtension(filename);
                name = evaluator.Evaluate(name, fields)
                    .Replace('<', '_').Replace('>', '_').Replace(':', '_').Replace('"', '_').Replace('/', '_')
                    .Replace('\\', '_').Replace('|', '_').Replace('?', '_').Replace('*', '_');

                var folder = ruleSet.Context.CurrentNode;
                var path = evaluator.Evaluate(rule.Path, fields);
                // Unlike CreateFolder, the rule path here has both edges trimmed and is appended
                // for every protocol, SFTP included.
                RemoveTrailingChars("/", ref folder);
                RemoveLeadingChars("/", ref path);
                RemoveTrailingChars("/", ref path);
                if (!string.IsNullOrEmpty(path))
                {
                    folder = $"{folder}/{path}";
                }

                string fullpath;
                switch (_protocol)
                {
                    case Protocol.Ftp:
                        fullpath = $"{folder}/{name}";
                        if (FtpHelper.FindFtpFile(_host, _port, fullpath, _username, _password))
                        {
                            switch (rule.Overwrite)
                            {
                                case ConfigBase.OverWrite.Skip:
                                    // Skip moves on to the next file, so neither an upload nor a
                                    // trace is recorded for this one.
                                    continue;
                                case ConfigBase.OverWrite.Rename:
                                    var renamer = Renamer.Init(name);
                                    do
                                    {
                                        var newName = renamer.Next();
                                        fullpath = $"{folder}/{newName}";
                                    } while (FtpHelper.FindFtpFile(_host, _port, fullpath, _username, _password));
                                    break;
                                default:
                                    throw new ICException(ErrorCode.ERROR_FILE_ALREADY_EXIST, "File already exists", $"Document {name} already exists");
                            }
                        }
                        FtpHelper.CreateFtpFile(filename, _host, _port, fullpath, _username, _password);
                        // The trace escapes the path with EscapeUriString, which leaves the '/'
                        // separators unescaped.
                        Config.SaveTrace(0, 0, $"ftp://{_host}:{_port}/{Uri.EscapeUriString(fullpath)}");

                        break;
                    case Protocol.Ftps:
                        fullpath = $"{folder}/{name}";
                        if (FtpHelper.FindFtpsFile(_host, _port, fullpath, _username, _password))
                        {
                            switch (rule.Overwrite)
                            {
                                case ConfigBase.OverWrite.Skip:
                                    continue;
                                case ConfigBase.OverWrite.Rename:
                                    var renamer = Renamer.Init(name);
                                    do
                                    {
                                        var newName = renamer.Next();
                                        fullpath = $"{folder}/{newName}";
                                    } while (FtpHelper.FindFtpsFile(_host, _port, fullpath, _username, _password));
                                    break;
                                default:
                                    throw new ICException(ErrorCode.ERROR_FILE_ALREADY_EXIST, "File already exists", $"Document {name} already exists");
                            }
                        }
                        FtpHelper.CreateFtpsFile(filename, _host, _port, fullpath, _username, _password);
                        // FTPS uploads are traced with the ftp scheme as well.
                        Config.SaveTrace(0, 0, $"ftp://{_host}:{_port}/{Uri.EscapeUriString(fullpath)}");
                        break;
                    case Protocol.Sftp:
                        if (FtpHelper.FindSftp(folder, name))
                        {
                            switch (rule.Overwrite)
                            {
                                case ConfigBase.OverWrite.Skip:
                                    continue;
                                case ConfigBase.OverWrite.Rename:
                                    var renamer = Renamer.Init(name);
                                    string newName;
                                    do
                                    {
                                        newName = renamer.Next();
                                    } while (FtpHelper.FindSftp(folder, newName));
                                    // Only the name changes, because the SFTP upload takes the
                                    // folder and the name separately.
                                    name = newName;
                                    break;
                                default:
                                    throw new ICException(ErrorCode.ERROR_FILE_ALREADY_EXIST, "File already exists", $"Document {name} already exists");
                            }
                        }
                        // The last argument is true only in Rename mode.
                        FtpHelper.CreateSftpFile(filename, folder, name, rule.Overwrite == ConfigBase.OverWrite.Rename);
                        // The SFTP trace includes the user name, escapes only the file name with
                        // EscapeDataString, and leaves out the port.
                        var file = $"sftp://{_username}@{_host}/{folder}/{Uri.EscapeDataString(name)}";
                        Config.SaveTrace(0, 0, file);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
