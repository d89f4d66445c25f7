/*
 * Connects a document connector to Evernote over Thrift's binary protocol on HTTP, using a fixed
 * user-store endpoint and a note-store endpoint taken from the OAuth token. Notebooks are shown as
 * "Folder" nodes and notes as "Document" nodes. Connect must run first: it builds the user-store
 * client and connects the OAuth broker from a saved token string or a path, then Init builds the
 * note-store client and caches the notebooks. Queries call Prepare before using the note store.
 * AddObject runs a rule set in order: folder rules find or create a notebook and set the rule
 * set's CurrentNode, and document rules upload each file as a note into that notebook.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Thrift.Protocol;
using Thrift.Transport;
using Evernote.EDAM.Error;
using Evernote.EDAM.NoteStore;
using Evernote.EDAM.Type;
using Evernote.EDAM.UserStore;
using DrareNo.Base;

namespace DrareNo.Evernote
{
    /// <summary>
    /// Connector for one Evernote account, built on the base class's OAuth, proxy and configuration
    /// properties.
    /// </summary>
    internal class Wrapper : OAuthWebWrapper
    {
        private static readonly string EvernoteHost = "www.evernote.com";
        /// <summary>
        /// EdamBaseUrl also prefixes the share link that CreateDocument saves after an upload.
        /// </summary>
        private static readonly string EdamBaseUrl = $"https://{EvernoteHost}";
        private static readonly string UserStoreUrl = $"{EdamBaseUrl}/edam/user";

        /// <summary>
        /// Created in Connect and used by Init and CreateDocument for getUser calls.
        /// </summary>
        private THttpClient _userStoreTransport;
        private TProtocol _userStoreProtocol;
        private UserStore.Client _userStore;

        /// <summary>
        /// Created in Init from the note-store URL in the token; every notebook and note call goes
        /// through this client.
        /// </summary>
        private THttpClient _noteStoreTransport;
        private TProtocol _noteStoreProtocol;
        private NoteStore.Client _noteStore;

        /// <summary>
        /// Notebook cache filled by Init and returned as-is by GetNodes for an empty id; Reset sets
        /// it to null.
        /// </summary>
        private List<Node> _nodes;

        /// <summary>
        /// Shard id set from the user in Init, or fetched on first need in CreateDocument; without
        /// it no share link is saved.
        /// </summary>
        private string _shardId;

        private OAuthBrokerDelegateBase _oauthBrokerDelegate;

        /// <summary>
        /// Both timeouts go to each THttpClient; CreateDocument changes the connect timeout during
        /// an upload.
        /// </summary>
        private readonly int _connectTimeout = 100000;
        private readonly int _readTimeout = 100000;

        /// <summary>
        /// Holds a current node identifier, empty until set.
        /// </summary>
        public class Context
        {
            public string CurrentNode = "";
        }

        /// <summary>
        /// Returns a fixed service URL, whatever the configured proxy settings.
        /// </summary>
        public override string GetProxyUrl()
        {
            return "https://www.evernote.com";
        }

        public Wrapper(ConfigBase config) : base(config) { }

        public override bool SetParameter(string label, string value)
        {
            Logger.TraceVerbose($"Evernote.Wrapper.SetParameter:: \"{label}\"");
            return base.SetParameter(label, value);
        }

        /// <summary>
        /// Null or empty labels return "". The label is lowercased, so matching ignores case. A
        /// label matching no branch also returns "".
        /// </summary>
        public override string GetParameter(string label)
        {
            Logger.TraceVerbose($"Evernote.Wrapper.GetParameter:: \"{label}\"");

            var result = "";

            if (string.IsNullOrEmpty(label)) return result;
            label = label.ToLower();

            if (label.StartsWith("overwrite."))
            {
                // 10 is the length of "overwrite.", so "Overwrite.Folder" becomes "folder" and
                // returns "0;1;2"; other types fall through and return "".
                var type = label.Substring(10);
                if (string.IsNullOrEmpty(type)) return result;

                switch (type.ToLower())
                {
                    case "folder":
                        return new System.Text.StringBuilder()
                            .Append("0;")
                            .Append("1;")
                            .Append("2")
                            .ToString();

                    case "document":
                        return new System.Text.StringBuilder()
                            .Append("0;")
                            .Append("1;")
                            .Append("2")
                            .ToString();
                }
            }

            // Describes the setup steps: a connection, a node, and an optional object type.
            if ("descriptor".Equals(label, StringComparison.InvariantCultureIgnoreCase))
            {
                result += "<descriptor>";
                result += "<step name=\"connection\">";
                result += "</step>";
                result += "<step name=\"node\"/>";
                result += "<step name=\"objectType\" optional=\"true\"/>";
                result += "</descriptor>";
            }

            // Writes the current settings as config XML. Each attribute is written only when set
            // or not at its default; the app key, app secret and OAuth string pass through
            // Crypto.Encrypt.
            if ("configuration".Equals(label, StringComparison.InvariantCultureIgnoreCase))
            {
                result += "<config target=\"DrareNo.Evernote.dll\">";
                result += $"<connection name=\"(Default)\"";

                if (!string.IsNullOrEmpty(ProxyHost)) result += $" proxyHost=\"{ProxyHost}\"";
                if (!string.IsNullOrEmpty(ProxyHost)) result += $" proxyPort=\"{ProxyPort}\"";
                if (!ProxyBypass) result += $" proxyBypass=\"{ProxyBypass}\"";
                if (!string.IsNullOrEmpty(ProxyBypassList)) result += $" proxyBypassList=\"{ProxyBypassList}\"";

                if (!string.IsNullOrEmpty(OauthPath)) result += $" oauthPath=\"{OauthPath}\"";
                if (!string.IsNullOrEmpty(OauthUser)) result += $" oauthUser=\"{OauthUser}\"";
                if (!string.IsNullOrEmpty(OauthAppKey)) result += $" oauthAppKey=\"{Crypto.Encrypt(OauthAppKey)}\"";
                if (!string.IsNullOrEmpty(OauthAppSecret))
                    result += $" oauthAppSecret=\"{Crypto.Encrypt(OauthAppSecret)}\"";
                if (!string.IsNullOrEmpty(OauthCallback)) result += $" oauthCallback=\"{OauthCallback}\"";
                if (!string.IsNullOrEmpty(OauthString)) result += $" oauthString=\"{Crypto.Encrypt(OauthString)}\"";

                result += ">";
                result += $"<ruleset name=\"(Default)\">";
                result += "<rule";

                if (!string.IsNullOrEmpty(Node)) result += $" path=\"{Node}\"";
                // Name and type are left out when they match the defaults "name" and "Document",
                // so a rule with both defaults gets neither attribute.
                if (!ObjectName.Equals("name", StringComparison.InvariantCultureIgnoreCase))
                    result += $" name=\"{ObjectName}\"";
                if (!ObjectType.Equals("Document", StringComparison.InvariantCultureIgnoreCase))
                    result += $" type=\"{ObjectType}\"";

                if (!string.IsNullOrEmpty(Overwrite)) result += $" overwrite=\"{Overwrite}\"";
                result += "/></ruleset>";
                result += "</connection>";
                result += "</config>";
            }

            return result;
        }
        /// <summary>
        /// Builds the note-store client with the same timeouts and proxy as the user store,
        /// rebuilds _nodes with one Folder node per notebook, and reads the shard id. It returns
        /// true or throws.
        /// </summary>
        private bool Init()
        {
            try
            {
                var noteStoreUrl = OAuthBroker.GetTokenPart("evernoteurl");
                _noteStoreTransport = new THttpClient(noteStoreUrl);
                _noteStoreTransport.SetConnectTimeout(_connectTimeout);
                _noteStoreTransport.SetReadTimeout(_readTimeout);
                _noteStoreTransport.proxy = GetProxy();
                _noteStoreProtocol = new TBinaryProtocol(_noteStoreTransport);
                _noteStore = new NoteStore.Client(_noteStoreProtocol);

                // List nodes
                _nodes = new List<Node>();

                var notebooks = _noteStore.listNotebooks(OAuthBroker.GetAccessCode());
                foreach (var notebook in notebooks)
                {
                    var node = new Node { Id = notebook.Guid, Name = notebook.Name, Type = "Folder" };
                    _nodes.Add(node);
                }

                // If the user store was not created, _shardId is left as it is here and
                // CreateDocument fetches it later.
                var user = _userStore?.getUser(OAuthBroker.GetAccessCode());
                if (user != null) _shardId = user.ShardId;
            }
            catch (EDAMUserException ex)
            {
                // Any EDAMUserException is treated as a token problem.
                throw new ICException(ErrorCode.OAuthError, "Bad or expired token", ex);
            }
            catch (EDAMSystemException ex)
            {
                // Only the two auth error codes become an OAuth error; other system errors are
                // rethrown unchanged.
                if (ex.ErrorCode == EDAMErrorCode.AUTH_EXPIRED || ex.ErrorCode == EDAMErrorCode.INVALID_AUTH)
                    throw new ICException(ErrorCode.OAuthError, "Bad or expired token", ex);
                throw;
            }
            return true;
        }
        /// <summary>
        /// Created once and then cached. The configured key and secret are used only when both are
        /// set. A non-empty OauthCallback is applied only when the delegate is created, so later
        /// changes to it have no effect.
        /// </summary>
        protected override OAuthBrokerDelegateBase OAuthBrokerDelegate
        {
            get
            {
                if (_oauthBrokerDelegate != null) return _oauthBrokerDelegate;

                if (!string.IsNullOrEmpty(OauthAppKey) && !string.IsNullOrEmpty(OauthAppSecret))
                {
                    _oauthBrokerDelegate = new OAuthBrokerDelegate(OauthAppKey, OauthAppSecret,
                        "http://localhost:8691/oauth/");
                }
                else
                {
                    _oauthBrokerDelegate = new OAuthBrokerDelegate("YOUR_CONSUMER_KEY", "YOUR_CONSUMER_SECRET",
                        "http://localhost:8691/oauth/");
                }
                if (!string.IsNullOrEmpty(OauthCallback)) _oauthBrokerDelegate.Callback = OauthCallback;
                return _oauthBrokerDelegate;
            }
        }

        /// <summary>
        /// Calls Disconnect before connecting. Returns Logged, which is true only after the broker
        /// connected and Init finished. Errors while building the user-store client are rethrown as
        /// a NetworkError ICException.
        /// </summary>
        public override bool Connect()
        {
            Logger.TraceVerbose("Evernote.Wrapper.Connect::");
            Disconnect();

            // Initialize the Thrift client
            try
            {
                _userStoreTransport = new THttpClient(UserStoreUrl);
                _userStoreTransport.SetConnectTimeout(_connectTimeout);
                _userStoreTransport.SetReadTimeout(_readTimeout);
                _userStoreTransport.proxy = GetProxy();
                _userStoreProtocol = new TBinaryProtocol(_userStoreTransport);
                _userStore = new UserStore.Client(_userStoreProtocol);
            }
            catch (Exception exception)
            {
                throw new ICException(ErrorCode.NetworkError, "Unavailable server", "UnavailableServer", exception);
            }

            // Connect Broker and test validity
            try
            {
                // When the token comes from a string, Init is called after a successful connect,
                // as on the path branch, so Logged is set and the notebook cache is filled.
                if (!string.IsNullOrEmpty(OauthString))
                {
                    Config.Debug("Initializing OAuthBroker from string", null);
                    // Init throws rather than returning false, so an auth failure after connecting
                    // surfaces as an exception.
                    Connected = OAuthBroker.Connect(OauthString);
                    if (Connected) Logged = Init();
                }
                else
                {
                    // The "<default>" text is only for the debug message; the broker gets
                    // OauthPath unchanged, even when it is empty.
                    var path = !string.IsNullOrEmpty(OauthPath) ? OauthPath : "<default>";
                    Config.Debug($"Initializing OAuthBroker from path: {path}", null);
                    Connected = OAuthBroker.Connect(OauthPath, OauthUser);
                    if (Connected) Logged = Init();
                }
            }
            catch (ICException ex)
            {
                // Only a canceled or denied authorization is swallowed, so Connect returns without
                // an exception; any other ICException is rethrown.
                if (ex.Title == "Authorization canceled" || ex.Title == "Authorization denied")
                    // user exited or denied
                    Config.Debug(ex.Message, null);
                else throw;
            }

            if (Logged) Config.Debug("Connected to Evernote", null);
            return Logged;
        }

        /// <summary>
        /// Clears the session state so the next Init or CreateDocument reloads the notebooks and
        /// shard id.
        /// </summary>
        protected override void Reset()
        {
            _shardId = null;
            if (_nodes == null) return;
            _nodes.Clear();
            _nodes = null;
        }

        /// <summary>
        /// Looks only in the cached notebooks, matching ids without regard to case, and returns the
        /// notebook's name. A note id, an empty id or an empty cache returns "".
        /// </summary>
        public override string GetPath(string id)
        {
            if (!Prepare()) return string.Empty;

            if (string.IsNullOrEmpty(id)) return string.Empty;
            if (_nodes == null) return string.Empty;

            foreach (var node in _nodes)
                if (node.Id.Equals(id, StringComparison.InvariantCultureIgnoreCase))
                    return node.Name;
            return string.Empty;
        }

        /// <summary>
        /// For an empty id, returns the cached notebook list itself, not a copy. For a notebook id,
        /// lists up to 65535 notes from offset 0, but only when ShowFiles is set.
        /// </summary>
        public override List<Node> GetNodes(string id)
        {
            Logger.TraceVerbose($"Evernote.Wrapper.GetNodes:: \"{id}\"");
            if (!Prepare()) return new List<Node>();

            if (!string.IsNullOrEmpty(id))
            {
                if (!ShowFiles) return new List<Node>();

                var result = new List<Node>();
                var nodeFolder = GetNodeInternal(id);
                // Calling Equals on the literal avoids an exception when Type is null for an id
                // that did not resolve.
                if (nodeFolder != null && "Folder".Equals(nodeFolder.Type))
                {
                    var filter = new NoteFilter { NotebookGuid = nodeFolder.Id };
                    var foundNotes = _noteStore.findNotes(OAuthBroker.GetAccessCode(), filter, 0, 65535);
                    if (foundNotes != null)
                    {
                        foreach (var note in foundNotes.Notes)
                        {
                            var node = new Node { Id = note.Guid, Name = note.Title, Type = "Document" };
                            result.Add(node);
                        }
                    }
                }
                return result;
            }
            if (_nodes != null) return _nodes;
            return new List<Node>();
        }

        /// <summary>
        /// The id is not used; the same two types are always returned once Prepare succeeds.
        /// </summary>
        public override List<ObjectType> GetObjectTypes(string id)
        {
            Logger.TraceVerbose($"Evernote.Wrapper.GetObjectTypes:: \"{id}\"");
            if (!Prepare()) return new List<ObjectType>();
            return new List<ObjectType>
            {
                new ObjectType { Id = "Document", Name = "Document", Model = "Document" },
                new ObjectType { Id = "Folder", Name = "Folder", Model = "Folder" }
            };
        }

        /// <summary>
        /// An empty id gives the root folder. Otherwise GetNodeInternal is tried first; if Id is
        /// still null, the id is treated as a note guid and the Path is built as "/notebook/title".
        /// </summary>
        public override Node GetNode(string id)
        {
            Logger.TraceVerbose($"Evernote.Wrapper.GetNode:: \"{id}\"");
            var item = new Node();
            if (!Prepare()) return item;

            if (string.IsNullOrEmpty(id))
            {
                item.Id = "";
                item.Type = "Folder";
                item.Name = "";
            }
            else
            {
                item = GetNodeInternal(id);
                if (item.Id != null) return item;

                // The flags ask for resource data but not the note content.
                var note = _noteStore.getNote(OAuthBroker.GetAccessCode(), id, false, true, false, false);
                if (note == null) return item;

                var notebook = _noteStore.getNotebook(OAuthBroker.GetAccessCode(), note.NotebookGuid);
                item = new Node
                {
                    Id = id,
                    Type = "Document",
                    Name = note.Title,
                    Path = $"/{notebook.Name}/{note.Title}"
                };
            }
            return item;
        }

        /// <summary>
        /// Strips a leading slash and splits at the last one, so "nb-guid/Report" gives folder
        /// "nb-guid" and path "Report". Without a slash both equal the id, so a bare notebook guid
        /// returns that notebook. Notes match by title ignoring case, or by exact guid, among the
        /// first 255. On any exception it logs and returns a Node with null fields.
        /// </summary>
        private Node GetNodeInternal(string id)
        {
            var node = new Node();

            try
            {
                if (id.StartsWith("/")) id = id.Substring(1);

                var path = id;
                var folder = id;
                var pos = id.LastIndexOf("/", StringComparison.Ordinal);
                if (pos > -1)
                {
                    path = id.Substring(pos + 1);
                    folder = id.Substring(0, pos);
                }

                var notebooks = _noteStore.listNotebooks(OAuthBroker.GetAccessCode());
                foreach (var notebook in notebooks)
                {
                    if (notebook.Guid.Equals(folder, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (path.Equals(folder))
                        {
                            node.Id = notebook.Guid;
                            node.Name = notebook.Name;
                            node.Type = "Folder";
                            node.Path = $"/{notebook.Name}";
                            return node;
                        }

                        var filter = new NoteFilter { NotebookGuid = notebook.Guid };
                        var result = _noteStore.findNotes(OAuthBroker.GetAccessCode(), filter, 0, 255);
                        if (result != null)
                        {
                            foreach (var note in result.Notes)
                            {
                                if (note.Title.Equals(path, StringComparison.InvariantCultureIgnoreCase) ||
                                    note.Guid.Equals(path))
                                {
                                    node.Id = note.Guid;
                                    // Unlike the notebook case, Path is not set for a note.
                                    node.Name = note.Title;
                                    node.Type = "Document";
                                    return node;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceException(ex);
            }
            return node;
        }

        /// <summary>
        /// Writes only the first resource's body to target, creating or overwriting the file.
        /// Returns false when there is no resource or the body is empty.
        /// </summary>
        public override bool Download(string id, string target)
        {
            Logger.TraceVerbose($"Evernote.Wrapper.Download:: \"{id}\" \"{target}\"");
            if (!Prepare()) return false;

            var result = _noteStore.getNote(OAuthBroker.GetAccessCode(), id, false, true, false, false);
            if (result?.Resources == null) return false;
            if (result.Resources.Count <= 0) return false;
            if (result.Resources[0]?.Data == null) return false;

            var data = result.Resources[0].Data.Body;
            if (data == null || data.Length <= 0) return false;

            using (var fs = new FileStream(target, FileMode.Create, FileAccess.Write))
            using (var bw = new BinaryWriter(fs))
            {
                bw.Write(data);
            }
            return true;
        }

        public override bool Delete(string id)
        {
            Logger.TraceVerbose($"Evernote.Wrapper.Delete:: \"{id}\"");
            if (!Prepare()) return false;

            try
            {
                var node = GetNodeInternal(id);
                // If the id does not resolve, Type is null and the exception is caught below, so
                // the method returns false.
                if (node.Type.Equals("Folder", StringComparison.InvariantCultureIgnoreCase)
                    || node.Type.Equals("Collection", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Notebooks are expunged, which is permanent; notes go through deleteNote.
                    _noteStore.expungeNotebook(OAuthBroker.GetAccessCode(), node.Id);
                }
                else
                {
                    _noteStore.deleteNote(OAuthBroker.GetAccessCode(), node.Id);
                }
            }
            catch (Exception ex)
            {
                Logger.TraceException(ex);
                return false;
            }
            return true;
        }

        public override bool AddObject<T>(T ruleSetBase, Evaluator evaluator, Dictionary<string, string> fields,
            IEnumerable<string> files)
        {
            Logger.TraceVerbose("Evernote.Wrapper.AddObject::");
            var result = 0;

            // The files are enumerated once up front, so every document rule sees the same list.
            var fileList = files as IList<string> ?? files.ToList();
            var ruleSet = ruleSetBase as Config.RuleSet;
            if (ruleSet == null)
                throw new ICException(ErrorCode.InternalError, "Internal error",
                    "Provided ruleset is incompatible");

            // Rules run in order. A rule with a Path sets the target notebook, and otherwise the
            // CurrentNode left by an earlier folder rule is used. For example, two document rules
            // and three files give up to six uploads.
            foreach (Config.Rule rule in ruleSet.Rules)
            {
                if (!string.IsNullOrEmpty(rule.Path)) ruleSet.Context.CurrentNode = rule.Path;
                if (rule.ObjectType.Equals("Folder", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (CreateFolder(ruleSet, rule, evaluator, fields)) result += 1;
                }
                else
                {
                    foreach (var file in fileList)
                    {
                        if (CreateDocument(ruleSet, rule, evaluator, fields, file))
                        {
                            result += 1;
                            // Counter grows once per uploaded file and feeds the "counter"
                            // variable for the next name.
                            rule.Counter++;
                        }
                    }
                }
            }
            // True if at least one folder or document succeeded.
            return result > 0;
        }

        /// <summary>
        /// The name template defaults to "name", and the file variables are cleared. A notebook
        /// whose name matches, ignoring case, is reused without raising Counter; otherwise a new
        /// one is created. Either way CurrentNode points to it and true is returned.
        /// </summary>
        private bool CreateFolder(Config.RuleSet ruleSet, Config.Rule rule, Evaluator evaluator,
            Dictionary<string, string> fields)
        {
            var name = string.IsNullOrEmpty(rule.Name) ? "name" : rule.Name;

            evaluator.Variables["counter"] = $"{rule.Counter}";
            evaluator.Variables["filename"] = "";
            evaluator.Variables["filepath"] = "";
            evaluator.Variables["extension"] = "";

            name = evaluator.Evaluate(name, fields);

            // Check if folder already exists, if so update current node
            var nodeFound = false;
            var notebooks = _noteStore.listNotebooks(OAuthBroker.GetAccessCode());
            foreach (var notebook in notebooks)
            {
                if (notebook.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    nodeFound = true;
                    ruleSet.Context.CurrentNode = notebook.Guid;
                    break;
                }
            }
            if (nodeFound) return true;

            // Create the folder
            var noteBook = new Notebook { Name = name };
            noteBook = _noteStore.createNotebook(OAuthBroker.GetAccessCode(), noteBook);
            ruleSet.Context.CurrentNode = noteBook.Guid;
            rule.Counter++;

            return true;
        }

        /// <summary>
        /// The name template defaults to "filename". The evaluated name becomes both the note title
        /// and the resource file name.
        /// </summary>
        private bool CreateDocument(Config.RuleSet ruleSet, Config.Rule rule, Evaluator evaluator,
            Dictionary<string, string> fields, string path)
        {
            var name = string.IsNullOrEmpty(rule.Name) ? "filename" : rule.Name;

            evaluator.Variables["counter"] = $"{rule.Counter}";
            evaluator.Variables["filename"] = Path.GetFileName(path);
            evaluator.Variables["filepath"] = Path.GetFullPath(path);
            evaluator.Variables["extension"] = GetFileExtension(path);

            name = evaluator.Evaluate(name, fields);

            // Read the file and form the necessary data structures for upload.
            var data = Tools.ReadContentFromFile(path);

            var md5 = new MD5CryptoServiceProvider();
            var hash = md5.ComputeHash(data);
            // The en-media hash below must be the lowercase hex MD5 of the body; for example, hash
            // bytes 0A 1B give "0a1b".
            var hashHex = BitConverter.ToString(hash).Replace("-", "").ToLower();

            var resource = new Resource
            {
                Mime = Tools.GetMimeTypeFromFileExtension(Path.GetExtension(path)),
                Data = new Data
                {
                    Size = data.Length,
                    BodyHash = hash,
                    Body = data
                },
                Attributes = new ResourceAttributes
                {
                    FileName = name
                }
            };

            // ENML content holds only one en-media element that points to the attached resource by
            // its MIME type and hash.
            var note = new Note
            {
                NotebookGuid = ruleSet.Context.CurrentNode,
                Title = name,
                Content = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                          "<!DOCTYPE en-note SYSTEM " +
                          "\"http://xml.evernote.com/pub/enml2.dtd\">" +
                          "<en-note><en-media type=\"" + resource.Mime + "\" hash=\"" + hashHex + "\"/></en-note>",
                Resources = new List<Resource> { resource }
            };

            // The connect timeout is set to 0 for this one createNote call and restored after it
            // returns.
            _noteStoreTransport.SetConnectTimeout(0);
            var createdNote = _noteStore.createNote(OAuthBroker.GetAccessCode(), note);
            _noteStoreTransport.SetConnectTimeout(_connectTimeout);

            // Without a guid the note counts as failed and sharing is skipped.
            if (createdNote?.Guid == null) return false;

            // sharing the note
            var shareKey = _noteStore.shareNote(OAuthBroker.GetAccessCode(), createdNote.Guid);
            // Fetched at most once while _shardId stays set; a null user leaves it null.
            if (_shardId == null)
            {
                var user = _userStore.getUser(OAuthBroker.GetAccessCode());
                _shardId = user?.ShardId;
            }

            // store path to file (if record is valid)
            if (_shardId != null && !string.IsNullOrEmpty(shareKey))
                Config.SaveTrace(0, 0, $"{EdamBaseUrl}/shard/{_shardId}/sh/{createdNote.Guid}/{shareKey}");

            return true;
        }
    }
}
