// Stand-in for the M-Files client COM API (MFilesAPI): the server application, vaults and vault
// operations the M-Files connector calls. Instead of an M-Files server, the "server" setting names
// a folder on disk (local RPC, with no server, uses <temp>/MFilesServer). Each subfolder is one
// vault (a fresh server gets "Sample Vault"), kept as a StandIn.LocalStore holding the vault's
// object types, value lists, property definitions, classes, workflows and objects with their files.
// A "users.txt" in the server folder ("user:password" a line, Windows users as "DOMAIN\user")
// limits who may log in; without it every user is accepted. A missing folder is an unreachable
// server. No call goes on the network.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;

namespace MFilesAPI
{
    public class MFilesServerApplication
    {
        private string _folder;
        private string _user;
        private MFServerConnection _connection;

        /// <summary>
        /// protocolSequence, endpoint, localComputerName and allowAnonymousConnection are ignored
        /// in this stub, while the real client uses them to reach the server and to decide on
        /// anonymous access.
        /// </summary>
        public MFServerConnection Connect(MFAuthType authType, string userName, string password, string domain,
            string protocolSequence, string networkAddress, string endpoint, string localComputerName, bool allowAnonymousConnection)
        {
            _folder = string.IsNullOrEmpty(networkAddress)
                ? Path.Combine(Path.GetTempPath(), "MFilesServer")
                : networkAddress;
            var user = authType == MFAuthType.MFAuthTypeLoggedOnWindowsUser ? Environment.UserName
                : authType == MFAuthType.MFAuthTypeSpecificWindowsUser && !string.IsNullOrEmpty(domain) ? domain + "\\" + userName
                : userName;
            var users = Path.Combine(_folder, "users.txt");
            // The logged-on Windows user is let in without consulting users.txt here, while the
            // real server still requires that account to have a login in M-Files.
            var accepted = authType == MFAuthType.MFAuthTypeLoggedOnWindowsUser || !File.Exists(users) ||
                           File.ReadAllLines(users).Contains(user + ":" + password);
            _user = accepted ? user : null;
            _connection = accepted ? MFServerConnection.MFServerConnectionAuthenticated : MFServerConnection.MFServerConnectionAnonymous;
            return _connection;
        }

        /// <summary>The vaults of the server folder; none for an anonymous session or a missing folder.</summary>
        public VaultsOnServer GetOnlineVaults()
        {
            var result = new VaultsOnServer();
            if (_connection != MFServerConnection.MFServerConnectionAuthenticated || !Directory.Exists(_folder))
                return result;
            var dirs = Directory.GetDirectories(_folder).OrderBy(d => d, StringComparer.Ordinal).ToList();
            if (dirs.Count == 0)
            {
                var first = Path.Combine(_folder, "Sample Vault");
                Directory.CreateDirectory(first);
                dirs.Add(first);
            }
            foreach (var d in dirs)
                result.Add(-1, new VaultOnServer(Vault.OpenStore(d), _user));
            return result;
        }

        public Vault LogInToVault(string vaultGuid)
        {
            foreach (VaultOnServer v in GetOnlineVaults())
                if (string.Equals(v.GUID, vaultGuid, StringComparison.OrdinalIgnoreCase))
                    return v.LogIn();
            throw new InvalidOperationException($"The vault {vaultGuid} is not on this server.");
        }

        public void Disconnect()
        {
            _connection = MFServerConnection.MFServerConnectionAnonymous;
            _user = null;
        }
    }

    public class VaultOnServer
    {
        private readonly LocalStore _store;
        private readonly string _user;

        internal VaultOnServer(LocalStore store, string user)
        {
            _store = store;
            _user = user;
        }

        public string GUID => _store.Find("vault").Get("guid");

        public string Name => _store.Find("vault").Name;

        public Vault LogIn()
        {
            if (_user == null)
                throw new UnauthorizedAccessException("Not logged in to the server.");
            return new Vault(_store, _user);
        }
    }

