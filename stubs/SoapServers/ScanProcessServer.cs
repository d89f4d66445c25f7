// Stand-in for the ActaNova scan process service (SOAP 1.1, user in a SOAP header), which cannot
// be had here: user check, the user's groups, and registration of incomings with attachments;
// registered incomings are kept in memory. Windows sign-in is not offered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace SoapServers
{
    public class ScanProcessServer : SoapServer
    {
        private static readonly XNamespace Ns = "urn:actanova:scanprocess2";

        public class Incoming
        {
            public string User, Group, Subject, Sender, IncomingType, DefaultProcessTemplateID, ApplicationContextID, SubjectAreaID, TenantID;
            public DateTime ReceivingDate;
            public List<StoredAttachment> Attachments = new List<StoredAttachment>();
        }

        public class StoredAttachment
        {
            public string FileName, Description, Barcode;
            public byte[] Content;
        }

        private class User
        {
            public string Password;
            public List<string> Groups = new List<string>();
        }

        private readonly Dictionary<string, User> _users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _groups = new Dictionary<string, string>();

        public List<Incoming> Incomings { get; } = new List<Incoming>();

        public ScanProcessServer(int port = 0) : base(port)
        {
        }

        /// <summary>
        /// Adds a user and the groups ("id:display name") it belongs to.
        /// </summary>
        public void AddUser(string name, string password, params string[] groups)
        {
            lock (Sync)
            {
                var user = new User { Password = password };
                foreach (var group in groups.Select(g => g.Split(new[] { ':' }, 2)))
                {
                    _groups[group[0]] = group[1];
                    user.Groups.Add(group[0]);
                }
                _users[name] = user;
            }
        }

        protected override XElement Handle(string path, XElement request, XElement header, HttpListenerContext context)
        {
            var op = request.Name.LocalName;
            if (op == "UsesWindowsAuthentication") return Answer(op, "false");

            var userHeader = Child(header, "UserSoapHeader");
            var name = Value(userHeader, "Name") ?? "";
            var known = _users.TryGetValue(name, out var user) && user.Password == (Value(userHeader, "Password") ?? "");
            if (op == "ExistsUserForRequest") return Answer(op, known ? "true" : "false");
            if (!known) throw new SoapFault("Client", "Unknown user");

            switch (op)
            {
                case "GetGroupsForRequestingUser":
                    return Answer(op, user.Groups.Select(g => new XElement(Ns + "DomainObjectProxy",
                        new XElement(Ns + "UniqueIdentifier", g), new XElement(Ns + "DisplayName", _groups[g]))));
                case "RegisterIncomingFromScan":
                    var incoming = Child(request, "incoming");
                    var group = Value(Child(request, "group"), "UniqueIdentifier");
                    if (group != null && !user.Groups.Contains(group)) throw new SoapFault("Client", $"Not a group of the user: {group}");
                    var stored = new Incoming
                    {
                        User = name,
                        Group = group,
                        Subject = Value(incoming, "Subject"),
                        Sender = Value(incoming, "Sender"),
                        IncomingType = Value(incoming, "IncomingType"),
                        DefaultProcessTemplateID = Value(incoming, "DefaultProcessTemplateID"),
                        ApplicationContextID = Value(incoming, "ApplicationContextID"),
                        SubjectAreaID = Value(incoming, "SubjectAreaID"),
                        TenantID = Value(incoming, "TenantID"),
                        ReceivingDate = DateTime.Parse(Value(incoming, "ReceivingDate"))
                    };
                    foreach (var attachment in Child(incoming, "Attachments")?.Elements() ?? Enumerable.Empty<XElement>())
                    {
                        stored.Attachments.Add(new StoredAttachment
                        {
                            FileName = Value(attachment, "FileName"),
                            Description = Value(attachment, "Description"),
                            Barcode = Value(attachment, "Barcode"),
                            Content = Convert.FromBase64String(Value(attachment, "Content") ?? "")
                        });
                    }
                    Incomings.Add(stored);
                    return Answer(op, Incomings.Count.ToString());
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
