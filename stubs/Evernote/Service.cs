// Stand-in for the Evernote Cloud SDK for .NET (UserStore.Client, NoteStore.Client) and for the
// Evernote service those clients call, plus the service's web sign-in (the OAuth pages a browser
// shows). Nothing goes on the network: the clients read the host of their transport's URL and
// serve every call from a StandIn.LocalStore in <root>/<host>, where <root> is the environment
// variable EVERNOTE_STANDIN_ROOT or else <temp>/evernote-standin. The store holds accounts (made
// at their first sign-in, each with a default notebook), notebooks, notes, resources and share
// keys. Applications allowed to sign users in are listed in <root>/<host>/apps.txt ("key:secret"
// a line); any other consumer key is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Evernote.EDAM.Error;
using Evernote.EDAM.NoteStore;
using Evernote.EDAM.Type;
using StandIn;
using Thrift.Protocol;
using Thrift.Transport;

namespace Evernote.EDAM
{
    internal static class Service
    {
        internal static LocalStore StoreFor(Uri url)
        {
            var root = Environment.GetEnvironmentVariable("EVERNOTE_STANDIN_ROOT");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Path.GetTempPath(), "evernote-standin");
            return LocalStore.Open(Path.Combine(root, url.Host));
        }

        internal static LocalStore StoreFor(TProtocol protocol) =>
            StoreFor(((THttpClient)protocol.Transport).Url);

        internal static StoreItem Account(LocalStore s, string token)
        {
            var account = s.OfKind("account").FirstOrDefault(a => !string.IsNullOrEmpty(token) && a.Get("token") == token);
            if (account == null)
                throw new EDAMUserException(EDAMErrorCode.INVALID_AUTH, "authenticationToken");
            return account;
        }

        internal static string NewGuid() => Guid.NewGuid().ToString();
    }
}

namespace Evernote.EDAM.UserStore
{
    public class UserStore
    {
        public class Client
        {
            private readonly TProtocol _protocol;

            public Client(TProtocol protocol)
            {
                _protocol = protocol;
            }

            public User getUser(string authenticationToken)
            {
                var s = Service.StoreFor(_protocol);
                lock (s)
                {
                    var a = Service.Account(s, authenticationToken);
                    return new User { Id = a.GetInt("userId"), Username = a.Name, ShardId = a.Get("shard") };
                }
            }
        }
    }
}

namespace Evernote.EDAM.NoteStore
{
    public class NoteStore
    {
        public class Client
        {
            private readonly TProtocol _protocol;

            public Client(TProtocol protocol)
            {
                _protocol = protocol;
            }

            private T Run<T>(string token, Func<LocalStore, StoreItem, T> action)
            {
                var s = Service.StoreFor(_protocol);
                lock (s)
                    return action(s, Service.Account(s, token));
            }

            private static Notebook ToNotebook(StoreItem n) => new Notebook { Guid = n.Id, Name = n.Name, DefaultNotebook = n.GetBool("default") };

            private static StoreItem NotebookOf(LocalStore s, StoreItem account, string guid) =>
                s.OfKind("notebook").FirstOrDefault(n => n.Parent == account.Id && n.Id == guid)
                ?? throw new EDAMNotFoundException("Notebook.guid", guid);

            private static StoreItem NoteOf(LocalStore s, StoreItem account, string guid)
            {
                var note = s.OfKind("note").FirstOrDefault(n => n.Id == guid);
                if (note == null || NotebookOf(s, account, note.Parent) == null)
                    throw new EDAMNotFoundException("Note.guid", guid);
                return note;
            }

            private static Note ToNote(LocalStore s, StoreItem n, bool withContent, bool withData) => new Note
            {
                Guid = n.Id,
                Title = n.Name,
                NotebookGuid = n.Parent,
                Active = !n.GetBool("trashed"),
                Content = withContent ? n.Get("content") : null,
                Resources = n.Files.Select(f => f.Split('|')).Select(p => new Resource
                {
                    Guid = p[4],
                    NoteGuid = n.Id,
                    Mime = p[1],
                    Attributes = new ResourceAttributes { FileName = p[2] },
                    Data = new Data
                    {
                        BodyHash = Hex(p[3]),
                        Size = (int)new FileInfo(s.FilePath(p[0])).Length,
                        Body = withData ? File.ReadAllBytes(s.FilePath(p[0])) : null
                    }
                }).ToList()
            };

            private static byte[] Hex(string hex) =>
                Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();

            public List<Notebook> listNotebooks(string authenticationToken) =>
                Run(authenticationToken, (s, a) => s.OfKind("notebook").Where(n => n.Parent == a.Id).Select(ToNotebook).ToList());

            public Notebook getNotebook(string authenticationToken, string guid) =>
                Run(authenticationToken, (s, a) => ToNotebook(NotebookOf(s, a, guid)));

