/*
 * Represents the user groups of a project manager. Each Group carries an id, a name, an icon key,
 * a description and a set of permission ids, and a GroupPermission presents one permission with an
 * Active flag that edits that set. Groups load from and save to XML and serialize through
 * DataContract, with the id sent as bytes. They look up permissions and members through their
 * nearest ProjectManager ancestor. TakeFootPrint captures a footprint string so that HasChanges
 * can report edits made after that moment, and three shared built-in groups are created on first
 * use with fixed ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using IPSxCore;
using Engine = WPFLocalizeExtension.Engine;

namespace SydaDor
{
    [DataContract(IsReference = true)]
    public class Group : HierarchicalData
    {
        #region Constants

        /// <summary>
        /// Fixed ids for the built-in groups below and for the supervisors group that IsSupervisors
        /// tests.
        /// </summary>
        public static readonly Guid AllUserId = Guid.Parse("{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}");
        public static readonly Guid ServerGroupId = Guid.Parse("{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFF0}");
        public static readonly Guid ServiceGroupId = Guid.Parse("{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFF1}");
        public static readonly Guid SupervisorsId = Guid.Parse("0e748814-dbdb-45a9-be44-5a4fbd97fe6b");

        #endregion

        #region Fields

        private Guid id;
        private string name;
        private string description;
        private string icon;
        private ObservableCollection<GroupPermission> groupPermissions;
        /// <summary>
        /// Snapshot string taken by TakeFootPrint. While it is null, HasChanges reports false.
        /// </summary>
        private string footprint;

        #endregion

        #region Properties (HierarchicalData)

        public override string DisplayName
        {
            get { return Name; }
            // The Name setter already raises both notifications, so each one fires twice per
            // assignment here.
            set
            {
                Name = value;
                OnPropertyChanged("Name");
                OnPropertyChanged("DisplayName");
            }
        }

        public override ImageSource Icon { get { return Application.Current.TryFindResource("GroupSmallImage") as ImageSource; } }

        /// <summary>
        /// The error state follows IsValid. An empty name, a missing parent, or a sibling with the
        /// same name or id marks the node.
        /// </summary>
        public override bool HasError
        {
            get
            {
                return !IsValid();
            }
        }
        
        public override Guid Id
        {
            get { return id; }
            set { id = value; }
        }
        #endregion



        #region Properties (Serialization Proxies)

        /// <summary>
        /// DataContract carries the id as its 16-byte array form and rebuilds the Guid on
        /// deserialization.
        /// </summary>
        [DataMember(Name = "Id")] 
        private byte[] IdBytes { get { return Id.ToByteArray(); } set { Id = new Guid(value); } }

        [DataMember]
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
                OnPropertyChanged("DisplayName");
            }
        }

        [DataMember]
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// The getter resolves a resource key rather than returning the stored value. With no icon
        /// it gives GroupSmallImage. Otherwise it tries the custom icon lookup; if that yields
        /// nothing or the default, it uses the stored name when the application has a resource with
        /// that key. Any remaining null becomes GroupSmallImage. Copy and Update pass this resolved
        /// key back into the setter.
        /// </summary>
        public string IconPath
        {
            get
            {
                string rval = "GroupSmallImage";

                if (string.IsNullOrEmpty(icon))
                    return rval;

                rval = SystemVariables.FindGroupCustomIcon(icon);

                if ((rval == null || rval == "GroupSmallImage") && Application.Current != null && Application.Current.TryFindResource(icon) != null)
                    rval = icon;
                
                return rval ?? "GroupSmallImage";
            }
            set
            {
                if (icon == value)
                    return;
                icon = value;
                OnPropertyChanged("IconPath");
            }
        }

        [DataMember]
        public ObservableCollection<Guid> Permissions { get; set; }

        public PermissionCollection AllPermissions => this.FindAncestorOfType<ProjectManager>().Permissions;

        /// <summary>
        /// Each read clears and refills the same collection instead of making a new one, so bound
        /// views keep a single instance. It holds one entry per permission of the ancestor
        /// ProjectManager, marked Active when that id is in Permissions. Without an ancestor it
        /// stays empty.
        /// </summary>
        public IEnumerable<GroupPermission> GroupPermissions
        {
            get
            {
                if(groupPermissions == null)
                    groupPermissions =  new ObservableCollection<GroupPermission>();
                else
                    groupPermissions.Clear();

                if (this.FindAncestorOfType<ProjectManager>() == null)
                    return groupPermissions;
                foreach (Permission permission in this.FindAncestorOfType<ProjectManager>().Permissions)
                    groupPermissions.Add(new GroupPermission(this, permission.Id, Permissions.Contains(permission.Id)));
                return groupPermissions;
            }
        }

        /// <summary>
        /// Only raises the notification. Bound views then read GroupPermissions again, which
        /// rebuilds it.
        /// </summary>
        public void UpdatePermissions()
        {
            OnPropertyChanged("GroupPermissions");
        }

        /// <summary>
        /// Membership lives in the ProjectManager, keyed by this group's id; the group stores no
        /// members itself.
        /// </summary>
        public IEnumerable<Guid> Members
        {
            get { return this.FindAncestorOfType<ProjectManager>().FindGroupMembers(Id); }
            set
            {
                this.FindAncestorOfType<ProjectManager>().SetGroupMembers(Id, value);
                OnPropertyChanged("Members");
            }
        }

        public void RefreshMembers()
        {
            OnPropertyChanged("Members");
        }

        #endregion



        #region Constructors

        public Group()
        {
        }

        public Group(XmlReader xml, GroupCollection parent)
        {
            Read(xml);
            Parent = parent;
        }

        /// <summary>
        /// Builds a group with a freshly generated id. A null name becomes the first free default
        /// name among the parent's groups.
        /// </summary>
        public Group(string name, string description, ObservableCollection<Guid> permissions, GroupCollection parent)
        {
            do
            {
                id = Guid.NewGuid();
            } while (id.Equals(Guid.Empty));

            this.name = name ?? GetUniqueDefaultGroupName(parent);
            this.description = description;
            Permissions = permissions;
            Parent = parent;
        }

        /// <summary>
        /// Starts from the localized base name and appends 1, 2 and so on until no group has that
        /// exact name, restarting the scan after each bump. Example: with groups named Group and
        /// Group1, the candidate goes from Group to Group1 to Group2. A null collection returns the
        /// base name.
        /// </summary>
        private static string GetUniqueDefaultGroupName(GroupCollection groups)
        {            
            var name = Engine.LocalizeDictionary.GetString("Group");
            var result = name;
            var count = 0;

            if (groups != null)
            {
                var done = false;
                while (!done)
                {
                    done = true;
                    foreach (var group in groups)
                    {
                        done = true;
                        if (group.Name != result) continue;
                        done = false;
                        result = name + (++count);
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Used by Clone. It copies the fields, then takes a footprint, so the clone reports no
        /// changes until it is edited.
        /// </summary>
        private Group(Group other)
        {
            Copy(other);
            TakeFootPrint();
        }

        #endregion

        internal void TakeFootPrint()
        {
            footprint = GetFootprint();
        }

        /// <summary>
        /// Concatenates the id, name, icon key, description and each permission id in order.
        /// Reordering the permissions therefore also counts as a change.
        /// </summary>
        private string GetFootprint()
        {
            StringBuilder fp =  new StringBuilder();
            fp.Append(id);
            fp.Append(name);
            fp.Append(icon);
            fp.Append(description);
            foreach (var permission in Permissions)
            {
                fp.Append(permission);
            }

            return fp.ToString();
        }

        /// <summary>
        /// Returns false when no footprint was taken; otherwise it compares the snapshot with the
        /// current state.
        /// </summary>
        public bool HasChanges()
        {
            return footprint != null && !string.Equals(footprint, GetFootprint());
        }

        #region Publics

        /// <summary>
        /// Reads the current Group element. The guid, name and icon attributes override the fields
        /// only when present and not blank. Permissions is replaced every time, so earlier
        /// permission ids are lost. Child elements are scanned until the depth returns: Description
        /// takes its text from CDATA nodes only, and each Permission element adds its permissionRef
        /// id.
        /// </summary>
        public void Read(XmlReader xml)
        {
            var guid = xml.GetAttribute("guid");
            var name = xml.GetAttribute("name");
            var icon = xml.GetAttribute("icon");
            if (!string.IsNullOrWhiteSpace(guid))
                id = Guid.Parse(guid);
            if (!string.IsNullOrWhiteSpace(name))
                this.name = name;
            if (!string.IsNullOrWhiteSpace(icon))
                this.icon = icon;
            Permissions = new ObservableCollection<Guid>();

            var depth = xml.Depth;
            do
            {
                if (xml.NodeType != XmlNodeType.Element)
                    continue;
                if (xml.Name.Equals("Description", StringComparison.InvariantCultureIgnoreCase))
                {
                    var descriptionDepth = xml.Depth;
                    // This inner scan stays within the Description element and stops if the reader
                    // runs out.
                    do
                    {
                        if (xml.NodeType == XmlNodeType.CDATA)
                            description = xml.Value;

                        if (xml.Read()) 
                            continue;
                        break;
                    } while (xml.Depth > descriptionDepth);
                    continue;
                }

                if (!xml.Name.Equals("Permission", StringComparison.InvariantCultureIgnoreCase))
                    continue;
                var permission = xml.GetAttribute("permissionRef");
                if (!string.IsNullOrWhiteSpace(permission))
                    Permissions.Add(Guid.Parse(permission));
            } while (xml.Read() && xml.Depth > depth);
        }

        /// <summary>
        /// Permissions are written from GroupPermissions, so only ids known to the ancestor
        /// ProjectManager are saved. With no ancestor, no Permission elements are written.
        /// </summary>
        internal void Write(XmlWriter xml)
        {
            xml.WriteStartElement("Group");
            xml.WriteAttributeString("guid", id.ToString());
            xml.WriteAttributeString("name", name);
            if (!string.IsNullOrEmpty(icon))
                xml.WriteAttributeString("icon", icon);

            xml.WriteStartElement("Description");
            xml.WriteCData(description);
            xml.WriteEndElement();

            foreach (GroupPermission p in GroupPermissions)
                if (p.Active)
                {
                    xml.WriteStartElement("Permission");
                    xml.WriteAttributeString("permissionRef", p.PermissionId.ToString());
                    xml.WriteEndElement();
                }

            xml.WriteEndElement();
        }

        #endregion

        #region Static methods and properties

        /// <summary>
        /// Each built-in group is created on first access with a localized name and a fixed id. It
        /// has no parent and is shared by every caller.
        /// </summary>
        private static Group allUserGroup;
        public static Group AllUserGroup
        {
            get
            {
                if (allUserGroup == null)
                {
                    allUserGroup = new Group();
                    allUserGroup.DisplayName = Engine.LocalizeDictionary.GetString("All");
                    allUserGroup.id = AllUserId;
                }

                return allUserGroup;
            }
        }
        private static Group serverGroup;
        public static Group ServerGroup
        {
            get
            {
                if (serverGroup == null)
                {
                    serverGroup = new Group();
                    serverGroup.DisplayName = Engine.LocalizeDictionary.GetString("Server");
                    serverGroup.id = ServerGroupId;
                    serverGroup.IconPath = "ServerImage";
                }

                return serverGroup;
            }
        }
        private static Group serviceGroup;
        public static Group ServiceGroup
        {
            get
            {
                if (serviceGroup == null)
                {
                    serviceGroup = new Group();
                    serviceGroup.DisplayName = Engine.LocalizeDictionary.GetString("Service");
                    serviceGroup.id = ServiceGroupId;
                    serviceGroup.IconPath = "ServiceImage";
                }

                return serviceGroup;
            }
        }


        #endregion

        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// Requires a non-empty name, a parent, and no other sibling that shares the name (ignoring
        /// case) or the id. Example: siblings named Admins and admins make both invalid. A group
        /// without a parent, such as the built-in ones, is always invalid.
        /// </summary>
        public bool IsValid()
        {
            if (String.IsNullOrEmpty(Name))
                return false;
            if (Parent != null)
            {
                foreach (Group group in Parent.Children)
                {
                    // Check for all but ourselves!
                    if (group != this )
                    {
                        if (String.Equals(Name, group.Name, StringComparison.InvariantCultureIgnoreCase))
                            return false;
                        else 
                            if (object.Equals(Id,group.Id))
                                return false;
                    }
                }
            }
            else
                return false;
            return true;
        }

        #region IPropertiesExtender

        public bool IsSupervisors
        {
            get
            {
                return id == SupervisorsId;
            }
        }
        #endregion

        #region ICloneable

        public override object Clone()
        {
            return new Group(this);
        }

        /// <summary>
        /// Permissions are copied into a new collection, so edits on the clone do not reach the
        /// source. IsSelected is reset.
        /// </summary>
        private void Copy(Group other)
        {
            id = other.Id;
            Name = other.Name;
            Description = other.description;
            IconPath = other.IconPath;
            Permissions = other.Permissions != null ? new ObservableCollection<Guid>(other.Permissions) : new ObservableCollection<Guid>();
            IsSelected = false;
        }

        /// <summary>
        /// Ignores anything that is not a Group. Fields are assigned only when they differ, which
        /// avoids needless notifications, while Permissions is always replaced with a copy.
        /// </summary>
        public override void Update(HierarchicalData otherData)
        {
            if (!(otherData is Group))
                return;

            var update = otherData as Group;

            if (id != update.Id)
                id = update.Id;
            if (name != update.Name)
                Name = update.Name;
            if (description != update.Description)
                Description = update.Description;
            if (IconPath != update.IconPath)
                IconPath = update.IconPath;
            Permissions = update.Permissions != null ? new ObservableCollection<Guid>(update.Permissions) : new ObservableCollection<Guid>();

        }
        #endregion
    }

    /// <summary>
    /// Pairs one permission id with a flag. Setting Active writes straight into the owning group's
    /// Permissions.
    /// </summary>
    [DataContract]
    public class GroupPermission
    {
        private bool active;
        private Group group;

        public GroupPermission(Group group, Guid permissionId, bool active)
        {
            this.group = group;
            this.PermissionId = permissionId;
            this.active = active;
        }

        [DataMember]
        public Guid PermissionId { get; set; }

        [DataMember]
        public bool Active
        {
            get { return active; }
            set
            {
                active = value;
                if (active)
                    group.Permissions.Add(PermissionId);
                else
                    group.Permissions.Remove(PermissionId);
            }
        }
    }
}
