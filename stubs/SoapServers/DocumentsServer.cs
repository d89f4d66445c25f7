// Stand-in for the EasyDocuments document server (its SOAP service, ASMX style, namespace
// urn:documents), which cannot be had here: log-in with a session cookie, file types and their
// fields, and file creation; created files are kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace SoapServers
{
    public class DocumentsServer : SoapServer
    {
        private static readonly XNamespace Ns = "urn:documents";
        private const string SessionCookie = "DOCSESSION";

        public class FileTypeField
        {
            public string Id, Name, Type;
        }

        public class StoredFile
        {
            public string Id, FileType, Principal, User;
            public Dictionary<string, string> Fields = new Dictionary<string, string>();
            public List<KeyValuePair<string, byte[]>> Documents = new List<KeyValuePair<string, byte[]>>();
        }

        private class Session
        {
            public string Principal, User;
        }

        // principal -> user -> password
        private readonly Dictionary<string, Dictionary<string, string>> _users = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, List<FileTypeField>> _fileTypes = new Dictionary<string, List<FileTypeField>>();
        private readonly Dictionary<string, Session> _sessions = new Dictionary<string, Session>();

        /// <summary>
        /// Files created so far.
        /// </summary>
        public List<StoredFile> Files { get; } = new List<StoredFile>();

        public DocumentsServer(int port = 0) : base(port)
        {
        }

        public void AddUser(string principal, string user, string password)
        {
            lock (Sync)
            {
                if (!_users.TryGetValue(principal, out var users)) _users[principal] = users = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                users[user] = password;
            }
        }

        /// <summary>
        /// Adds a file type; fields are given as "id:label:type".
        /// </summary>
        public void AddFileType(string name, params string[] fields)
        {
            lock (Sync)
            {
                _fileTypes[name] = fields.Select(f => f.Split(':')).Select(p => new FileTypeField { Id = p[0], Name = p[1], Type = p[2] }).ToList();
            }
        }

        protected override XElement Handle(string path, XElement request, XElement header, HttpListenerContext context)
        {
            var op = request.Name.LocalName;
            if (op == "login")
            {
                var principal = Value(request, "principal") ?? "";
                var user = Value(request, "user") ?? "";
                string result = "0";
                if (_users.TryGetValue(principal, out var users) && users.TryGetValue(user, out var password) && password == (Value(request, "password") ?? ""))
                {
                    result = Guid.NewGuid().ToString("N");
                    _sessions[result] = new Session { Principal = principal, User = user };
                    context.Response.AppendHeader("Set-Cookie", $"{SessionCookie}={result}; Path=/");
                }
                return Answer(op, result);
            }

            var cookie = context.Request.Cookies[SessionCookie];
            if (cookie == null || !_sessions.TryGetValue(cookie.Value, out var session)) throw new SoapFault("Client", "Not logged in");

            switch (op)
            {
                case "logout":
                    _sessions.Remove(cookie.Value);
                    return new XElement(Ns + "logoutResponse");
                case "getFileTypes":
                    return Answer(op, _fileTypes.Keys.OrderBy(n => n).Select(n => new XElement(Ns + "FileType", new XElement(Ns + "name", n))));
                case "describeFileType":
                    if (!_fileTypes.TryGetValue(Value(request, "fileType") ?? "", out var fields)) throw new SoapFault("Client", "Unknown file type");
                    return Answer(op, new XElement(Ns + "fields", fields.Select(f => new XElement(Ns + "FieldDescription",
                        new XElement(Ns + "id", f.Id), new XElement(Ns + "name", f.Name), new XElement(Ns + "type", f.Type)))));
                case "createFile":
                    var fileType = Value(request, "fileType") ?? "";
                    if (!_fileTypes.TryGetValue(fileType, out fields)) throw new SoapFault("Client", "Unknown file type");
                    var file = new StoredFile { Id = (Files.Count + 1).ToString(), FileType = fileType, Principal = session.Principal, User = session.User };
                    foreach (var field in Child(request, "fields")?.Elements() ?? Enumerable.Empty<XElement>())
                    {
                        var name = Value(field, "name");
                        if (fields.All(f => f.Name != name)) throw new SoapFault("Client", $"Unknown field {name}");
                        file.Fields[name] = Value(field, "value");
                    }
                    foreach (var doc in Child(request, "documents")?.Elements() ?? Enumerable.Empty<XElement>())
                    {
                        file.Documents.Add(new KeyValuePair<string, byte[]>(Value(doc, "name"), Convert.FromBase64String(Value(doc, "data") ?? "")));
                    }
                    Files.Add(file);
                    return Answer(op, file.Id);
                default:
                    throw new SoapFault("Client", $"Unknown operation {op}");
            }
        }

        private static XElement Answer(string op, object result)
        {
            return new XElement(Ns + (op + "Response"), new XElement(Ns + (op + "Result"), result));
        }
    }
}