            public Notebook createNotebook(string authenticationToken, Notebook notebook) =>
                Run(authenticationToken, (s, a) =>
                {
                    var name = notebook?.Name?.Trim() ?? "";
                    if (name.Length < 1 || name.Length > 100)
                        throw new EDAMUserException(EDAMErrorCode.BAD_DATA_FORMAT, "Notebook.name");
                    if (s.OfKind("notebook").Any(n => n.Parent == a.Id && string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase)))
                        throw new EDAMUserException(EDAMErrorCode.DATA_CONFLICT, "Notebook.name");
                    var item = s.Add("notebook", Service.NewGuid());
                    item.Parent = a.Id;
                    item.Name = name;
                    s.Save();
                    return ToNotebook(item);
                });

            /// <summary>Removes a notebook and its notes for good; the default notebook stays.</summary>
            public int expungeNotebook(string authenticationToken, string guid) =>
                Run(authenticationToken, (s, a) =>
                {
                    var nb = NotebookOf(s, a, guid);
                    if (nb.GetBool("default"))
                        throw new EDAMUserException(EDAMErrorCode.DATA_CONFLICT, "Notebook.guid");
                    foreach (var n in s.Children(nb.Id, "note").ToList())
                        s.Items.Remove(n);
                    s.Items.Remove(nb);
                    s.Save();
                    return s.Number();
                });

            /// <summary>
            /// Only the filter's notebook is applied, and trashed notes are always left out, unlike
            /// the service, whose NoteFilter also takes words, order and an inactive flag.
            /// </summary>
            public NoteList findNotes(string authenticationToken, NoteFilter filter, int offset, int maxNotes) =>
                Run(authenticationToken, (s, a) =>
                {
                    var all = s.OfKind("note").Where(n => !n.GetBool("trashed") &&
                        (filter?.NotebookGuid == null ? NotebookOf(s, a, n.Parent) != null : n.Parent == NotebookOf(s, a, filter.NotebookGuid).Id)).ToList();
                    return new NoteList
                    {
                        StartIndex = offset,
                        TotalNotes = all.Count,
                        Notes = all.Skip(offset).Take(maxNotes).Select(n => ToNote(s, n, false, false)).ToList()
                    };
                });

            /// <summary>
            /// The recognition and alternate-data flags are ignored and never fill anything, unlike
            /// the service, which returns those resource parts when they are asked for.
            /// </summary>
            public Note getNote(string authenticationToken, string guid, bool withContent, bool withResourcesData,
                bool withResourcesRecognition, bool withResourcesAlternateData) =>
                Run(authenticationToken, (s, a) => ToNote(s, NoteOf(s, a, guid), withContent, withResourcesData));

            /// <summary>Checks title, notebook, ENML and resource hashes, then stores the note.</summary>
            public Note createNote(string authenticationToken, Note note) =>
                Run(authenticationToken, (s, a) =>
                {
                    var title = note?.Title?.Trim() ?? "";
                    if (title.Length < 1 || title.Length > 255)
                        throw new EDAMUserException(EDAMErrorCode.BAD_DATA_FORMAT, "Note.title");
                    var nb = note.NotebookGuid == null
                        ? s.OfKind("notebook").First(n => n.Parent == a.Id && n.GetBool("default"))
                        : NotebookOf(s, a, note.NotebookGuid);
                    // Content is only checked for an "<en-note" substring, unlike the service,
                    // which validates the whole note against the ENML DTD.
                    if (string.IsNullOrEmpty(note.Content) || !note.Content.Contains("<en-note"))
                        throw new EDAMUserException(EDAMErrorCode.BAD_DATA_FORMAT, "Note.content");
                    var item = new StoreItem { Kind = "note", Id = Service.NewGuid(), Parent = nb.Id, Name = title };
                    item.Props["content"] = note.Content;
                    using (var md5 = MD5.Create())
                        foreach (var r in note.Resources ?? new List<Resource>())
                        {
                            var body = r.Data?.Body ?? throw new EDAMUserException(EDAMErrorCode.DATA_REQUIRED, "Resource.data.body");
                            var hash = BitConverter.ToString(md5.ComputeHash(body)).Replace("-", "").ToLowerInvariant();
                            var given = r.Data.BodyHash == null ? hash : BitConverter.ToString(r.Data.BodyHash).Replace("-", "").ToLowerInvariant();
                            if (given != hash || r.Data.Size != body.Length)
                                throw new EDAMUserException(EDAMErrorCode.BAD_DATA_FORMAT, "Resource.data");
                            if (!Regex.IsMatch(note.Content, "<en-media[^>]*hash=\"" + hash + "\""))
                                throw new EDAMUserException(EDAMErrorCode.BAD_DATA_FORMAT, "Note.content: resource not referenced");
                            var stored = s.PutBytes(body, Path.GetExtension(r.Attributes?.FileName ?? ""));
                            item.Files.Add($"{stored}|{r.Mime}|{r.Attributes?.FileName}|{hash}|{Service.NewGuid()}");
                        }
                    s.Items.Add(item);
                    s.Save();
                    return ToNote(s, item, true, false);
                });

