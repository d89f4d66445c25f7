/*
 * Models one user account. An account is built in one of two ways: it is read from a User XML
 * element, or it is made from values, in which case the password is hashed on entry. A few
 * built-in accounts are kept as shared instances with fixed ids, created on first use. Edits are
 * tracked by comparing a concatenated footprint string against the one taken by TakeFootPrint, and
 * HasChanges stays false until that call is made. Validity, group ids and the groups kept on save
 * all depend on the parent UserCollection, so most members assume Parent is set. Connection state
 * comes from a machine-wide named counter per user id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using IPSxCore;
using WPFLocalizeExtension.Engine;

// ReSharper disable once CheckNamespace
namespace SydaDor
{
    /// <summary>
    /// A user account kept in a UserCollection; it is serialized by reference, tracks edits with a
    /// footprint string, and round-trips through XML.
    /// </summary>
    [DataContract(IsReference = true)]
    public class User : HierarchicalData
    {
        /// <summary>
        /// Fixed ids for built-in accounts; they differ only in the last digit, and IsAdmin, IsAuto
        /// and IsServer test against them.
        /// </summary>
        public static readonly Guid AnonymousUserId = Guid.Parse("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFF0");
        public static readonly Guid AutomaticUserId = Guid.Parse("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFF1");
        public static readonly Guid ServerUserId    = Guid.Parse("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFF2");
        public static readonly Guid SysAdminUserId  = Guid.Parse("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFF3");
        public static readonly Guid AutoSyncUserId  = Guid.Parse("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFA");

        /// <summary>
        /// Each backing field stays null until its property is first read; later reads return that
        /// same instance.
        /// </summary>
        private static User _automaticUser = null;
        private static User _serverUser = null;
        private static User _anonymousUser = null;
        private static User _sysAdminUser = null;
        private static User _autoSyncUser = null;

        public static User AutomaticUser
        {
            get
            {
                // Created once on first use and then shared; the name comes from the local host.
                return _automaticUser ?? (_automaticUser = new User
                                               {
                                                   Name = Dns.GetHostName(),
                                                   id = AutomaticUserId,
                                                   Status = UserStatus.Active,
                                                   Membership = Group.ServiceGroupId
                                               });
            }
        }

        /// <summary>
        /// Same lazy pattern as AutomaticUser, named after the local host, but placed in the server
        /// group and given the server id.
        /// </summary>
        public static User ServerUser
        {
            get { return _serverUser ?? (_serverUser = new User
                                   {
                                       Name = Dns.GetHostName(),
                                       id = ServerUserId,
                                       Status = UserStatus.Active,
                                       Membership = Group.ServerGroupId
                                   }); }
        }

        /// <summary>
        /// The empty name and empty group list make IsValid false and make Membership return
        /// Guid.Empty for this account.
        /// </summary>
        public static User AnonymousUser
        {
            get { return _anonymousUser ?? (_anonymousUser = new User
                                   {
                                       Name = String.Empty,
                                       id = AnonymousUserId,
                                       Status = UserStatus.Active,
                                       Memberships = new ObservableCollection<Guid>()
                                   }); }
        }

        /// <summary>
        /// Unlike the host-named accounts, this one has a fixed name and belongs to the supervisors
        /// group.
        /// </summary>
        public static User SysAdminUser
        {
            get
            {
                return _sysAdminUser ?? (_sysAdminUser = new User
                                           {
                                               Name        = "SysAdmin",
                                               id          = SysAdminUserId,
                                               Status      = UserStatus.Active,
                                               Membership  = Group.SupervisorsId
                                           });
            }
        }

        public static User AutoSyncUser
        {
            get { return _autoSyncUser ?? (_autoSyncUser = new User
                                   {
                                       Name = "AutoSyncUser",
                                       id = AutoSyncUserId,
                                       Status = UserStatus.Active,
                                       Membership = Group.ServiceGroupId
                                   }); }
        }

        /// <summary>
        /// These checks compare only the id, so any User whose id equals the constant matches,
        /// including one loaded from XML.
        /// </summary>
        public static bool IsAutomaticUser(Guid userId)
        {
            return userId.Equals(AutomaticUserId);
        }

        public static bool IsAutoSyncUser(Guid userId)
        {
            return userId.Equals(AutoSyncUserId);
        }

        public static bool IsAnonymousUser(Guid userId)
        {
            return userId.Equals(AnonymousUserId);
        }

        public static bool IsServerUser(Guid userId)
        {
            return userId.Equals(ServerUserId);
        }

        public static bool IsAdminUser(Guid userId)
        {
            return userId.Equals(SysAdminUserId);
        }

        /// <summary>
        /// Guid.Empty until Read, Initialize, Copy, Update or the Id setter assigns it.
        /// </summary>
        private Guid id;
        private string name = String.Empty;
        private string domain = String.Empty;
        private string password = String.Empty;
        private string icon = String.Empty;
        private UserStatus status;
        private ObservableCollection<Guid> memberships;
        private NetworkStatus _networkStatus = new NetworkStatus();
        /// <summary>
        /// The counter's name is set only when UpdateNetworkStatus runs, so counts exist only after
        /// that call.
        /// </summary>
        private InterprocessCounter _connectionCounter = new InterprocessCounter();
        /// <summary>
        /// Runtime-only connection state, set by UpdateNetworkStatus; it is not a data member, is
        /// not in XML and is not part of the footprint.
        /// </summary>
        private bool _connected;
        private string _connectionToolTip;
        private Unit rulerUnit = Unit.px;
        private Color themeColor = Color.FromRgb(0, 0x97, 0xA6);
        private Color customColor = Color.FromRgb(0, 0x97, 0xA5);

        /// <summary>
        /// The setter raises no change notice, unlike Name or Status.
        /// </summary>
        public override Guid Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Sent over the wire as 16 raw bytes under the name "Id" instead of the Guid itself.
        /// </summary>
        [DataMember(Name = "Id")]
        private byte[] IdBytes
        {
            // A null or non-16-byte array makes the Guid constructor throw during deserialization.
            get { return Id.ToByteArray(); }
            set { Id = new Guid(value); }
        }

        /// <summary>
        /// Token and LastUpdated are data-contract members only; Read, Write and the footprint
        /// ignore them.
        /// </summary>
        [DataMember]
        public string Token { get; set; }

        [DataMember]
        public DateTime LastUpdated { get; set; }

        /// <summary>
        /// DisplayName reads Name, so both notices are raised together.
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return name; }
            set
            {
                if (name == value) return;
                name = value;
                OnPropertyChanged("Name");
                OnPropertyChanged("DisplayName");
            }
        }

        [DataMember]
        public string Domain
        {
            get { return domain; }
            set
            {
                if (domain == value) return;
                domain = value;
                OnPropertyChanged("Domain");
            }
        }

        [DataMember]
        public string Password
        {
            // A null password becomes an empty string on first read, so callers never see null.
            get { return password ?? (password = String.Empty); }
            // No equality check: every assignment raises Password, and the value is stored as
            // given, not hashed.
            set
            {
                password = value;
                OnPropertyChanged("Password");
            }
        }

        [DataMember]
        public string IconPath
        {
            // A missing custom icon falls back to the default user image key.
            get { return String.IsNullOrEmpty(icon) ? "UserSmallImage" : SystemVariables.FindUserCustomIcon(icon) ?? "UserSmallImage"; }
            // The comparison uses the raw stored key, not the resolved path the getter returns.
            set
            {
                if (icon == value) return;
                icon = value;
                OnPropertyChanged("IconPath");
            }
        }

        [DataMember]
        public UserStatus Status
        {
            get { return status; }
            set
            {
                if (status == value) return;
                status = value;
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Permissions depends on this user, so views bound to it are told to re-read whenever the
        /// list is swapped.
        /// </summary>
        [DataMember]
        public ObservableCollection<Guid> Memberships
        {
            get { return memberships; }
            set
            {
                // Assigning the same collection instance does nothing, so the handler is not
                // attached twice.
                if (memberships != null && memberships.Equals(value))
                    return;
                if (memberships != null)
                    memberships.CollectionChanged -= Memberships_CollectionChanged;
                memberships = value;
                if (memberships != null)
                    memberships.CollectionChanged += Memberships_CollectionChanged;
                
                OnPropertyChanged("Memberships");
                OnPropertyChanged("Permissions");
            }
        }

        /// <summary>
        /// Only the first entry is reported; with groups {A, B} this returns A.
        /// </summary>
        public Guid Membership
        {
            get
            {
                // Throws when memberships is null; callers expect a collection to be set first.
                if (memberships.Count > 0)
                    return memberships.First();
                else
                    return Guid.Empty;
            }
            set
            {
                // Replaces the whole list with one group and does not detach the handler from the
                // old list.
                memberships = new ObservableCollection<Guid> {value};
                memberships.CollectionChanged += Memberships_CollectionChanged;

                OnPropertyChanged("Memberships");
                OnPropertyChanged("Membership");
            }
        }

        /// <summary>
        /// Any add, remove or replace on the current list raises both notices.
        /// </summary>
        private void Memberships_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Memberships");
            OnPropertyChanged("Permissions");
        }

        /// <summary>
        /// Returns null when no ProjectManager is found above this user.
        /// </summary>
        public IEnumerable<Guid> Permissions
        {
            get
            {
                var pm = this.FindAncestorOfType<ProjectManager>();
                return pm?.FindUserPermissions(this.Id);
            }
        }

        /// <summary>
        /// RulerUnit, ThemeColor and CustomColor raise no notice, but all three are in the
        /// footprint, so HasChanges still sees edits.
        /// </summary>
        [DataMember]
        public Unit RulerUnit
        {
            get { return rulerUnit; }
            set { rulerUnit = value; }
        }

        [DataMember]
        public string Language { get; set; }

        [DataMember]
        public Color ThemeColor
        {
            get { return themeColor; }
            set { themeColor = value; }
        }

        [DataMember]
        public Color CustomColor
        {
            get { return customColor; }
            set { customColor = value; }
        }

        /// <summary>
        /// Raises Connected only on a real change, so repeated status refreshes stay quiet.
        /// </summary>
        public bool Connected
        {
            get { return _connected; }
            set
            {
                if (_connected == value) return;
                _connected = value;
                OnPropertyChanged("Connected");
            }
        }

        public string ConnectionToolTip
        {
            get { return _connectionToolTip; }
            set
            {
                if (_connectionToolTip == value) return;
                _connectionToolTip = value;
                OnPropertyChanged("ConnectionToolTip");
            }
        }

        public override string DisplayName
        {
            get { return Name; }
            // The notices here fire even when Name already had the value, because Name itself
            // raises only on change.
            set
            {
                Name = value;
                OnPropertyChanged("Name");
                OnPropertyChanged("DisplayName");
            }
        }
        /// <summary>
        /// Always the generic user image; the custom icon is exposed only through IconPath.
        /// </summary>
        public override ImageSource Icon
        {
            get { return Application.Current.TryFindResource("UserSmallImage") as ImageSource; }
        }

        /// <summary>
        /// Reading this runs HasError, which validates against every sibling user.
        /// </summary>
        public ImageSource IconOverlay
        {
            get
            {
                return HasError ? Application.Current.TryFindResource("WarningOverlayImage") as ImageSource : null;
            }
        }

        public override bool HasError
        {
            get
            {
                // Reading HasError also raises a Permissions change so the bound views refresh.
                OnPropertyChanged("Permissions");

                return !IsValid();
            }
        }

        /// <summary>
        /// Empty when the parent is not a UserCollection, so ShareMembership with an empty list
        /// then matches nothing.
        /// </summary>
        public IEnumerable<Guid> AllGroupIds
        {
            get
            {
                if (Parent is UserCollection collection)
                    return collection.AllGroupIds;

                return new List<Guid>();
            }
        }

        /// <summary>
        /// Read runs before Parent is set, so its assignments go straight to fields with no parent
        /// involved; parent must be non-null for the migration flag.
        /// </summary>
        public User(XmlReader xml, UserCollection parent)
        {
            Language = String.Empty;
            Token = String.Empty;
            Read(xml);

            // Setting Parent attaches this user to the collection, and UserCollection.Read relies
            // on that instead of adding the user itself.
            Parent = parent;

            // Legacy password formats are rewritten on load; the collection flag makes HasChanges
            // report true so the file gets saved again.
            if (MigrateUser())
                parent.NeedMigration = true;
        }

        public User(string name, string password, UserStatus status, ObservableCollection<Guid> memberships, UserCollection parent)
        {
            Language = String.Empty;
            Token = String.Empty;

            Guid id;
            // Draws again on the rare empty Guid, because an empty id reads as "no id".
            do
            {
                id = Guid.NewGuid();
            }
            while (id.Equals(Guid.Empty));
            Initialize(name, password, id, status, memberships, parent);
        }

        /// <summary>
        /// The caller supplies the id, and it is not checked for Guid.Empty or for clashes here;
        /// IsValid catches duplicates later.
        /// </summary>
        public User(string name, string password, Guid id, UserStatus status, ObservableCollection<Guid> memberships, UserCollection parent)
        {
            Initialize(name, password, id, status, memberships, parent);
        }

        /// <summary>
        /// Name, password, status and id go into fields, so no notices are raised during
        /// construction.
        /// </summary>
        private void Initialize(string name, string password, Guid id, UserStatus status, ObservableCollection<Guid> memberships, UserCollection parent)
        {
            Language = String.Empty;
            Token = String.Empty;

            // A null name gets the localized default, made unique within the collection.
            this.name = name ?? GetUniqueDefaultUserName(parent);
            // Only the hash is stored; the plain password never reaches a field.
            this.password = Crypto.HashPwd(password);
            this.status = status;
            this.id = id;
            // Assigned through the property so the change handler is attached to the given list.
            Memberships = memberships;

            Parent = parent;
        }

        /// <summary>
        /// Trace with users "User" and "User1": "User" clashes and becomes "User1", the scan
        /// restarts, "User1" clashes and becomes "User2", and the next full scan finds no match.
        /// With null users the plain localized name is returned.
        /// </summary>
        private static string GetUniqueDefaultUserName(UserCollection users)
        {
            var defaultUserName = LocalizeDictionary.GetString("User");

            var candidateName = defaultUserName;

            var counter     = 0;
            var isUnique    = false;

            if (users != null)
            {
                // Appends a counter until no user has the name: "User", then "User1", "User2" and
                // so on; the scan restarts after each clash.
                while (!isUnique)
                {
                    isUnique = true;

                    foreach (var user in users)
                    {
                        isUnique = true;

                        if (user.Name == candidateName)
                        {
                            isUnique = false;
                            candidateName = defaultUserName + ++counter;
                            break;
                        }
                    }
                }
            }

            return candidateName;
        }

        /// <summary>
        /// Used by the built-in accounts' object initializers; memberships stays null unless the
        /// initializer sets it.
        /// </summary>
        private User()
        {
            Language = String.Empty;
            Token = String.Empty;
        }

        /// <summary>
        /// Copy blanks the password, so a clone's footprint differs from the original's.
        /// </summary>
        private User(User other)
        {
            Language = String.Empty;
            Token = String.Empty;
            Copy(other);
            // A clone starts with its current state as baseline, so it reports no changes until
            // edited.
            TakeFootPrint();
        }

        /// <summary>
        /// A Language value that is not a valid culture name makes the CultureInfo constructor
        /// throw rather than fall back.
        /// </summary>
        public System.Globalization.CultureInfo GetCulture()
        {
            if (!string.IsNullOrEmpty(Language))
                return new System.Globalization.CultureInfo(Language);

            if (LocalizeDictionary.Instance.Culture != null && !String.IsNullOrEmpty(LocalizeDictionary.Instance.Culture.Name))
                return LocalizeDictionary.Instance.Culture;

            // Order: the user's own language, then the current UI culture, then English.
            return Languages.GetCulture("En");
        }

        /// <summary>
        /// Null means no baseline yet; TakeFootPrint fills it.
        /// </summary>
        string footprint = null;

        public void TakeFootPrint()
        {
            footprint = GetFootprint();
        }

        /// <summary>
        /// Fields are appended with no separators, and memberships must be set, because the foreach
        /// throws on null. Token, LastUpdated and Connected are not included, so changing them is
        /// not seen as a change.
        /// </summary>
        string GetFootprint()
        {
            var sb = new StringBuilder();
            sb.Append(id);
            sb.Append(name);
            sb.Append(domain);
            sb.Append(icon);
            
            sb.Append(status);
            // The stored hash is included, so a password change, or a migration of its format,
            // shows up in HasChanges.
            sb.Append(password);
            sb.Append(Language);
            sb.Append(rulerUnit);
            // Colors append in WPF's "#AARRGGBB" form, so a change to any channel alters the
            // footprint.
            sb.Append(ThemeColor);
            sb.Append(customColor);

            foreach (var i in memberships)
                sb.Append(i);
            
            return sb.ToString();
        }

        public bool HasChanges()
        {
            // Before the first footprint is taken, a user never reports changes.
            return footprint != null && !string.Equals(footprint, GetFootprint());
        }

        /// <summary>
        /// Write produces this same 9-character form through Color.ToString, so the round trip
        /// keeps RGB but always reloads alpha as 255.
        /// </summary>
        private void Parse(string value, ref Color color)
        {
            // Expects "#AARRGGBB", 9 characters; alpha is skipped, so "#FF0097A6" gives
            // (0,0x97,0xA6). Other input leaves the color unchanged.
            if (value == null || value.Length != 9)
                return;

            try
            {
                color = Color.FromRgb(
                    Byte.Parse(value.Substring(3, 2), System.Globalization.NumberStyles.HexNumber),
                    Byte.Parse(value.Substring(5, 2), System.Globalization.NumberStyles.HexNumber),
                    Byte.Parse(value.Substring(7, 2), System.Globalization.NumberStyles.HexNumber));
            }
            catch (Exception e)
            {
                // A non-hex pair such as "#FF00ZZ00" throws inside Byte.Parse before FromRgb runs,
                // so the color keeps its previous value and only a trace is logged.
                Log.TraceException(e);
            }
        }

        /// <summary>
        /// The reader must be on the User element when called, because attributes are read from the
        /// current node before the subtree walk starts.
        /// </summary>
        public void Read(XmlReader xml)
        {
            var attribute = xml.GetAttribute("guid");
            // Blank attributes keep the field defaults; a malformed guid or status throws.
            if (!String.IsNullOrWhiteSpace(attribute))
                id = Guid.Parse(attribute);

            attribute = xml.GetAttribute("name");
            if (!String.IsNullOrWhiteSpace(attribute))
                name = attribute;

            attribute = xml.GetAttribute("icon");
            if (!String.IsNullOrWhiteSpace(attribute))
                icon = attribute;

            attribute = xml.GetAttribute("domain");
            if (!String.IsNullOrWhiteSpace(attribute))
                domain = attribute;

            // The stored value is kept as it is in the file, whether hashed or in a legacy format;
            // MigrateUser converts it afterwards.
            attribute = xml.GetAttribute("password");
            if (!String.IsNullOrWhiteSpace(attribute))
                password = attribute;

            attribute = xml.GetAttribute("language");
            if (!String.IsNullOrWhiteSpace(attribute))
                Language = attribute;

            attribute = xml.GetAttribute("status");
            if (!String.IsNullOrWhiteSpace(attribute))
                status = (UserStatus)Enum.Parse(typeof(UserStatus), attribute);
            
            attribute = xml.GetAttribute("ThemeColor");
            Parse(attribute, ref themeColor);

            attribute = xml.GetAttribute("CustomColor");
            Parse(attribute, ref customColor);

            attribute = xml.GetAttribute("rulerUnit");
            // A missing or unknown unit falls back to px.
            if (!Enum.TryParse<Unit>(attribute, out rulerUnit))
                rulerUnit = Unit.px;

            // A fresh list goes through the property so the handler is attached, and each Add
            // below then raises Memberships and Permissions.
            Memberships = new ObservableCollection<Guid>();

            // Walks the user element's subtree and stops once the reader leaves it, leaving the
            // reader on the next node after it.
            var myDepth = xml.Depth;
            // The first pass looks at the User element itself. For a self-closing element, Read
            // moves to a node at the same depth and the loop ends at once.
            do
            {
                if (xml.NodeType == XmlNodeType.Element)
                {
                    // Membership elements are picked up at any depth inside the user element;
                    // other elements are passed over.
                    if (xml.Name.Equals("Membership", StringComparison.InvariantCultureIgnoreCase))
                    {
                        attribute = xml.GetAttribute("groupRef");
                        if (!String.IsNullOrWhiteSpace(attribute))
                            memberships.Add(Guid.Parse(attribute));
                    }
                }
            }
            while (xml.Read() && xml.Depth > myDepth);
        }

        /// <summary>
        /// Crypto.MigratePwd sets the flag by reference when the stored format needed rewriting;
        /// the returned value replaces the field either way.
        /// </summary>
        internal bool MigrateUser()
        {
            var needMigration = false;

            password = Crypto.MigratePwd(password, ref needMigration);

            return needMigration;
        }

        /// <summary>
        /// Attributes that are only written when non-empty are ones that Read skips when blank, so
        /// leaving them out reloads the same defaults.
        /// </summary>
        internal void Write(XmlWriter xml)
        {
            xml.WriteStartElement("User");

            // The default Guid text form is what Read's Guid.Parse expects back.
            xml.WriteAttributeString("guid", id.ToString());
            xml.WriteAttributeString("name", name);

            if (!String.IsNullOrEmpty(domain))
                xml.WriteAttributeString("domain", domain);

            xml.WriteAttributeString("password", password);

            if (!String.IsNullOrEmpty(icon))
                xml.WriteAttributeString("icon", icon);

            xml.WriteAttributeString("status", status.ToString());

            if (!String.IsNullOrEmpty(Language))
                xml.WriteAttributeString("language", Language);

            // Written as the enum name, which Read's Enum.TryParse accepts; an unknown name
            // reloads as px.
            xml.WriteAttributeString("rulerUnit", rulerUnit.ToString());

            var theme = themeColor;
            xml.WriteAttributeString("ThemeColor", theme.ToString());

            var custom = customColor;
            xml.WriteAttributeString("CustomColor", custom.ToString());
                
            // Parent must be a UserCollection here, because of the cast, and AllGroupIds rebuilds
            // its list from the groups on every check.
            foreach (var membership in memberships)
            {
                // A membership is written only while its group still exists, so memberships of
                // deleted groups drop out on save; during migration all are kept.
                if (AllGroupIds.Contains(membership) || ((UserCollection)Parent).NeedMigration)
                {
                    xml.WriteStartElement("Membership");
                    xml.WriteAttributeString("groupRef", membership.ToString());
                    xml.WriteEndElement();
                }
            }
            
            xml.WriteEndElement();
        }

        /// <summary>
        /// Both ToString and Text show the user's name, so list displays and bindings show the same
        /// text.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }

        public string Text
        {
            get { return ToString(); }
        }

        /// <summary>
        /// Invalid with no parent or group, an empty name, or a name (case-insensitive) or id that
        /// another user in the parent also has.
        /// </summary>
        public bool IsValid()
        {
            // Checked in order: parent and at least one group, then a non-empty name, then
            // uniqueness among siblings.
            if (Parent == null || Memberships == null || Memberships.Count < 1)
                return false;

            if (string.IsNullOrEmpty(Name))
                return false;
            
            //Users:
            foreach (User item in Parent.Children)
            {
                //must have unique Name and Id attributes
                if (item != this && (String.Equals(Name, item.Name, StringComparison.InvariantCultureIgnoreCase) ||
                                     Object.Equals(Id, item.Id)))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Init runs on every refresh with a name built from the assembly name and this user's id,
        /// so users with the same id share one count.
        /// </summary>
        public void UpdateNetworkStatus()
        {
            // The named counter is shared across processes on the machine, so the count covers
            // every session of this user.
            _connectionCounter.Init("Global\\" + SystemVariables.AssemblyName + "-NetworkStatus:" + Id);

            var connectionCount = _connectionCounter.Count();

            switch (connectionCount)
            {
                case 0:
                    ConnectionToolTip = LocalizeDictionary.GetString("NoConnections");
                    break;
                case 1:
                    ConnectionToolTip = LocalizeDictionary.GetString("OneConnection");
                    break;
                default:
                    // The localized text carries a {0} placeholder; a count of 3 is inserted
                    // there.
                    ConnectionToolTip = String.Format(LocalizeDictionary.GetString("NumConnections"), connectionCount);
                    break;
            }

            Connected = connectionCount > 0;
        }

        /// <summary>
        /// The clone gets its own membership list, so edits to it do not reach this user.
        /// </summary>
        public override object Clone()
        {
            return new User(this);
        }

        void Copy(User other)
        {
            id = other.Id;
            // Name, Domain, Password and Status go through setters and raise notices on the clone,
            // while id and icon are set as fields without notice.
            Name = other.Name;
            Domain = other.Domain;
            // Clones never carry the password hash.
            Password = String.Empty;
            Status = other.Status;
            RulerUnit = other.RulerUnit;
            Language = other.Language;
            CustomColor = other.customColor;
            ThemeColor = other.ThemeColor;
            icon = other.icon;
            // The clone's list is assigned to the field directly, so no change handler is attached
            // to it.
            memberships = other.Memberships != null ? new ObservableCollection<Guid>(other.Memberships) : new ObservableCollection<Guid>();
            // Clones always start unselected, whatever the original's selection.
            IsSelected = false;
        }

        public bool IsAdmin => IsAdminUser(id);

        public bool IsAuto => IsAutomaticUser(id);

        public bool IsServer => IsServerUser(id);

        /// <summary>
        /// Trace with groups {A, B} and others {B}: A finds no match, B matches, and the result is
        /// true. If others is empty and there is no parent, AllGroupIds is empty and the result is
        /// false.
        /// </summary>
        public bool ShareMembership(IEnumerable<Guid> otherGuids)
        {
            if (memberships == null)
                return false;

            if (otherGuids == null)
                return false;

            // An empty list means "any known group", so the test matches any user in an existing
            // group.
            if (otherGuids.Count() == 0)
                otherGuids = AllGroupIds;

            var anyMatch = false;

            foreach (var guid in memberships)
            {
                foreach (var otherGuid in otherGuids)
                {
                    if (guid == otherGuid)
                    {
                        anyMatch = true;
                        // Only the inner loop is left; the outer loop keeps going, but the result
                        // is already fixed at true.
                        break;
                    }
                }
            }

            return anyMatch;
        }

        /// <summary>
        /// Brings this instance in line with another user's values; memberships are copied to a new
        /// list without the change handler and without notice.
        /// </summary>
        public override void Update(HierarchicalData data)
        {
            if (!(data is User other))
                return;

            // Goes through the Id setter, so no notice is raised for an id change.
            if (id != other.Id)
                Id = other.Id;

            Name = other.Name;
            Domain = other.Domain;

            // Unlike Copy, this carries the other user's password value across unchanged.
            if (password != other.Password)
                Password = other.Password;

            Status = other.Status;

            // RulerUnit, Language's backing choice aside, and the colors are assigned so that only
            // Language raises nothing extra; the three field writes raise no notices.
            if (rulerUnit != other.RulerUnit)
                rulerUnit = other.RulerUnit;

            if (Language != other.Language)
                Language = other.Language;

            if (themeColor != other.ThemeColor)
                themeColor = other.ThemeColor;

            if (customColor != other.CustomColor)
                customColor = other.CustomColor;

            // The other user's raw icon key is passed in, not its resolved path, and the setter
            // raises IconPath only if it differs.
            IconPath = other.icon;

            memberships = other.Memberships != null ? new ObservableCollection<Guid>(other.Memberships) : new ObservableCollection<Guid>();
        }
    }
}
