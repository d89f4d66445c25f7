// Stand-in for the TorroVan document-management server (its REST API under <server>/api/rest),
// which cannot be had here. It answers, on 127.0.0.1, the routes TorroVan.API / TorroVan.SDK use
// for: log-in with a session cookie, database load, current user, office integration
// configuration, object types, index models, document creation (multipart or large file
// upload), document load and download, search (field filters and full text), and subtask
// creation and subtask lock state (the lock flag sent is kept per task). It keeps what
// it is sent in memory; the databases, users, object types and index models are given by the
// code starting it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorroVanServer
{
    public class TorroVanServer : IDisposable
    {
        private const string SessionCookie = "TVSESSION";
        private const string RestPrefix = "/api/rest";

        private readonly object sync = new object();
        private readonly Dictionary<string, DatabaseState> databases = new Dictionary<string, DatabaseState>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, SessionState> sessions = new Dictionary<string, SessionState>();
        private readonly Dictionary<string, UploadState> uploads = new Dictionary<string, UploadState>();
        private TcpListener listener;
        private Thread loop;
        private int nextId;

        /// <summary>
        /// Address of the server, with a slash at the end (what a client is given as server).
        /// </summary>
        public string BaseUrl { get; private set; }

        private class DatabaseState
        {
            public string Code;
            public List<string> Languages = new List<string>();
            public Dictionary<string, UserState> Users = new Dictionary<string, UserState>(StringComparer.OrdinalIgnoreCase);
            public Dictionary<string, JObject> IndexModels = new Dictionary<string, JObject>();
            public Dictionary<string, JObject> ObjectTypes = new Dictionary<string, JObject>();
            public JObject OfficeIntegration;
            public List<ObjectState> Objects = new List<ObjectState>();
            public Dictionary<string, string> TaskLocks = new Dictionary<string, string>();
        }

        private class UserState
        {
            public string Login;
            public string Password;
            public string LicenseType;
        }

        private class SessionState
        {
            public string Database;
            public string Login;
        }

        private class UploadState
        {
            public long? Length;
            public MemoryStream Content = new MemoryStream();
            public string OriginalFileName;
            public string ContentType;
        }

        private class ObjectState
        {
            public string Code;
            public JObject Info;
            public List<VersionState> Versions = new List<VersionState>();
        }

        private class VersionState
        {
            public string Code;
            public string FileName;
            public string MimeType;
            public byte[] Content;
        }

        private class ServerError : Exception
        {
            public readonly int Status;
            public readonly string Nature;

            public ServerError(int status, string nature, string message) : base(message)
            {
                this.Status = status;
                this.Nature = nature;
            }
        }

        #region Content given by the caller

        public void AddDatabase(string code, params string[] languages)
        {
            lock (sync) {
                var db = new DatabaseState { Code = code };
                db.Languages.AddRange(languages);
                db.OfficeIntegration = new JObject { ["reservation"] = "A", ["release"] = "A", ["version"] = "A", ["attachment"] = "A", ["format"] = "A", ["attachmentIndex"] = "A" };
                databases[code] = db;
            }
        }

        public void AddUser(string database, string login, string password, string licenseType)
        {
            lock (sync) {
                databases[database].Users[login] = new UserState { Login = login, Password = password, LicenseType = licenseType };
            }
        }

        /// <summary>
        /// An index model of one group holding text fields.
        /// </summary>
        public void AddIndexModel(string database, string code, string groupCode, params string[] fieldCodes)
        {
            var fields = new JArray(fieldCodes.Select(f => new JObject { ["code"] = Code(f), ["labels"] = new JArray(), ["type"] = "string" }));
            var model = new JObject {
                ["code"] = Code(code),
                ["groups"] = new JArray(new JObject { ["code"] = Code(groupCode), ["fields"] = fields })
            };
            lock (sync) {
                databases[database].IndexModels[code] = model;
            }
        }

        public void AddObjectType(string database, string code, string indexModel)
        {
            var type = new JObject {
                ["code"] = Code(code),
                ["labels"] = new JArray(),
                ["indexModel"] = Code(indexModel),
                ["isRoot"] = true
            };
            lock (sync) {
                databases[database].ObjectTypes[code] = type;
            }
        }

        /// <summary>
        /// The lock flag last sent for the task ("true" or "false"), or null when none was sent.
        /// </summary>
        public string TaskLock(string database, string task)
        {
            lock (sync) {
                string flag;
                return databases[database].TaskLocks.TryGetValue(task, out flag) ? flag : null;
            }
        }

        #endregion

        #region Listener

        /// <summary>
        /// One HTTP request as read from the connection.
        /// </summary>
        private class Request
        {
            public string HttpMethod;
            public string Path;
            public string Query;
            public System.Collections.Specialized.NameValueCollection Headers = new System.Collections.Specialized.NameValueCollection(StringComparer.OrdinalIgnoreCase);
            public byte[] Body = new byte[0];

            public string ContentType { get { return Headers["Content-Type"]; } }

            public Stream InputStream { get { return new MemoryStream(Body); } }

            public string GetCookie(string name)
            {
                string header = Headers["Cookie"];
                if (header == null) {
                    return null;
                }
                foreach (string pair in header.Split(';')) {
                    string[] kv = pair.Trim().Split(new[] { '=' }, 2);
                    if (kv.Length == 2 && kv[0] == name) {
                        return kv[1];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The answer to a request, written once the request is handled.
        /// </summary>
        private class Response
        {
            public int StatusCode = 200;
            public string ContentType;
            public List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();
            public byte[] Body = new byte[0];
        }

        private class Exchange
        {
            public Request Request = new Request();
            public Response Response = new Response();
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.BaseUrl = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            loop = new Thread(Listen) { IsBackground = true, Name = "TorroVanServer" };
            loop.Start();
        }

        private void Listen()
        {
            while (true) {
                TcpClient client;
                try {
                    client = listener.AcceptTcpClient();
                } catch (Exception) {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        public void Dispose()
        {
            if (listener != null) {
                listener.Stop();
                listener = null;
            }
        }

        /// <summary>
        /// Answers the requests of the connection in turn, until the client closes it or asks for
        /// it to be closed: the client keeps its connections open between requests and reuses them.
        /// </summary>
        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream()) {
                try {
                    string first;
                    while ((first = ReadLine(stream)).Length > 0 && !ServeOne(stream, first)) {
                    }
                } catch (IOException) {
                    // The client went away in the middle of an exchange.
                }
            }
        }

        /// <summary>
        /// Reads the rest of one request, answers it and tells whether the connection is to be closed.
        /// </summary>
        private bool ServeOne(NetworkStream stream, string first)
        {
            var exchange = new Exchange();
            Request request = exchange.Request;
            string[] line = first.Split(' ');
            request.HttpMethod = line[0];
            request.Path = line[1].Split('?')[0];
            request.Query = line[1].Contains("?") ? line[1].Substring(line[1].IndexOf('?') + 1) : "";
            string header;
            while ((header = ReadLine(stream)).Length > 0) {
                int colon = header.IndexOf(':');
                request.Headers.Add(header.Substring(0, colon).Trim(), header.Substring(colon + 1).Trim());
            }
            // The interim 100 Continue goes out before any route or session check, so the body of
            // a request that will be refused is still read in full.
            if (string.Equals(request.Headers["Expect"], "100-continue", StringComparison.OrdinalIgnoreCase)) {
                byte[] goOn = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                stream.Write(goOn, 0, goOn.Length);
            }
            var body = new MemoryStream();
            if (string.Equals(request.Headers["Transfer-Encoding"], "chunked", StringComparison.OrdinalIgnoreCase)) {
                int size;
                while ((size = Convert.ToInt32(ReadLine(stream).Split(';')[0], 16)) > 0) {
                    Copy(stream, body, size);
                    ReadLine(stream);
                }
                // Only the empty line after the last chunk is read: trailer fields, which HTTP
                // allows after it, are not expected, and any sent would be taken as the start of
                // the next request.
                ReadLine(stream);
            } else if (request.Headers["Content-Length"] != null) {
                Copy(stream, body, long.Parse(request.Headers["Content-Length"]));
            }
            request.Body = body.ToArray();

            Handle(exchange);

            Response response = exchange.Response;
            var head = new StringBuilder();
            // The reason phrase is the HttpStatusCode name, so 204 goes out as NoContent and 404
            // as NotFound instead of the usual No Content and Not Found. Clients go by the number.
            head.Append("HTTP/1.1 ").Append(response.StatusCode).Append(' ').Append(((HttpStatusCode)response.StatusCode).ToString()).Append("\r\n");
            if (response.ContentType != null) {
                head.Append("Content-Type: ").Append(response.ContentType).Append("\r\n");
            }
            foreach (var h in response.Headers) {
                head.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
            }
            head.Append("Content-Length: ").Append(response.Body.Length).Append("\r\n");
            // The connection stays open unless the client sends exactly Connection: close. An
            // HTTP/1.0 request is kept open too, although HTTP/1.0 closes by default unless
            // keep-alive is asked for.
            bool close = string.Equals(request.Headers["Connection"], "close", StringComparison.OrdinalIgnoreCase);
            head.Append(close ? "Connection: close\r\n\r\n" : "Connection: keep-alive\r\n\r\n");
            byte[] headBytes = Encoding.UTF8.GetBytes(head.ToString());
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(response.Body, 0, response.Body.Length);
            stream.Flush();
            return close;
        }

        private static string ReadLine(Stream stream)
        {
            var bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n') {
                if (b != '\r') {
                    bytes.Add((byte)b);
                }
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        private static void Copy(Stream input, Stream output, long count)
        {
            byte[] buffer = new byte[8192];
            while (count > 0) {
                int n = input.Read(buffer, 0, (int)Math.Min(buffer.Length, count));
                if (n <= 0) {
                    throw new IOException("Connection closed in the middle of a request body");
                }
                output.Write(buffer, 0, n);
                count -= n;
            }
        }

        private void Handle(Exchange context)
        {
            try {
                Dispatch(context);
            } catch (ServerError e) {
                WriteJson(context.Response, e.Status, new JObject { ["nature"] = e.Nature, ["message"] = e.Message, ["details"] = "" });
            } catch (JsonException e) {
                WriteJson(context.Response, 400, new JObject { ["nature"] = "USER", ["message"] = "Invalid message: " + e.Message, ["details"] = "" });
            } catch (Exception e) {
                WriteJson(context.Response, 500, new JObject { ["nature"] = "SYSTEM", ["message"] = e.Message, ["details"] = e.ToString() });
            }
        }

        #endregion

        #region Routes

        private static readonly Regex DatabaseRoute = new Regex(@"^/database/code\(([^)/]*)\)(/.*)?$");

        private void Dispatch(Exchange context)
        {
            Request request = context.Request;
            string path = request.Path;
            if (!path.StartsWith(RestPrefix)) {
                throw new ServerError(404, "USER", "No such route: " + path);
            }
            path = path.Substring(RestPrefix.Length);
            string method = request.HttpMethod;

            if (method == "POST" && path == "/server/loginwithfullcredentials") {
                Login(context);
                return;
            }
            if (method == "POST" && path == "/largeupload") {
                CreateUpload(context);
                return;
            }
            if (method == "PATCH" && path.StartsWith("/largeupload/")) {
                AppendUpload(context, path.Substring("/largeupload/".Length));
                return;
            }

            SessionState session = GetSession(request);
            if (method == "POST" && path == "/server/logout") {
                lock (sync) {
                    sessions.Remove(request.GetCookie(SessionCookie));
                }
                WriteEmpty(context.Response, 204);
                return;
            }
            Match m = DatabaseRoute.Match(path);
            if (!m.Success) {
                throw new ServerError(404, "USER", "No such route: " + path);
            }
            string dbCode = Uri.UnescapeDataString(m.Groups[1].Value);
            string rest = m.Groups[2].Success ? m.Groups[2].Value : "";
            DatabaseState db;
            lock (sync) {
                if (!databases.TryGetValue(dbCode, out db)) {
                    throw new ServerError(404, "USER", "Unknown database " + dbCode);
                }
            }
            if (!string.Equals(session.Database, db.Code, StringComparison.OrdinalIgnoreCase)) {
                throw new ServerError(403, "SECURITY", "The session is not opened on database " + dbCode);
            }
            lock (sync) {
                DispatchDatabase(context, method, rest, db, session);
            }
        }

        private static readonly Regex CodeRoute = new Regex(@"^/(\w+)/code\(([^)/]*)\)(/.*)?$");

        private void DispatchDatabase(Exchange context, string method, string rest, DatabaseState db, SessionState session)
        {
            Response response = context.Response;
            if (rest == "" && method == "GET") {
                var languages = new JArray(db.Languages.Select((l, i) => new JObject { ["language"] = l, ["required"] = i == 0 }));
                WriteJson(response, 200, new JObject { ["code"] = Code(db.Code), ["languages"] = languages });
                return;
            }
            if (rest == "/user/current" && method == "GET") {
                UserState user = db.Users[session.Login];
                WriteJson(response, 200, new JObject { ["code"] = Code(user.Login), ["licenseType"] = user.LicenseType, ["data"] = new JObject { ["labels"] = new JArray() } });
                return;
            }
            if (rest == "/configuration/loadofficeintegrationconfiguration" && method == "GET") {
                WriteJson(response, 200, db.OfficeIntegration);
                return;
            }
            if (rest == "/configuration/saveofficeintegrationconfiguration" && method == "PUT") {
                db.OfficeIntegration = JObject.Parse(ReadText(context.Request));
                WriteEmpty(response, 204);
                return;
            }
            if (rest == "/indexmodel" && method == "GET") {
                WriteJson(response, 200, new JArray(db.IndexModels.Values));
                return;
            }
            if (rest == "/dcobjecttype" && method == "GET") {
                WriteJson(response, 200, new JArray(db.ObjectTypes.Values));
                return;
            }
            if (rest == "/dcobject" && method == "POST") {
                ObjectState created = CreateObject(context.Request, db, session);
                WriteJson(response, 200, Code(created.Code));
                return;
            }
            Match search = Regex.Match(rest, @"^/dcobject/search/format\((\w+)\)$");
            if (search.Success && method == "POST") {
                WriteJson(response, 200, Search(db, JObject.Parse(ReadText(context.Request)), search.Groups[1].Value));
                return;
            }
            Match subtask = Regex.Match(rest, @"^/activetask/code\(([^)/]*)\)/(createsubtask|updatesubstasklockstate)$");
            if (subtask.Success && method == "POST") {
                // The parent task is locked on creation; the subtask named in the body on update.
                bool create = subtask.Groups[2].Value == "createsubtask";
                string task = create ? Uri.UnescapeDataString(subtask.Groups[1].Value) : (string)JObject.Parse(ReadText(context.Request))["code"];
                string flag = context.Request.Query.Split('&').FirstOrDefault(q => q.StartsWith((create ? "lockParent" : "lockState") + "="));
                db.TaskLocks[task] = flag?.Substring(flag.IndexOf('=') + 1);
                WriteEmpty(response, 204);
                return;
            }
            Match m = CodeRoute.Match(rest);
            if (m.Success && method == "GET") {
                string code = Uri.UnescapeDataString(m.Groups[2].Value);
                string tail = m.Groups[3].Success ? m.Groups[3].Value : "";
                switch (m.Groups[1].Value) {
                    case "indexmodel":
                        if (tail == "") {
                            WriteJson(response, 200, Find(db.IndexModels, code, "index model"));
                            return;
                        }
                        break;
                    case "dcobjecttype":
                        if (tail == "") {
                            WriteJson(response, 200, Find(db.ObjectTypes, code, "object type"));
                            return;
                        }
                        break;
                    case "dcobject":
                        ObjectState obj = db.Objects.FirstOrDefault(o => o.Code == code);
                        if (obj == null) {
                            throw new ServerError(404, "USER", "Unknown object " + code);
                        }
                        if (tail == "") {
                            WriteJson(response, 200, obj.Info);
                            return;
                        }
                        Match version = Regex.Match(tail, @"^/version/code\(([^)/]*)\)(/download)?$");
                        if (version.Success) {
                            string versionCode = Uri.UnescapeDataString(version.Groups[1].Value);
                            VersionState v = obj.Versions.FirstOrDefault(x => x.Code == versionCode);
                            if (v == null) {
                                throw new ServerError(404, "USER", "Unknown version " + versionCode + " of object " + code);
                            }
                            if (version.Groups[2].Success) {
                                WriteFile(response, v);
                            } else {
                                WriteJson(response, 200, VersionInfo(v));
                            }
                            return;
                        }
                        break;
                }
            }
            throw new ServerError(404, "USER", "No such route: " + method + " " + rest);
        }

        private static JObject Find(Dictionary<string, JObject> items, string code, string what)
        {
            JObject item;
            if (!items.TryGetValue(code, out item)) {
                throw new ServerError(404, "USER", "Unknown " + what + " " + code);
            }
            return item;
        }

        #endregion

        #region Log-in

        private void Login(Exchange context)
        {
            JObject login = JObject.Parse(ReadText(context.Request));
            string dbCode = (string)login.SelectToken("database.code");
            string userCode = (string)login.SelectToken("user.code");
            string password = (string)login["password"];
            lock (sync) {
                DatabaseState db;
                UserState user;
                if (dbCode == null || !databases.TryGetValue(dbCode, out db)) {
                    throw new ServerError(401, "USER", "Unknown database " + dbCode);
                }
                if (userCode == null || !db.Users.TryGetValue(userCode, out user) || user.Password != password) {
                    throw new ServerError(401, "USER", "Invalid login or password");
                }
                string id = Guid.NewGuid().ToString("N");
                sessions[id] = new SessionState { Database = db.Code, Login = user.Login };
                context.Response.Headers.Add(new KeyValuePair<string, string>("Set-Cookie", SessionCookie + "=" + id + "; Path=/"));
            }
            WriteEmpty(context.Response, 204);
        }

        private SessionState GetSession(Request request)
        {
            string cookie = request.GetCookie(SessionCookie);
            lock (sync) {
                SessionState session;
                if (cookie == null || !sessions.TryGetValue(cookie, out session)) {
                    throw new ServerError(401, "SECURITY", "No session: log in first");
                }
                return session;
            }
        }

        #endregion

        #region Large file upload

        /// <summary>
        /// Upload-Length, Upload-Metadata and Upload-Offset are the headers of the tus resumable
        /// upload protocol. Unlike a tus server, this one neither checks nor sends Tus-Resumable
        /// and offers no HEAD route to ask for the current offset.
        /// </summary>
        private void CreateUpload(Exchange context)
        {
            Request request = context.Request;
            var upload = new UploadState();
            string length = request.Headers["Upload-Length"];
            if (length != null) {
                upload.Length = long.Parse(length);
            }
            string metadata = request.Headers["Upload-Metadata"];
            if (!string.IsNullOrEmpty(metadata)) {
                foreach (string pair in metadata.Split(',')) {
                    string[] kv = pair.Trim().Split(' ');
                    string value = kv.Length > 1 ? Encoding.UTF8.GetString(Convert.FromBase64String(kv[1])) : null;
                    if (kv[0] == "OriginalFileName") upload.OriginalFileName = value;
                    if (kv[0] == "ContentType") upload.ContentType = value;
                }
            }
            string id;
            lock (sync) {
                id = "U" + (++nextId);
                uploads[id] = upload;
            }
            context.Response.Headers.Add(new KeyValuePair<string, string>("Location", RestPrefix + "/largeupload/" + id));
            WriteEmpty(context.Response, 201);
        }

        private void AppendUpload(Exchange context, string id)
        {
            UploadState upload;
            lock (sync) {
                if (!uploads.TryGetValue(id, out upload)) {
                    throw new ServerError(404, "USER", "Unknown upload " + id);
                }
            }
            // Unlike a tus server, this one does not require the PATCH body to be typed
            // application/offset+octet-stream: any body is appended as it is.
            long offset = long.Parse(context.Request.Headers["Upload-Offset"]);
            lock (upload) {
                if (offset != upload.Content.Length) {
                    throw new ServerError(409, "USER", "Upload offset " + offset + " does not match " + upload.Content.Length);
                }
                context.Request.InputStream.CopyTo(upload.Content);
                if (upload.Length.HasValue && upload.Content.Length > upload.Length.Value) {
                    throw new ServerError(400, "USER", "More data than the announced upload length");
                }
                context.Response.Headers.Add(new KeyValuePair<string, string>("Upload-Offset", upload.Content.Length.ToString()));
            }
            WriteEmpty(context.Response, 204);
        }

        #endregion

        #region Objects

        private ObjectState CreateObject(Request request, DatabaseState db, SessionState session)
        {
            JObject message;
            Dictionary<string, Part> parts = null;
            if (request.ContentType != null && request.ContentType.StartsWith("multipart/form-data")) {
                parts = ReadMultipart(request);
                Part json;
                if (!parts.TryGetValue("message", out json)) {
                    throw new ServerError(400, "USER", "No message part");
                }
                message = JObject.Parse(Encoding.UTF8.GetString(json.Content));
            } else {
                message = JObject.Parse(ReadText(request));
            }

            string typeCode = (string)message.SelectToken("properties.objectType.code");
            JObject type = Find(db.ObjectTypes, typeCode ?? "", "object type");
            JObject model = Find(db.IndexModels, (string)type.SelectToken("indexModel.code"), "index model");
            var known = new HashSet<string>(model.SelectTokens("groups[*].fields[*].code.code").Select(t => (string)t));
            foreach (JToken field in message.SelectTokens("indexCard.groups[*].fields[*]")) {
                string fieldCode = (string)field.SelectToken("code.code");
                if (!known.Contains(fieldCode)) {
                    throw new ServerError(400, "USER", "Field " + fieldCode + " is not in index model " + (string)model.SelectToken("code.code"));
                }
            }

            var obj = new ObjectState { Code = "DCO" + (++nextId).ToString("D6") };
            JObject content = message["binaryContent"] as JObject;
            if (content != null) {
                obj.Versions.Add(ReadVersion(content, parts, "V1"));
            }
            string now = DateTime.UtcNow.ToString("o");
            JObject info = (JObject)message.DeepClone();
            info.Remove("binaryContent");
            info["code"] = Code(obj.Code);
            info["createDate"] = now;
            info["creationUser"] = Code(session.Login);
            info["lastUpdateDate"] = now;
            info["lastUpdateUser"] = Code(session.Login);
            info["versions"] = new JArray(obj.Versions.Select(VersionInfo));
            obj.Info = info;
            db.Objects.Add(obj);
            return obj;
        }

        /// <summary>
        /// The file of a version: a multipart part or a large upload named by dataAsRawBinary.
        /// </summary>
        private VersionState ReadVersion(JObject content, Dictionary<string, Part> parts, string code)
        {
            string reference = (string)content.SelectToken("data.dataAsRawBinary");
            if (reference == null) {
                throw new ServerError(400, "USER", "The version has no file");
            }
            var version = new VersionState { Code = code };
            Part part;
            UploadState upload;
            if (parts != null && parts.TryGetValue(reference, out part)) {
                version.Content = part.Content;
                version.FileName = part.FileName;
                version.MimeType = part.ContentType;
            } else if (uploads.TryGetValue(reference, out upload)) {
                if (upload.Length.HasValue && upload.Length.Value != upload.Content.Length) {
                    throw new ServerError(400, "USER", "Upload " + reference + " is not complete");
                }
                version.Content = upload.Content.ToArray();
                version.FileName = upload.OriginalFileName;
                version.MimeType = upload.ContentType;
                uploads.Remove(reference);
            } else {
                throw new ServerError(400, "USER", "No file named " + reference);
            }
            version.FileName = (string)content.SelectToken("data.baseInfo.originalFileName") ?? version.FileName ?? "file";
            version.MimeType = (string)content.SelectToken("data.baseInfo.mimeType") ?? version.MimeType ?? "application/octet-stream";
            return version;
        }

        private static JObject VersionInfo(VersionState v)
        {
            return new JObject {
                ["code"] = Code(v.Code),
                ["versionNumber"] = v.Code.Substring(1),
                ["binaryInfo"] = new JObject {
                    ["baseInfo"] = new JObject { ["originalFileName"] = v.FileName, ["mimeType"] = v.MimeType },
                    ["storageInfo"] = new JObject { ["size"] = v.Content.LongLength }
                }
            };
        }

        #endregion

        #region Search

        private JObject Search(DatabaseState db, JObject criteria, string format)
        {
            JObject filter = criteria["filter"] as JObject;
            var matches = new List<KeyValuePair<ObjectState, int>>();
            foreach (ObjectState obj in db.Objects) {
                int rank = 0;
                if (filter == null || Matches(obj, filter, ref rank)) {
                    matches.Add(new KeyValuePair<ObjectState, int>(obj, rank));
                }
            }
            JToken sort = criteria["sortOptions"];
            if (sort != null && sort.Any(s => (string)s.SelectToken("field.code") == "$fulltextRanking")) {
                matches = matches.OrderByDescending(p => p.Value).ToList();
            }
            int total = matches.Count;
            IEnumerable<KeyValuePair<ObjectState, int>> page = matches;
            JToken paging = criteria["paging"];
            if (paging != null && paging.Type == JTokenType.Object) {
                page = page.Skip((int?)paging["offset"] ?? 0);
                int size = (int?)paging["size"] ?? 0;
                if (size > 0) {
                    page = page.Take(size);
                }
            }
            string countMode = (string)criteria.SelectToken("counting.countMode");
            int count = total;
            if (countMode == "NONE") count = 0;
            if (countMode == "LIMITED") count = Math.Min(total, (int?)criteria.SelectToken("counting.countLimit") ?? total);
            JArray results = format == "id"
                ? new JArray(page.Select(p => Code(p.Key.Code)))
                : new JArray(page.Select(p => p.Key.Info));
            return new JObject { ["size"] = count, ["results"] = results };
        }

        private bool Matches(ObjectState obj, JObject filter, ref int rank)
        {
            string kind = (string)filter["sdstype"];
            switch (kind) {
                case "MDCObjectSearchFilterGroup":
                case "MDCObjectSearchFilterOnObjectType": {
                    bool or = (string)filter["operator"] == "OR";
                    bool result = !or;
                    foreach (JObject sub in filter["filters"] ?? new JArray()) {
                        bool m = Matches(obj, sub, ref rank);
                        result = or ? (result || m) : (result && m);
                    }
                    return result;
                }
                case "MDCObjectSearchFilterOnField":
                    return MatchesField(obj, filter);
                case "MDCObjectSearchFilterOnTextContent":
                    return MatchesText(obj, (string)filter["rawQueryString"], ref rank);
                default:
                    throw new ServerError(400, "USER", "Unsupported filter " + kind);
            }
        }

        private static IEnumerable<string> FieldValues(ObjectState obj, string field)
        {
            switch (field) {
                case "$id":
                    return new[] { obj.Code };
                case "$objectType.code":
                case "$type":
                    return new[] { (string)obj.Info.SelectToken("properties.objectType.code") };
                case "$description":
                    return obj.Info.SelectTokens("properties.labels[*].value").Select(t => (string)t);
                default:
                    return obj.Info.SelectTokens("indexCard.groups[*].fields[*]")
                        .Where(f => (string)f.SelectToken("code.code") == field)
                        .Select(f => (string)f["value"]);
            }
        }

        private static int Compare(string a, string b)
        {
            decimal x, y;
            if (decimal.TryParse(a, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out x)
                && decimal.TryParse(b, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out y)) {
                return x.CompareTo(y);
            }
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static bool MatchesField(ObjectState obj, JObject filter)
        {
            string field = (string)filter.SelectToken("field.code");
            string op = (string)filter["operator"] ?? "EQUALS";
            List<string> wanted = (filter["values"] ?? new JArray()).Select(t => (string)t).ToList();
            List<string> values = FieldValues(obj, field).Where(v => v != null).ToList();
            switch (op) {
                case "EQUALS":
                case "IN_LIST":
                case "AT_LEAST_ONE_IN_LIST":
                    return values.Any(v => wanted.Any(w => Compare(v, w) == 0));
                case "CONTAINS":
                    return values.Any(v => wanted.Any(w => v.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0));
                case "GREATER_OR_EQUALS":
                    return values.Any(v => Compare(v, wanted[0]) >= 0);
                case "LOWER_OR_EQUALS":
                    return values.Any(v => Compare(v, wanted[0]) <= 0);
                case "INSIDE_RANGE":
                    return values.Any(v => Compare(v, wanted[0]) >= 0 && Compare(v, wanted[1]) <= 0);
                default:
                    throw new ServerError(400, "USER", "Unsupported operator " + op);
            }
        }

        /// <summary>
        /// Every word of the query must be in the text of the object: its labels, index values and
        /// the text files of its versions. The rank is the number of times the words occur.
        /// </summary>
        private static bool MatchesText(ObjectState obj, string query, ref int rank)
        {
            var text = new StringBuilder();
            foreach (JToken t in obj.Info.SelectTokens("properties.labels[*].value")) text.Append(' ').Append((string)t);
            foreach (JToken t in obj.Info.SelectTokens("indexCard.groups[*].fields[*].value")) text.Append(' ').Append((string)t);
            foreach (VersionState v in obj.Versions.Where(x => x.MimeType != null && x.MimeType.StartsWith("text/"))) {
                text.Append(' ').Append(Encoding.UTF8.GetString(v.Content));
            }
            List<string> words = Regex.Split(text.ToString().ToLowerInvariant(), @"\W+").Where(w => w.Length > 0).ToList();
            string[] queryWords = Regex.Split((query ?? "").ToLowerInvariant(), @"\W+").Where(w => w.Length > 0).ToArray();
            if (queryWords.Length == 0) {
                return false;
            }
            int found = 0;
            foreach (string q in queryWords) {
                int n = words.Count(w => w == q);
                if (n == 0) {
                    return false;
                }
                found += n;
            }
            rank += found;
            return true;
        }

        #endregion

        #region HTTP helpers

        private class Part
        {
            public string FileName;
            public string ContentType;
            public byte[] Content;
        }

        private static Dictionary<string, Part> ReadMultipart(Request request)
        {
            string boundary = Regex.Match(request.ContentType, "boundary=\"?([^\";]+)").Groups[1].Value;
            byte[] body;
            using (var ms = new MemoryStream()) {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            var latin1 = Encoding.GetEncoding("ISO-8859-1");
            string all = latin1.GetString(body);
            var parts = new Dictionary<string, Part>();
            string delimiter = "--" + boundary;
            int pos = all.IndexOf(delimiter, StringComparison.Ordinal);
            while (pos >= 0) {
                int start = pos + delimiter.Length;
                if (all.Substring(start, 2) == "--") {
                    break;
                }
                start += 2;
                int next = all.IndexOf("\r\n" + delimiter, start, StringComparison.Ordinal);
                if (next < 0) {
                    throw new ServerError(400, "USER", "Incomplete multipart body");
                }
                int headerEnd = all.IndexOf("\r\n\r\n", start, StringComparison.Ordinal);
                string headers = all.Substring(start, headerEnd - start);
                int contentStart = headerEnd + 4;
                var part = new Part { Content = new byte[next - contentStart] };
                Array.Copy(body, contentStart, part.Content, 0, part.Content.Length);
                string name = Regex.Match(headers, "name=\"([^\"]*)\"").Groups[1].Value;
                Match fileName = Regex.Match(headers, "filename=\"([^\"]*)\"");
                part.FileName = fileName.Success ? Encoding.UTF8.GetString(latin1.GetBytes(fileName.Groups[1].Value)) : null;
                Match type = Regex.Match(headers, @"Content-Type:\s*([^\r\n]+)", RegexOptions.IgnoreCase);
                part.ContentType = type.Success ? type.Groups[1].Value.Trim() : null;
                parts[name] = part;
                pos = next + 2;
            }
            return parts;
        }

        private static string ReadText(Request request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) {
                return reader.ReadToEnd();
            }
        }

        private static JObject Code(string code)
        {
            return new JObject { ["code"] = code };
        }

        private static void WriteJson(Response response, int status, JToken body)
        {
            response.StatusCode = status;
            response.ContentType = "application/json; charset=utf-8";
            response.Body = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
        }

        private static void WriteEmpty(Response response, int status)
        {
            response.StatusCode = status;
        }

        private static void WriteFile(Response response, VersionState v)
        {
            response.StatusCode = 200;
            response.ContentType = v.MimeType;
            response.Headers.Add(new KeyValuePair<string, string>("Content-Disposition", "attachment; filename=\"" + v.FileName + "\""));
            response.Body = v.Content;
        }

        #endregion
    }
}