            /// <summary>Moves a note to the trash.</summary>
            public int deleteNote(string authenticationToken, string guid) =>
                Run(authenticationToken, (s, a) =>
                {
                    NoteOf(s, a, guid).Props["trashed"] = "true";
                    s.Save();
                    return s.Number();
                });

            public string shareNote(string authenticationToken, string guid) =>
                Run(authenticationToken, (s, a) =>
                {
                    var note = NoteOf(s, a, guid);
                    var key = note.Get("shareKey");
                    if (string.IsNullOrEmpty(key))
                    {
                        key = Guid.NewGuid().ToString("N").Substring(0, 24);
                        note.Props["shareKey"] = key;
                        s.Save();
                    }
                    return key;
                });
        }
    }
}

namespace Evernote.SignIn
{
    /// <summary>
    /// Stand-in for the service's web sign-in (OAuth 1.0 temporary token, the authorisation page
    /// the browser shows, and the access-token exchange).
    /// </summary>
    public static class SignInService
    {
        private static LocalStore Store(string serviceUrl) => Evernote.EDAM.Service.StoreFor(new Uri(serviceUrl));

        private static void CheckApp(LocalStore s, string consumerKey, string consumerSecret)
        {
            var apps = Path.Combine(s.Folder, "apps.txt");
            if (!File.Exists(apps) || !File.ReadAllLines(apps).Contains(consumerKey + ":" + consumerSecret))
                throw new UnauthorizedAccessException("Invalid consumer key.");
        }

        /// <summary>Step 1: a temporary token for a registered application.</summary>
        public static string GetTemporaryToken(string serviceUrl, string consumerKey, string consumerSecret, string callback)
        {
            var s = Store(serviceUrl);
            lock (s)
            {
                CheckApp(s, consumerKey, consumerSecret);
                var t = s.Add("temporary", "en-" + Guid.NewGuid().ToString("N"));
                t.Props["consumerKey"] = consumerKey;
                t.Props["callback"] = callback ?? "";
                s.Save();
                return t.Id;
            }
        }

        /// <summary>
        /// Step 2, the browser step: the user signs in and approves (or, with approve false,
        /// declines). Returns the callback URL with the verifier, or with oauth_verifier absent
        /// when declined. The account is made at its first sign-in, with a default notebook.
        /// </summary>
        public static string Authorize(string serviceUrl, string temporaryToken, string user, bool approve)
        {
            var s = Store(serviceUrl);
            lock (s)
            {
                var t = s.OfKind("temporary").FirstOrDefault(i => i.Id == temporaryToken)
                        ?? throw new UnauthorizedAccessException("Unknown temporary token.");
                var callback = t.Get("callback");
                var sep = callback.Contains("?") ? "&" : "?";
                if (!approve || string.IsNullOrEmpty(user))
                    return $"{callback}{sep}oauth_token={temporaryToken}";
                // No password is asked for: any non-empty user name signs in here, unlike the
                // service's sign-in page.
                var account = s.OfKind("account").FirstOrDefault(a => a.Name == user);
                if (account == null)
                {
                    account = s.Add("account");
                    account.Name = user;
                    account.Props["userId"] = account.Id;
                    account.Props["shard"] = "s1";
                    var nb = s.Add("notebook", Evernote.EDAM.Service.NewGuid());
                    nb.Parent = account.Id;
                    nb.Name = user + "'s notebook";
                    nb.Props["default"] = "true";
                }
                t.Props["account"] = account.Id;
                t.Props["verifier"] = Guid.NewGuid().ToString("N").Substring(0, 16);
                s.Save();
                return $"{callback}{sep}oauth_token={temporaryToken}&oauth_verifier={t.Props["verifier"]}";
            }
        }

        /// <summary>Step 3: exchanges an approved temporary token for the account's access token.</summary>
        public static string GetAccessToken(string serviceUrl, string consumerKey, string consumerSecret, string temporaryToken, string verifier)
        {
            var s = Store(serviceUrl);
            lock (s)
            {
                CheckApp(s, consumerKey, consumerSecret);
                var t = s.OfKind("temporary").FirstOrDefault(i => i.Id == temporaryToken);
                if (t == null || string.IsNullOrEmpty(verifier) || t.Get("verifier") != verifier || t.Get("consumerKey") != consumerKey)
                    throw new UnauthorizedAccessException("The temporary token is not authorised.");
                var account = s.Find(t.Get("account"));
                var token = $"S={account.Get("shard")}:U={account.Id}:E={Guid.NewGuid():N}";
                account.Props["token"] = token;
                s.Items.Remove(t);
                s.Save();
                var noteStore = new Uri(new Uri(serviceUrl), $"/shard/{account.Get("shard")}/notestore");
                return $"oauth_token={Uri.EscapeDataString(token)}&oauth_token_secret=&edam_shard={account.Get("shard")}" +
                       $"&edam_userId={account.Id}&edam_noteStoreUrl={Uri.EscapeDataString(noteStore.ToString())}";
            }
        }
    }
}