    public class SessionInfo
    {
        internal string User;

        /// <summary>
        /// The access kind passed to each check below is ignored: a session passes if the list is
        /// missing or empty, or if it names the session's user. The real API checks the specific
        /// right against the ACL's entries and groups.
        /// </summary>
        private bool Allowed(AccessControlList acl) => acl == null || acl.Users.Length == 0 || acl.Users.Contains(User, StringComparer.OrdinalIgnoreCase);

        public bool CheckObjectTypeAccess(AccessControlList acl, MFObjectTypeAccess access) => Allowed(acl);

        public bool CheckPropertyDefAccess(AccessControlList acl, MFPropertyDefAccess access) => Allowed(acl);

        public bool CheckObjectAccess(AccessControlList acl, MFObjectAccess access) => Allowed(acl);
    }

    public partial class Vault
    {
        internal readonly LocalStore Store;
        internal readonly string User;

        internal Vault(LocalStore store, string user)
        {
            Store = store;
            User = user;
            SessionInfo = new SessionInfo { User = user };
            ObjectSearchOperations = new VaultObjectSearchOperations(this);
            ObjectTypeOperations = new VaultObjectTypeOperations(this);
            ObjectOperations = new VaultObjectOperations(this);
            ObjectPropertyOperations = new VaultObjectPropertyOperations(this);
            WorkflowOperations = new VaultWorkflowOperations(this);
            ObjectFileOperations = new VaultObjectFileOperations(this);
            ValueListOperations = new VaultValueListOperations(this);
            ValueListItemOperations = new VaultValueListItemOperations(this);
            PropertyDefOperations = new VaultPropertyDefOperations(this);
            ClassOperations = new VaultClassOperations(this);
        }

        public string Name => Store.Find("vault").Name;
        public string GetGUID() => Store.Find("vault").Get("guid");
        public SessionInfo SessionInfo { get; }
        public VaultObjectSearchOperations ObjectSearchOperations { get; }
        public VaultObjectTypeOperations ObjectTypeOperations { get; }
        public VaultObjectOperations ObjectOperations { get; }
        public VaultObjectPropertyOperations ObjectPropertyOperations { get; }
        public VaultWorkflowOperations WorkflowOperations { get; }
        public VaultObjectFileOperations ObjectFileOperations { get; }
        public VaultValueListOperations ValueListOperations { get; }
        public VaultValueListItemOperations ValueListItemOperations { get; }
        public VaultPropertyDefOperations PropertyDefOperations { get; }
        public VaultClassOperations ClassOperations { get; }

        /// <summary>
        /// Only checks that the vault folder still holds its store file, where the real call
        /// contacts the server.
        /// </summary>
        public void TestConnectionToVault()
        {
            if (!File.Exists(Path.Combine(Store.Folder, "items.xml")))
                throw new InvalidOperationException("The connection to the vault is lost.");
        }

        // ------------------------------------------------------------ store access

        internal static LocalStore OpenStore(string folder)
        {
            var store = LocalStore.Open(folder);
            lock (store)
                if (store.IsNew)
                    Seed(store, Path.GetFileName(folder));
            return store;
        }

        internal StoreItem Item(string kind, int id) =>
            Store.OfKind(kind).FirstOrDefault(i => i.Id == id.ToString(CultureInfo.InvariantCulture));

        internal static AccessControlList Acl(StoreItem i) =>
            new AccessControlList { Users = (i.Get("acl") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) };

        internal ObjType ToObjType(StoreItem i) => new ObjType
        {
            ID = int.Parse(i.Id),
            NameSingular = i.Name,
            NamePlural = i.Get("plural"),
            HasOwnerType = i.GetInt("owner", -1) >= 0,
            OwnerType = i.GetInt("owner", -1),
            OwnerPropertyDef = i.GetInt("ownerPropertyDef"),
            CanHaveFiles = i.GetBool("files"),
            AllowAdding = i.GetBool("adding"),
            RealObjectType = i.GetBool("real"),
            AccessControlList = Acl(i)
        };

