/*
 * Connects the shared wrapper contract to a FileNet object store through the FileNet .NET API.
 * Settings come in through SetParameter, which clears the Connected and Logged flags whenever a
 * setting that affects them changes. Connect then registers the credentials, fetches the domain
 * and lists its object stores, and Init selects the store named by the database setting, its root
 * folder and, in transactional mode, an updating batch. Browsing, upload, download, delete and
 * rule-driven creation all work against that selected store. AddObject shares a per-rule-set
 * current folder between CreateFolder and CreateObject, so each folder rule moves the place where
 * later rules create their objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using DrareNo.Base;
using Microsoft.Web.Services3.Security.Tokens;
using FileNetConstants = FileNet.Api.Constants;
using FileNetCore = FileNet.Api.Core;
using FileNetExceptions = FileNet.Api.Exception;
using FileNetProperty = FileNet.Api.Property;
using FileNetUtil = FileNet.Api.Util;
using FileNetMeta = FileNet.Api.Meta;
using FileNetCollection = FileNet.Api.Collection;

namespace DrareNo.FileNet
{
    /// <summary>
    /// Keeps one connection and one selected object store per instance; the fields below are filled
    /// in the order SetParameter, Connect, then Init.
    /// </summary>
    class Wrapper : Base.Wrapper
    {

        /// <summary>
        /// Connection settings written only by SetParameter; changing any of them forces a full
        /// reconnect on the next Connect.
        /// </summary>
        private string _server;
        private string _username;
        private string _password;
        /// <summary>
        /// Display name of the object store to use; Init compares it to each store's DisplayName,
        /// and a change forces only a new Init.
        /// </summary>
        private string _database;
        /// <summary>
        /// Set by SetParameter to true for any non-null value, so it is off only when the parameter
        /// is given as null.
        /// </summary>
        private bool _transactional;

        /// <summary>
        /// Display names of the domain's object stores, appended by SetDatabases after Reset has
        /// replaced the list.
        /// </summary>
        private List<Database> _databases;
        private FileNetCore.IDomain _domain;
        private FileNetCore.IConnection _connection;
        /// <summary>
        /// Root folder "/" of the selected store, loaded by Init; AddObject starts each rule set
        /// here when no current folder is set.
        /// </summary>
        private FileNetCore.IFolder _root;
        /// <summary>
        /// Store chosen by Init; every fetch, lookup and create after login goes through it.
        /// </summary>
        private FileNetCore.IObjectStore _objectStore;
        /// <summary>
        /// Exists only in transactional mode; CreateFolder and CreateObject add saved objects to
        /// it, and Reset commits it with UpdateBatch.
        /// </summary>
        private FileNetCore.UpdatingBatch _batch;

        /// <summary>
        /// Per-rule-set state carried across rules: CurrentNode is the folder that the next created
        /// object goes into, and folder rules replace it.
        /// </summary>
        public class Context {
            public FileNetCore.IFolder CurrentNode;
        }

        #region Constructor

        /// <summary>
        /// Does no work of its own; the connection is built later by Connect from the parameters.
        /// </summary>
        public Wrapper(Base.ConfigBase config) : base(config)
        {
        }

        #endregion

        #region Configuration

        /// <summary>
        /// Returns true when the label was handled, either by the base class or by one of the five
        /// labels below, and false for any other label.
        /// </summary>
        public override bool SetParameter(string label, string value)
        {
            Logger.TraceVerbose(string.Format("FileNet.Wrapper.SetParameter:: \"{0}\"", label));

            // Labels the base class knows are handled there first, so a label here never shadows a
            // shared one.
            if (base.SetParameter(label, value))
                return true;

            if (label.Equals("server", StringComparison.InvariantCultureIgnoreCase)) {
                // The comparison ignores case, so changing only the case of the value keeps the
                // connection; a null value always drops both flags.
                if (value == null || !value.Equals(_server, StringComparison.InvariantCultureIgnoreCase))
                    Connected = Logged = false;
                _server = value;
                return true;
            }

            if (label.Equals("username", StringComparison.InvariantCultureIgnoreCase)) {
                if (value == null || !value.Equals(_username, StringComparison.InvariantCultureIgnoreCase))
                    Connected = Logged = false;
                _username = value;
                return true;
            }

            if (label.Equals("password", StringComparison.InvariantCultureIgnoreCase)) {
                if (value == null || !value.Equals(_password, StringComparison.InvariantCultureIgnoreCase))
                    Connected = Logged = false;
                _password = value;
                return true;
            }

            if (label.Equals("database", StringComparison.InvariantCultureIgnoreCase)) {
                // Only Logged is dropped because a different store needs only a new Init on the
                // existing connection, not a new connection.
                if (value == null || !value.Equals(_database, StringComparison.InvariantCultureIgnoreCase))
                    Logged = false;
                _database = value;
                return true;
            }

            if (label.Equals("transactional", StringComparison.InvariantCultureIgnoreCase)) {
                // Any non-null value turns the mode on, so "false" or "" also mean transactional;
                // a change of mode forces a reconnect so Init can create or drop the batch.
                var transactional = value != null;
                if (transactional != _transactional)
                    Connected = Logged = false;
                _transactional = transactional;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a text answer for a label and returns an empty string for null, empty or unknown
        /// labels.
        /// </summary>
        public override string GetParameter(string label)
        {
            Logger.TraceVerbose(string.Format("FileNet.Wrapper.GetParameter:: \"{0}\"", label));

            var xml = "";

            if (string.IsNullOrEmpty(label))
                return xml;

            // Lowercasing the label lets the prefix test below match regardless of case, e.g.
            // "Overwrite.Folder" is treated like "overwrite.folder".
            label = label.ToLower();

            // The prefix "overwrite." is ten characters long, so the substring is the target name,
            // e.g. "overwrite.document" gives "document"; an unknown target falls through and ends
            // with an empty answer.
            if (label.StartsWith("overwrite.")) {
                var target = label.Substring(10);
                if (string.IsNullOrEmpty(target))
                    return xml;
                // The answer is a semicolon-separated list of allowed option values: four for
                // folders, five for documents.
                if (target.ToLower().Equals("folder"))
                    return new StringBuilder().Append("0;")
                        .Append("1;")
                        .Append("2;")
                        .Append("3").ToString();
                if (target.ToLower().Equals("document"))
                    return new StringBuilder().Append("0;")
                        .Append("1;")
                        .Append("2;")
                        .Append("3;")
                        .Append("4").ToString();
            }

            // Describes the setup steps: a connection step with its four parameters, then the
            // node, object type, object class and index field steps.
            if ("descriptor".Equals(label, StringComparison.InvariantCultureIgnoreCase)) {
                xml += @"<descriptor>";
                xml += @"<step name=""connection"">";
                xml += @"<parameter name=""server"" type=""url""/>";
                xml += @"<parameter name=""username"" type=""username""/>";
                xml += @"<parameter name=""password"" type=""password""/>";
                xml += @"<parameter name=""database"" type=""database""/>";
                xml += @"</step>";
                xml += @"<step name=""node""/>";
                xml += @"<step name=""objectType""/>";
                xml += @"<step name=""objectClass""/>";
                xml += @"<step name=""indexFields""/>";
                xml += @"</descriptor>";
            }

            // Writes one connection with one default rule built from the current settings, so the
            // result can be read back as a configuration.
            if ("configuration".Equals(label, StringComparison.InvariantCultureIgnoreCase)) {
                // The password goes into the output only after Crypto.Encrypt, never as it was
                // set.
                var cypher = Crypto.Encrypt(_password);
                xml += @"<config target=""DrareNo.FileNet.dll"">";
                xml += @"<connection name=""(Default)""";
                xml += $@" server=""{_server}""";
                xml += $@" username=""{_username}""";
                xml += $@" password=""{cypher}""";
                xml += $@" database=""{_database}"">";
                xml += @"<ruleset name=""(Default)"">";
                xml += @"<rule ";
                if (!string.IsNullOrEmpty(Node))
                    xml += $@" path=""{Node}""";
                // The name attribute is left out when it is the default "name", which CreateFolder
                // and CreateObject use when a rule has no name.
                if (!ObjectName.Equals("name", StringComparison.InvariantCultureIgnoreCase))
                    xml += $@" name=""{ObjectName}""";
                if (!string.IsNullOrEmpty(ObjectType))
                    xml += $@" type=""{ObjectType}""";
                if (!string.IsNullOrEmpty(ObjectClass))
                    xml += $@" class=""{ObjectClass}""";
                if (!string.IsNullOrEmpty(Overwrite))
                    xml += $@" overwrite=""{Overwrite}""";
                xml += @">";
                // The rule's field elements come from the base class's WriteFields and are placed
                // inside the rule element.
                xml += WriteFields();
                xml += "</rule>";
                xml += "</ruleset>";
                xml += "</connection>";
                xml += "</config>";
            }
            return xml;
        }

        #endregion

        #region Connecting and logging

        /// <summary>
        /// Returns whether the wrapper is connected, and logged in when a database is set; it
        /// throws an ICException for the failures it recognises.
        /// </summary>
        public override bool Connect()
        {
            Logger.TraceVerbose("FileNet.Wrapper.Connect::");

            // An existing connection is kept, and only the store selection at the end runs again.
            if (!Connected) {
                // Any previous connection state is dropped first, and Logged is cleared because a
                // new connection needs Init to select the store again.
                Disconnect();
                Logged = false;

                // An empty server stops here before any credentials are registered.
                if (string.IsNullOrEmpty(_server))
                    throw new ICException(ErrorCode.SystemError, "Invalid configuration", "Invalid server");

                try {
                    // The credentials are registered process-wide as a username token before the
                    // connection is created, so the calls that follow carry them.
                    var token = new UsernameToken(_username, _password, PasswordOption.SendPlainText);
                    FileNetUtil.UserContext.SetProcessSecurityToken(token);
                }
                catch (Exception e) {
                    throw new ICException(ErrorCode.AccessDenied, "Invalid credentials", e);
                }

                try {
                    // The domain is fetched with no name and no property filter; SetDatabases
                    // always returns true, so Connected becomes true once the store list is read.
                    _connection = FileNetCore.Factory.Connection.GetConnection(_server);
                    _domain = FileNetCore.Factory.Domain.FetchInstance(_connection, null, null);
                    Connected = SetDatabases();
                }
                catch (FileNetExceptions.EngineRuntimeException e) {
                    // Known causes map to specific codes: this exact message means AccessDenied,
                    // an inner UriFormatException means InvalidAddress, and an inner HTTP 404
                    // means ResourceUnavailable.
                    if (e.Message != null && e.Message.Equals("The user is not authenticated."))
                        throw new ICException(ErrorCode.AccessDenied, "Invalid credentials", e);
                    var innerException = e.InnerException;
                    if (innerException is UriFormatException)
                        throw new ICException(ErrorCode.InvalidAddress, "Invalid URL", e);
                    // Other engine errors are not rethrown, so Connected stays false and Connect
                    // returns false; exceptions of other types pass out unchanged.
                    var webException = innerException as WebException;
                    var response = webException?.Response as HttpWebResponse;
                    if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                        throw new ICException(ErrorCode.ResourceUnavailable, "Unavailable server", e);
                }
            }

            // Logged takes the result of Init, which runs only when not already logged in. Init
            // either returns true or throws, so a store that cannot be found surfaces as
            // InvalidDatabase, not as false.
            return (Connected && !string.IsNullOrEmpty(_database)) ? (Logged = Logged || Init()) : Connected;
        }

        /// <summary>
        /// Appends one entry per non-null store, using the display name as both Id and Name so that
        /// a chosen Id can be passed back as the database parameter that Init compares.
        /// </summary>
        private bool SetDatabases()
        {
            foreach (FileNetCore.IObjectStore objectStore in _domain.ObjectStores) {
                if (objectStore != null) {
                    var database = new Database { Id = objectStore.DisplayName, Name = objectStore.DisplayName };
                    _databases.Add(database);
                }
            }

            return true;
        }

        /// <summary>
        /// Selects the first store whose DisplayName equals the database setting exactly, with case
        /// counted, and returns true; otherwise it throws.
        /// </summary>
        private bool Init()
        {
            IEnumerator objectStores;
            try {
                // A failure just to enumerate the stores is reported as an unavailable server
                // rather than an internal error.
                objectStores = ((IEnumerable)_domain.ObjectStores).GetEnumerator();
            }
            catch (Exception e) {
                throw new ICException(ErrorCode.ResourceUnavailable, "Unavailable server", e);
            }

            try {
                // Any exception during the scan or while fetching the root folder becomes
                // SystemError; finishing the scan without a match becomes InvalidDatabase.
                while (objectStores.MoveNext()) {
                    var objectStore = (FileNetCore.IObjectStore)objectStores.Current;
                    if (objectStore != null && _database.Equals(objectStore.DisplayName)) {
                        _objectStore = objectStore;
                        _root = FileNetCore.Factory.Folder.FetchInstance(objectStore, "/", null);
                        // The batch is created on the domain with refresh mode and stays open
                        // until Reset commits it.
                        if (_transactional)
                            _batch = FileNetCore.UpdatingBatch.CreateUpdatingBatchInstance(_domain, FileNetConstants.RefreshMode.REFRESH);
                        return true;
                    }
                }
            }
            catch (Exception e) {
                throw new ICException(ErrorCode.SystemError, "Internal error", e);
            }

            throw new ICException(ErrorCode.InvalidDatabase, "Invalid database");
        }

        #endregion

        #region Content management 

        /// <summary>
        /// In transactional mode the pending batch is committed before the store list is rebuilt.
        /// Connect runs this before the first Init, when there is no batch yet.
        /// </summary>
        protected override void Reset()
        {
            if (_transactional)
                _batch?.UpdateBatch();
            // A new list replaces the old one instead of clearing it, so a list that GetDatabases
            // returned earlier keeps its old entries.
            _databases = new List<Database>();
        }

        #endregion

        #region Content upload and download

        /// <summary>
        /// The id names the target folder by GUID or path, and path is the local file to store; the
        /// document is checked in as a major version and saved before it is filed.
        /// </summary>
        public override bool Upload(string id, string name, string type, string path)
        {
            Logger.TraceVerbose(string.Format("FileNet.Wrapper.Upload:: \"{0}\" \"{1}\" \"{2}\" \"{3}\"", id, name, type, path));

            if (!Prepare())
                return false;

            // The type argument is used as the document class name; the document gets a single
            // content element built from the file.
            var doc = FileNetCore.Factory.Document.CreateInstance(_objectStore, type);
            var contentList = FileNetCore.Factory.ContentElement.CreateList();
            var transfer = CreateContentTransfer(path);
            contentList.Add(transfer);
            doc.ContentElements = contentList;
            doc.Checkin(FileNetConstants.AutoClassify.AUTO_CLASSIFY, FileNetConstants.CheckinType.MAJOR_VERSION);
            doc.Save(FileNetConstants.RefreshMode.REFRESH);
            var folder = GetFolderFromId(id);
            // Filing uses automatic unique naming, so a name already taken in the folder gets a
            // unique variant instead of an error; this document is not added to the batch.
            var file = folder.File(doc, FileNetConstants.AutoUniqueName.AUTO_UNIQUE, name,
                FileNetConstants.DefineSecurityParentage.DO_NOT_DEFINE_SECURITY_PARENTAGE);
            file.Save(FileNetConstants.RefreshMode.NO_REFRESH);
            return true;
        }

        /// <summary>
        /// Writes the first content element of the document found by id to the target file, which
        /// File.Create creates or overwrites.
        /// </summary>
        public override bool Download(string id, string target)
        {
            Logger.TraceVerbose(string.Format("FileNet.Wrapper.Download:: \"{0}\" \"{1}\"", id, target));

            if (!Prepare())
                return false;

            var doc = GetDocumentFromId(id);
            var list = doc.ContentElements;
            // When the first element is not a content transfer, the method returns true without
            // creating the target file.
            var transfer = list[0] as FileNetCore.IContentTransfer;
            if (transfer == null)
                return true;
            // The content is written to target.
            using (var stream = transfer.AccessContentStream())
            using (var file = File.Create(target)) {
                // Copies in 4096-byte chunks until Read returns 0, so files of any size are
                // written without holding them in memory here.
                var buffer = new byte[4096];
                var length = stream.Read(buffer, 0, buffer.Length);
                while (length > 0) {
                    file.Write(buffer, 0, length);
                    length = stream.Read(buffer, 0, buffer.Length);
                }
            }

            return true;
        }

        /// <summary>
        /// GetNode decides whether the id is a folder; only a type of exactly "Folder" takes the
        /// folder branch, and every other result is deleted as a document.
        /// </summary>
        public override bool Delete(string id)
        {
            Logger.TraceVerbose(string.Format("FileNet.Wrapper.Delete:: \"{0}\"", id));

            if (!Prepare())
                return false;

            var node = GetNode(id);
            if (node.Type.Equals("Folder")) {
                var folder = GetFolderFromId(id);
                // Delete only marks the object; the Save that follows sends the deletion to the
                // store.
                folder.Delete();
                folder.Save(FileNetConstants.RefreshMode.REFRESH);
            } else {
                var doc = GetDocumentFromId(id);
                doc.Delete();
                doc.Save(FileNetConstants.RefreshMode.REFRESH);
            }
            return true;
        }

        #endregion

        #region Adapter retrival

        /// <summary>
        /// Tries the id as a document first and then as a folder; failures are logged, not thrown,
        /// and when both fail the returned Node has no Id.
        /// </summary>
        public override Node GetNode(string id)
        {
            Logger.TraceVerbose(string.Format("FileNet.Wrapper.GetNode:: \"{0}\"", id));

            var node = new Node();

            if (!Prepare())
                return node;

            try {
                var document = GetDocumentFromId(id);
                node.Id = id;
                node.Name = document.Name;
                // The type comes from the class hierarchy: a class that is or descends from
                // "folder" gives "Folder", from "document" gives "Document", anything else
                // "Unknown".
                if (IsAncestorOf(document.ClassDescription, "folder"))
                    node.Type = "Folder";
                else if (IsAncestorOf(document.ClassDescription, "document"))
                    node.Type = "Document";
                else
                    node.Type = "Unknown";

                return node;
            }
            catch (Exception ex) {
                Logger.TraceException(ex);
            }

            try {
                var folder = GetFolderFromId(id);
                node.Id = id;
                node.Name = folder.Name;
                if (IsAncestorOf(folder.ClassDescription, "folder"))
                    node.Type = "Folder";
                else if (IsAncestorOf(folder.ClassDescription, "document"))
                    node.Type = "Document";
                else
                    node.Type = "Unknown";

                return node;
            }
            catch (Exception ex) {
                Logger.TraceException(ex);
            }
            return node;
        }

        /// <summary>
        /// Lists the children of the folder given by GUID or path; an empty id returns a single
        /// node for the root instead of its subfolders.
        /// </summary>
        public override List<Node> GetNodes(string id)
        {
            Logger.TraceVerbose(string.Format("FileNet.Wrapper.GetNodes:: \"{0}\"", id));

            var nodes = new List<Node>();

            if (!Prepare())
                return nodes;

            Config.Debug($"GetNodes:'{_objectStore.Name}' ID: {id}");
            var root = GetFolderFromId(id);
            // GetFolderFromId maps an empty id to "/", so the synthetic root node below carries
            // the real root folder's GUID and path.
            if (!string.IsNullOrEmpty(id)) {
                var folders = root.SubFolders;
                foreach (FileNetCore.IFolder child in folders) {
                    // Subfolders whose class is marked hidden are skipped, and a null hidden flag
                    // counts as visible.
                    if (child != null && child.ClassDescription.IsHidden != null)
                        if ((bool)child.ClassDescription.IsHidden)
                            continue;
                    // The folders named "CodeModules" and "Access Roles" are left out by name,
                    // with case ignored.
                    if (child != null && "CodeModules".Equals(child.FolderName, StringComparison.InvariantCultureIgnoreCase))
                        continue;
                    if (child != null && "Access Roles".Equals(child.FolderName, StringComparison.InvariantCultureIgnoreCase))
                        continue;
                    var node = new Node();
                    Config.Debug($"GetChild:{child.FolderName}");
                    // Ids are GUID strings, which GetFolderFromId and GetDocumentFromId accept
                    // again through their GUID branch.
                    node.Id = child.Id.ToString();
                    node.Name = child.FolderName;
                    node.Path = child.PathName;
                    if (IsAncestorOf(child.ClassDescription, "folder"))
                        node.Type = "Folder";
                    else if (IsAncestorOf(child.ClassDescription, "document"))
                        node.Type = "Document";
                    else
                        node.Type = "Unknown";
                    nodes.Add(node);
                }
            }
            else {
                Node node = new Node {
                    Id = root.Id.ToString(),
                    Name = "/",
                    Path = root.PathName,
                    Type = "Folder"
                };
                nodes.Add(node);
            }
            // Documents are added after the folders, also when the root itself was requested;
            // their Path is only the document name.
            if (ShowFiles) {
                var docs = root.ContainedDocuments;
                foreach (FileNetCore.IDocument child in docs) {
                    var node = new Node();
                    Config.Debug($"GetChild:{child.Name}");
                    node.Id = child.Id.ToString();
                    node.Name = child.Name;
                    node.Path = child.Name;
                    if (IsAncestorOf(child.ClassDescription, "folder"))
                        node.Type = "Folder";
                    else if (IsAncestorOf(child.ClassDescription, "document"))
                        node.Type = "Document";
                    else
                        node.Type = "Unknown";
                    nodes.Add(node);
                }
            }

            return nodes;
        }

        /// <summary>
        /// The two ids match the object types that AddObject accepts and the class names that
        /// IsAncestorOf compares.
        /// </summary>
        public override List<ObjectType> GetObjectTypes(string id)
        {
            Logger.TraceVerbose(string.Format("FileNet.Wrapper.GetObjectTypes:: \"{0}\"", id));

            if (!Prepare())
                return new List<ObjectType>();

            return new List<ObjectType> {
                new ObjectType {Id = "folder", Name = "folder"},
                new ObjectType {Id = "document", Name = "document"},
            };
        }

        /// <summary>
        /// Lists the instantiable classes that are, or descend from, the class named by id, which
        /// falls back to the configured ObjectType.
        /// </summary>
        public override List<ObjectClass> GetObjectClasses(string id)
        {
            Logger.TraceVerbose(string.Format("FileNet.Wrapper.GetObjectClasses:: \"{0}\"", id));

            var objectClasses = new List<ObjectClass>();

            if (!Prepare())
                return objectClasses;

            id = string.IsNullOrEmpty(id) ? ObjectType : id;
            if (string.IsNullOrEmpty(id))
                throw new ICException(ErrorCode.InvalidParameterValue, "Invalid parameter", "Object type expected");
            var cds = _objectStore.ClassDescriptions;
            foreach (FileNetMeta.IClassDescription child in cds) {
                // A class is listed only when allows-instances and persistent are true and hidden
                // is false; a null in any of these flags excludes it.
                if (child.AllowsInstances != null)
                    if ((bool)child.AllowsInstances)
                        if (child.IsPersistent != null)
                            if ((bool)child.IsPersistent)
                                if (child.IsHidden != null)
                                    if (!(bool)child.IsHidden) {
                                        if (string.IsNullOrEmpty(id)) {
                                            if (IsAncestorOf(child, "folder") || IsAncestorOf(child, "document")) {
                                                ObjectClass objectClass = new ObjectClass {
                                                    Id = child.SymbolicName,
                                                    Name = child.Name
                                                };
                                                objectClasses.Add(objectClass);
                                            }
                                        }
                                        else if (IsAncestorOf(child, id)) {
                                            ObjectClass objectClass = new ObjectClass {
                                                Id = child.SymbolicName,
                                                Name = child.Name
                                            };
                                            objectClasses.Add(objectClass);
                                        }
                                    }
            }

            return objectClasses;
        }

        /// <summary>
        /// Returns the wrapper's own list when connected, so callers share it until Reset replaces
        /// it.
        /// </summary>
        public override List<Database> GetDatabases()
        {
            Logger.TraceVerbose("FileNet.Wrapper.GetDatabases::");

            return IsConnected() ? _databases : new List<Database>();
        }

        /// <summary>
        /// Lists the writable properties of a class, found by GUID or symbolic name, with id
        /// falling back to the configured ObjectClass.
        /// </summary>
        public override List<IndexField> GetIndexFields(string id)
        {
            Logger.TraceVerbose(string.Format("FileNet.Wrapper.GetIndexFields:: \"{0}\"", id));

            var fields = new List<IndexField>();

            if (!Prepare())
                return fields;

            id = string.IsNullOrEmpty(id) ? ObjectClass : id;
            if (string.IsNullOrEmpty(id))
                throw new ICException(ErrorCode.InvalidParameterValue, "Invalid parameter", "Object class expected");
            var cd = GetClassDescriptionFromId(id);
            var pds = cd.PropertyDescriptions;
            foreach (FileNetMeta.IPropertyDescription child in pds) {
                // The filter matches the one in CreateIndexCard: hidden, read-only, system-owned
                // and system-generated must all be set and false, so every listed field can be
                // written.
                if (child.IsHidden != null)
                    if (!(bool)child.IsHidden)
                        if (child.IsReadOnly != null)
                            if (!(bool)child.IsReadOnly)
                                if (child.IsSystemOwned != null)
                                    if (!(bool)child.IsSystemOwned)
                                        if (child.IsSystemGenerated != null)
                                            if (!(bool)child.IsSystemGenerated) {
                                                var field = new IndexField { Id = child.SymbolicName };
                                                // The type names are what callers receive; types not
                                                // listed here are reported as "String".
                                                switch (child.DataType) {
                                                    case FileNetConstants.TypeID.OBJECT:
                                                        // Inside a switch, continue moves to the next
                                                        // property of the enclosing loop, so object-valued
                                                        // properties are never listed.
                                                        continue;
                                                    case FileNetConstants.TypeID.LONG:
                                                        field.Type = "Integer";
                                                        break;
                                                    case FileNetConstants.TypeID.DATE:
                                                        field.Type = "DateTime";
                                                        break;
                                                    case FileNetConstants.TypeID.DOUBLE:
                                                        field.Type = "float";
                                                        break;
                                                    case FileNetConstants.TypeID.BINARY:
                                                        field.Type = "binary";
                                                        break;
                                                    case FileNetConstants.TypeID.BOOLEAN:
                                                        field.Type = "Boolean";
                                                        break;
                                                    case FileNetConstants.TypeID.GUID:
                                                        field.Type = "Guid";
                                                        break;
                                                    case FileNetConstants.TypeID.STRING:
                                                        field.Type = "String";
                                                        break;
                                                    default:
                                                        field.Type = "String";
                                                        break;
                                                }
                                                field.Name = child.DisplayName;
                                                // A null required flag counts as not required.
                                                field.Required = child.IsValueRequired != null && (bool)child.IsValueRequired;
                                                fields.Add(field);
                                            }
            }

            return fields;
        }

        /// <summary>
        /// Runs every rule of the rule set in order with the same fields and files, and returns
        /// true when at least one rule reported success.
        /// </summary>
        public override bool AddObject<T>(T ruleSetBase, Evaluator evaluator, Dictionary<string, string> fields,
            IEnumerable<string> files)
        {
            Logger.TraceVerbose("FileNet.Wrapper.AddObject::");

            var result = false;
            // The files are turned into a list once, so each document rule reads the same
            // sequence.
            IList<string> items = files as IList<string> ?? files.ToList();

            Config.RuleSet ruleSet = ruleSetBase as Config.RuleSet;
            if (ruleSet == null)
                throw new ICException(ErrorCode.SystemError, "Internal error", "Provided ruleset is incompatible");

            // A rule set starts at the store root; folder rules move the current folder, so for
            // folder rules A then B, B is created inside A.
            if (ruleSet.Context.CurrentNode == null)
                ruleSet.Context.CurrentNode = _root;

            foreach (RuleBase ruleBase in ruleSet.Rules) {
                Config.Rule rule = (Config.Rule)ruleBase;
                // Object types are compared with case ignored; a type other than folder or
                // document throws and stops the remaining rules.
                if (rule.ObjectType.Equals("folder", StringComparison.InvariantCultureIgnoreCase)) {
                    if (CreateFolder(ruleSet, rule, evaluator, fields))
                        result = true;
                }
                else if (rule.ObjectType.Equals("document", StringComparison.InvariantCultureIgnoreCase)) {
                    if (CreateObject(ruleSet, rule, evaluator, fields, items))
                        result = true;
                }
                else
                    throw new ICException(ErrorCode.UnsupportedOperation, "Invalid object type",
                        $@"Invalid object type '{rule.ObjectType}'");
            }

            // Clearing the current folder makes the next call start at the root again; it is
            // cleared only when all rules finished without an exception.
            ruleSet.Context.CurrentNode = null;
            return result;
        }

        /// <summary>
        /// Creates or reuses one folder and makes it the current folder, so later rules in the same
        /// set work inside it.
        /// </summary>
        private bool CreateFolder(Config.RuleSet ruleSet, Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields)
        {
            // A non-empty rule path replaces the current folder with the folder at that path
            // before the name is resolved.
            if (rule.Path.Length > 0)
                ruleSet.Context.CurrentNode = FileNetCore.Factory.Folder.FetchInstance(_objectStore, rule.Path, null);
            // An empty rule name falls back to the expression "name", which the evaluator resolves
            // against the fields.
            var path = rule.Name.Length > 0 ? rule.Name : "name";
            path = evaluator.Evaluate(path, fields);
            bool exists;
            FileNetCore.IFolder folder;
            // With anchor 1 the evaluated name is used as a folder ID; otherwise it is looked up
            // as a child of the current folder.
            if (rule.Anchor == 1) {
                folder = FileNetCore.Factory.Folder.GetInstance(_objectStore, "Folder", new FileNetUtil.Id(path));
                exists = (folder != null);
                // When the folder exists, every overwrite mode other than Rename throws; with
                // Rename the existing folder is reused unchanged and becomes the current folder.
                if (rule.Overwrite != ConfigBase.OverWrite.Rename && exists)
                    throw new ICException(ErrorCode.ObjectAlreadyExists, "Folder already exists", $"{path} already exists");
            }
            else {
                folder = Find(ruleSet.Context.CurrentNode, path);
                exists = (folder != null);
                if (rule.Overwrite != ConfigBase.OverWrite.Rename && exists)
                    throw new ICException(ErrorCode.ObjectAlreadyExists, "Folder already exists", $"{path} already exists");
                if (folder == null)
                    folder = FileNetCore.Factory.Folder.CreateInstance(_objectStore, rule.ObjectClass);
            }
            if (exists) {
                ruleSet.Context.CurrentNode = folder;
                return true;
            }
            // Property values are set before the parent and name, and the folder is saved once
            // with all of them.
            CreateIndexCard(rule, evaluator, fields, folder);
            folder.Parent = ruleSet.Context.CurrentNode;
            folder.FolderName = path;
            folder.Save(FileNetConstants.RefreshMode.REFRESH);
            // In transactional mode the saved folder is also added to the batch that Reset
            // commits.
            if (_transactional)
                _batch.Add(folder, null);
            ruleSet.Context.CurrentNode = folder;
            // The trace records the rule set and rule ids without a name, unlike the document
            // trace in CreateObject.
            Config.SaveTrace(ruleSet.Id, rule.Id);
            return true;
        }

        /// <summary>
        /// Creates a new document or adds a version to an existing one, with one content element
        /// per file, in the current or rule-given folder.
        /// </summary>
        private bool CreateObject(Config.RuleSet ruleSet, Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files)
        {
            if (rule.Path.Length > 0)
                ruleSet.Context.CurrentNode = FileNetCore.Factory.Folder.FetchInstance(_objectStore, rule.Path, null);
            var path = rule.Name.Length > 0 ? rule.Name : "name";
            // These variables are set to empty before the name is evaluated, so a name expression
            // that uses them gets empty text rather than values left in the evaluator from earlier
            // calls.
            evaluator.Variables["counter"] = "";
            evaluator.Variables["filename"] = "";
            IList<string> items = files as IList<string> ?? files.ToList();
            evaluator.Variables["filepath"] = "";
            evaluator.Variables["extension"] = "";
            path = evaluator.Evaluate(path, fields);
            // When the trace already holds this rule set, rule and evaluated name, nothing is done
            // and the rule counts as a success; the SaveTrace at the end records that triple.
            if (Config.FindTrace(ruleSet.Id, rule.Id, path))
                return true;
            bool exists;
            FileNetCore.IDocument document = null;

            // Names longer than 255 characters are rejected before any lookup.
            if (path.Length > 255)
                throw new ICException(ErrorCode.InvalidObjectName, "Invalid object name",
                    $"Object name too long (>255): '{path}'");

            // With anchor 1 the name is used as a document ID only when it parses as one; any
            // other name leaves the document null, so a new one is created.
            if (rule.Anchor == 1) {
                if (FileNetUtil.Id.IsId(path))
                    document = FileNetCore.Factory.Document.GetInstance(_objectStore, "Document",
                        new FileNetUtil.Id(path));
                exists = (document != null);
                if (rule.Overwrite != ConfigBase.OverWrite.Rename && exists)
                    throw new ICException(ErrorCode.ObjectAlreadyExists, "Object already exists", $"{path} already exists");
            }
            else {
                try {
                    // The lookup folder is the rule path when set, else the current folder's path;
                    // for current folder "/Invoices" and name "A1.pdf" the fetch path is
                    // "/Invoices/A1.pdf".
                    string name = (string.IsNullOrEmpty(rule.Path) && (ruleSet.Context.CurrentNode != null)) ? ruleSet.Context.CurrentNode.PathName : rule.Path;
                    // A folder given as an ID is turned into its path, because the document is
                    // fetched by folder path plus name.
                    if (FileNetUtil.Id.IsId(name)) {
                        var folder = GetFolderFromId(name);
                        if (!string.IsNullOrEmpty(folder?.PathName))
                            name = folder.PathName;
                    }
                    document = FileNetCore.Factory.Document.FetchInstance(_objectStore, $"{name}/{path}", null);
                }
                catch (Exception ex) {
                    Logger.TraceException(ex);
                }
                exists = (document != null);
                if (rule.Overwrite != ConfigBase.OverWrite.Rename && exists)
                    throw new ICException(ErrorCode.ObjectAlreadyExists, "Object already exists", $"{path} already exists");
            }

            // A new document uses the rule's class; CreateIndexCard then sets properties on the
            // new or the existing document before any check-in.
            if (!exists)
                document = FileNetCore.Factory.Document.CreateInstance(_objectStore, rule.ObjectClass);

            CreateIndexCard(rule, evaluator, fields, document);

            var contentList = FileNetCore.Factory.ContentElement.CreateList();
            foreach (var file in items) {
                var transfer = CreateContentTransfer(file);
                contentList.Add(transfer);
            }

            // An existing document gets a new version: it is checked out with the store default
            // reservation, and the reservation object receives the whole new content list.
            if (exists) {
                document.CompoundDocumentState = FileNetConstants.CompoundDocumentState.STANDARD_DOCUMENT;
                document.Checkout(FileNetConstants.ReservationType.OBJECT_STORE_DEFAULT, null, null, null);
                document.Save(FileNetConstants.RefreshMode.REFRESH);
                if (_transactional)
                    _batch.Add(document, null);

                var version = (FileNetCore.IDocument)document.Reservation;
                version.ContentElements = contentList;
                FileNetConstants.AutoClassify classify = rule.AutoClassify
                    ? FileNetConstants.AutoClassify.AUTO_CLASSIFY
                    : FileNetConstants.AutoClassify.DO_NOT_AUTO_CLASSIFY;
                // Check-in is a major version when the rule's Checkin value is above zero,
                // otherwise minor; auto-classification follows the rule's flag.
                version.Checkin(classify,
                    (rule.Checkin > 0)
                        ? FileNetConstants.CheckinType.MAJOR_VERSION
                        : FileNetConstants.CheckinType.MINOR_VERSION);
                version.Save(FileNetConstants.RefreshMode.REFRESH);

                if (_transactional)
                    _batch.Add(version, null);
            }
            else {
                // A new document is checked in and saved before it is filed into the current
                // folder under the evaluated name.
                document.ContentElements = contentList;
                FileNetConstants.AutoClassify classify = rule.AutoClassify
                    ? FileNetConstants.AutoClassify.AUTO_CLASSIFY
                    : FileNetConstants.AutoClassify.DO_NOT_AUTO_CLASSIFY;
                document.Checkin(classify,
                    (rule.Checkin > 0)
                        ? FileNetConstants.CheckinType.MAJOR_VERSION
                        : FileNetConstants.CheckinType.MINOR_VERSION);
                document.Save(FileNetConstants.RefreshMode.REFRESH);

                // Automatic unique naming gives a taken name a unique variant; an existing
                // document is not filed again and stays in its folders.
                var file = ruleSet.Context.CurrentNode.File(document, FileNetConstants.AutoUniqueName.AUTO_UNIQUE, path,
                    FileNetConstants.DefineSecurityParentage.DO_NOT_DEFINE_SECURITY_PARENTAGE);
                file.Save(FileNetConstants.RefreshMode.NO_REFRESH);

                if (_transactional)
                    _batch.Add(document, null);
            }
            Config.SaveTrace(ruleSet.Id, rule.Id, path);
            return true;
        }

        /// <summary>
        /// Copies evaluated rule field values onto the object's properties, using the property
        /// definitions of the rule's class.
        /// </summary>
        void CreateIndexCard(Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields, FileNetCore.IEngineObject objectToCreate)
        {
            // The definitions come from rule.ObjectClass, not from the class of the object passed
            // in.
            var classDefinition = FileNetCore.Factory.ClassDescription.FetchInstance(_objectStore, rule.ObjectClass, null);
            var pds = classDefinition.PropertyDescriptions;
            foreach (FileNetMeta.IPropertyDescription child in pds) {
                // Only properties that pass the same writable filter as GetIndexFields are set,
                // and object-valued ones are excluded.
                if (child.IsHidden != null)
                    if (!(bool)child.IsHidden)
                        if (child.IsReadOnly != null)
                            if (!(bool)child.IsReadOnly)
                                if (child.IsSystemOwned != null)
                                    if (!(bool)child.IsSystemOwned)
                                        if (child.IsSystemGenerated != null)
                                            if (!(bool)child.IsSystemGenerated)
                                                if (child.DataType != FileNetConstants.TypeID.OBJECT)
                                                    foreach (var ruleField in rule.Fields)
                                                        if (ruleField.Label.Equals(child.SymbolicName)) {
                                                            string value;
                                                            try {
                                                                value = evaluator.Evaluate(ruleField.Value, fields);
                                                            }
                                                            catch (Exception e) {
                                                                Config.Warn(ErrorCode.InvalidExpression,
                                                                    $@"Invalid expression '{ruleField.Value}'", e);
                                                                value = null;
                                                            }
                                                            if (value != null) {
                                                                // Values for multi-valued properties are split on
                                                                // ';', so "1;2;3" for an integer property becomes a
                                                                // list of the three numbers 1, 2 and 3.
                                                                if (child.Cardinality != FileNetConstants.Cardinality.SINGLE) {
                                                                    var values = value.Split(';');
                                                                    switch (child.DataType) {
                                                                        case FileNetConstants.TypeID.OBJECT:
                                                                            break;
                                                                        case FileNetConstants.TypeID.LONG:
                                                                            var integerlist = FileNetCore.Factory.Integer32List
                                                                                .CreateList();
                                                                            foreach (var v in values)
                                                                                integerlist.Add(Convert.ToInt32(v));
                                                                            objectToCreate.Properties[ruleField.Label] = integerlist;
                                                                            break;
                                                                        case FileNetConstants.TypeID.DATE:
                                                                            var datetimelist = FileNetCore.Factory.DateTimeList
                                                                                .CreateList();
                                                                            foreach (var v in values)
                                                                                datetimelist.Add(Tools.CreateDateTime(v));
                                                                            objectToCreate.Properties[ruleField.Label] = datetimelist;
                                                                            break;
                                                                        case FileNetConstants.TypeID.DOUBLE:
                                                                            var float64list = FileNetCore.Factory.Float64List
                                                                                .CreateList();
                                                                            foreach (var v in values)
                                                                                float64list.Add(Tools.CreateFloat(v, NumberStyles.Currency));
                                                                            objectToCreate.Properties[ruleField.Label] = float64list;
                                                                            break;
                                                                        case FileNetConstants.TypeID.BOOLEAN:
                                                                            var booleanlist = FileNetCore.Factory.BooleanList
                                                                                .CreateList();
                                                                            foreach (var v in values)
                                                                                booleanlist.Add(Tools.CreateLogical(v));
                                                                            objectToCreate.Properties[ruleField.Label] = booleanlist;
                                                                            break;
                                                                        case FileNetConstants.TypeID.GUID:
                                                                            var guidlist = FileNetCore.Factory.IdList.CreateList();
                                                                            foreach (var v in values)
                                                                                guidlist.Add(Tools.CreateGuid(v));
                                                                            objectToCreate.Properties[ruleField.Label] = guidlist;
                                                                            break;
                                                                        // Binary properties get the text values as strings,
                                                                        // the same as string properties.
                                                                        case FileNetConstants.TypeID.BINARY:
                                                                        case FileNetConstants.TypeID.STRING:
                                                                            var stringlist = FileNetCore.Factory.StringList.CreateList();
                                                                            foreach (var v in values)
                                                                                stringlist.Add(v);
                                                                            objectToCreate.Properties[ruleField.Label] = stringlist;
                                                                            break;
                                                                        default:
                                                                            var defaultlist = FileNetCore.Factory.StringList.CreateList();
                                                                            foreach (var v in values)
                                                                                defaultlist.Add(v);
                                                                            objectToCreate.Properties[ruleField.Label] = defaultlist;
                                                                            break;
                                                                    }
                                                                }
                                                                else
                                                                    switch (child.DataType) {
                                                                        case FileNetConstants.TypeID.OBJECT:
                                                                            break;
                                                                        case FileNetConstants.TypeID.LONG:
                                                                            // Single values are converted once; Convert.ToInt32
                                                                            // throws on text that is not a number, as in the
                                                                            // list case.
                                                                            objectToCreate.Properties[ruleField.Label] = Convert.ToInt32(value);
                                                                            break;
                                                                        case FileNetConstants.TypeID.DATE:
                                                                            objectToCreate.Properties[ruleField.Label] = Tools.CreateDateTime(value);
                                                                            break;
                                                                        case FileNetConstants.TypeID.DOUBLE:
                                                                            objectToCreate.Properties[ruleField.Label] =
                                                                                Tools.CreateDouble(value, NumberStyles.Currency);
                                                                            break;
                                                                        case FileNetConstants.TypeID.BOOLEAN:
                                                                            objectToCreate.Properties[ruleField.Label] = Tools.CreateLogical(value);
                                                                            break;
                                                                        case FileNetConstants.TypeID.GUID:
                                                                            objectToCreate.Properties[ruleField.Label] =
                                                                                new FileNetUtil.Id(Tools.CreateGuid(value));
                                                                            break;
                                                                        case FileNetConstants.TypeID.BINARY:
                                                                        case FileNetConstants.TypeID.STRING:
                                                                            objectToCreate.Properties[ruleField.Label] = value;
                                                                            break;
                                                                        default:
                                                                            objectToCreate.Properties[ruleField.Label] = value;
                                                                            break;
                                                                    }
                                                                break;
                                                            }
                                                        }
            }
        }

        /// <summary>
        /// Builds a content element from a local file; the whole file is read into memory before it
        /// is attached.
        /// </summary>
        private FileNetCore.IContentTransfer CreateContentTransfer(string fileName)
        {
            FileInfo info = new FileInfo(fileName);
            var transfer = FileNetCore.Factory.ContentTransfer.CreateInstance();
            Stream stream = new MemoryStream(Tools.ReadContentFromFile(fileName));
            transfer.SetCaptureSource(stream);
            // The retrieval name is the file name without its folder, and the MIME type comes from
            // the lowercased extension, so "C:\in\Scan.PDF" gives name "Scan.PDF" and extension
            // ".pdf".
            transfer.RetrievalName = info.Name;
            transfer.ContentType = Tools.GetMimeTypeFromFileExtension(Path.GetExtension(fileName).ToLower());
            return transfer;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns true when the class itself or any superclass has the given symbolic name, with
        /// case ignored; the recursion ends with false past the top class.
        /// </summary>
        private static bool IsAncestorOf(FileNetMeta.IClassDescription cd, string name)
        {
            if (cd == null)
                return false;

            return name.Equals(cd.SymbolicName, StringComparison.OrdinalIgnoreCase) || IsAncestorOf(cd.SuperclassDescription, name);
        }

        /// <summary>
        /// Looks for a child folder by appending the name to the parent's path; a failed fetch is
        /// logged and returns null, which callers treat as not existing.
        /// </summary>
        private FileNetCore.IFolder Find(FileNetCore.IFolder root, string name)
        {
            try {
                var folder = FileNetCore.Factory.Folder.FetchInstance(_objectStore, $"{root.PathName}/{name}", null);
                return folder;
            }
            catch (Exception ex) {
                Logger.TraceException(ex);
            }
            return null;
        }

        /// <summary>
        /// Resolves a folder from a GUID string or from a path; an empty id means "/", and a
        /// missing leading slash is added, so "Invoices/North" becomes "/Invoices/North".
        /// </summary>
        private FileNetCore.IFolder GetFolderFromId(string id)
        {
            FileNetCore.IFolder folder;
            if (Tools.IsGuid(id))
                folder = FileNetCore.Factory.Folder.FetchInstance(_objectStore, new FileNetUtil.Id(new Guid(id)), null);
            else {
                if (string.IsNullOrEmpty(id))
                    id = "/";
                if (!id.StartsWith("/"))
                    id = $"/{id}";
                folder = FileNetCore.Factory.Folder.FetchInstance(_objectStore, id, null);
            }
            // A null result throws a plain Exception, which GetNode catches and logs.
            if (folder == null)
                throw new Exception($"No folder found with id {id}");
            return folder;
        }

        /// <summary>
        /// Resolves a document by GUID or by path, with the same path rules as GetFolderFromId.
        /// </summary>
        private FileNetCore.IDocument GetDocumentFromId(string id)
        {
            FileNetCore.IDocument document;
            if (Tools.IsGuid(id))
                document = FileNetCore.Factory.Document.FetchInstance(_objectStore, new FileNetUtil.Id(new Guid(id)), null);
            else {
                if (string.IsNullOrEmpty(id))
                    id = "/";
                if (!id.StartsWith("/"))
                    id = $"/{id}";
                document = FileNetCore.Factory.Document.FetchInstance(_objectStore, id, null);
            }
            if (document == null)
                throw new Exception($"No document not found with id {id}");
            return document;
        }

        /// <summary>
        /// Resolves a class description by GUID or by symbolic name; unlike the folder and document
        /// lookups, a name is not changed into a path.
        /// </summary>
        private FileNetMeta.IClassDescription GetClassDescriptionFromId(string id)
        {
            var cd = Tools.IsGuid(id)
                ? FileNetCore.Factory.ClassDescription.FetchInstance(_objectStore, new FileNetUtil.Id(new Guid(id)), null)
                : FileNetCore.Factory.ClassDescription.FetchInstance(_objectStore, id, null);

            if (cd == null)
                throw new Exception($"No class description found for id {id}");

            return cd;
        }

        #endregion
    }
}