        internal PropertyDef ToPropertyDef(StoreItem i) => i == null ? new PropertyDef() : new PropertyDef
        {
            ID = int.Parse(i.Id),
            Name = i.Name,
            DataType = (MFDataType)Enum.Parse(typeof(MFDataType), i.Get("type")),
            BasedOnValueList = i.GetInt("valueList", -1) >= 0,
            ValueList = i.GetInt("valueList", -1),
            AutomaticValueType = i.GetBool("automatic") ? MFAutomaticValueType.MFAutomaticValueTypeCalculatedWithPlaceholders : MFAutomaticValueType.MFAutomaticValueTypeNone,
            UpdateType = MFUpdateType.MFUpdateTypeNormal,
            DependencyRelation = i.GetInt("dependsOn") > 0 ? MFDependencyRelation.MFDependencyRelationFilterByOwner : MFDependencyRelation.MFDependencyRelationNone,
            OwnerPropertyDef = i.GetInt("dependsOn") > 0 ? ToPropertyDef(Item("propdef", i.GetInt("dependsOn"))) : new PropertyDef(),
            AccessControlList = Acl(i)
        };

        internal ObjectClass ToClass(StoreItem i)
        {
            var c = new ObjectClass
            {
                ID = int.Parse(i.Id),
                Name = i.Name,
                ObjectType = i.GetInt("type"),
                NamePropertyDef = i.GetInt("nameProp"),
                Workflow = i.GetInt("workflow")
            };
            foreach (var p in (i.Get("props") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = p.Split(':');
                c.AssociatedPropertyDefs.Add(-1, new AssociatedPropertyDef { PropertyDef = int.Parse(parts[0]), Required = parts[1] == "true" });
            }
            return c;
        }

        internal StoreItem Object(ObjID id)
        {
            var item = Item("object", id.ID);
            if (item == null || item.GetInt("type") != id.Type)
                throw new InvalidOperationException($"Object {id.Type}-{id.ID} not found.");
            return item;
        }

        internal ObjectVersion Version(StoreItem o) => new ObjectVersion
        {
            ObjVer = new ObjVer { ObjID = new ObjID { Type = o.GetInt("type"), ID = int.Parse(o.Id) }, Version = o.Version },
            Title = o.Get("p:0"),
            ObjectCheckedOut = !string.IsNullOrEmpty(o.CheckedOutBy)
        };

        internal PropertyValues Properties(StoreItem o)
        {
            var values = new PropertyValues();
            foreach (var p in o.Props.Where(p => p.Key.StartsWith("p:")))
            {
                var id = int.Parse(p.Key.Substring(2));
                var def = ToPropertyDef(Item("propdef", id));
                var v = new PropertyValue { PropertyDef = id };
                v.TypedValue.SetValue(def.DataType, p.Value);
                values.Add(-1, v);
            }
            return values;
        }

        /// <summary>Checks a value against its property definition and writes its stored form.</summary>
        internal void Write(StoreItem o, PropertyValue value)
        {
            var def = Item("propdef", value.PropertyDef);
            if (def == null)
                throw new ArgumentException($"Property definition {value.PropertyDef} does not exist.");
            var pd = ToPropertyDef(def);
            var text = TypedValue.ToText(pd.DataType, value.TypedValue.Value);
            if (pd.BasedOnValueList && text.Length > 0)
                foreach (var id in text.Split(';'))
                    if (ValueListItemOperations.Items(pd.ValueList).All(i => i.ID.ToString(CultureInfo.InvariantCulture) != id))
                        throw new ArgumentException($"Value {id} is not in the value list of '{pd.Name}'.");
            o.Props["p:" + value.PropertyDef] = text;
        }
    }
}
