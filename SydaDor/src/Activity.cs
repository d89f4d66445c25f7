/*
 * Models one workflow step of a managed project as a node in a hierarchical tree, with an
 * identity, a name, an execution mode such as Manual or Auto, and the group ids allowed to work
 * it. State comes in through a constructor, either from an XmlReader via Read or from explicit
 * values, and Write emits the same XML shape back. Each constructor and Write take a footprint
 * string, and HasChanges compares the current id, mode and groups against it. The authorization
 * queries and the AuthorizedGroup shortcut all read the one AuthorizedGroupRefs collection, whose
 * edits raise property-change notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Windows.Media;
using System.Windows;
using WPFLocalizeExtension.Engine;
using IPSxCore;

namespace SydaDor
{
    [DataContract]
    public class Activity : HierarchicalData, INotifyPropertyChanged
    {
        #region Member Variables

        /// <summary>
        /// Comes from the constructor arguments or the guid attribute in Read, or is a fresh Guid
        /// when built without XML.
        /// </summary>
        private Guid id;
        private string name;
        private ExecutionMode executionMode;
        /// <summary>
        /// Cache for IsManual and IsAutomatic: each getter recomputes it from executionMode, and
        /// each setter compares against the last computed value.
        /// </summary>
        private bool isManual = false;
        private bool isAutomatic = false;
        /// <summary>
        /// Snapshot string from TakeFootprint; while it is null, HasChanges reports false.
        /// </summary>
        private string footprint = null;
        /// <summary>
        /// Starts empty, and AuthorizedGroup reads an empty list as open to all users.
        /// </summary>
        private ObservableCollection<Guid> authorizedGroupRefs = new ObservableCollection<Guid>();

        #endregion

        #region Properties

        public override string DisplayName
        {
            get
            {
                // The localized resource key is the raw name with an Activity prefix, so name
                // Capture looks up ActivityCapture.
                return LocalizeDictionary.GetString(@"Activity" + name);
            }
        }

        public override bool IsMovable
        {
            get
            {
                return false;
            }
        }

        public override ImageSource Icon
        {
            get
            {
                return Application.Current.TryFindResource(@"ActivitySmallImage") as ImageSource;
            }
        }

        public override Guid Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// Serialized under the name Id as the 16-byte array form of the Guid; the setter rebuilds
        /// the Guid from those bytes, and the Guid constructor needs exactly 16 of them.
        /// </summary>
        [DataMember(Name = "Id")]
        private byte[] IdBytes
        {
            get
            {
                return Id.ToByteArray();
            }
            set
            {
                Id = new Guid(value);
            }
        }

        [DataMember]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Assigns only on a real change and raises no notification, unlike ExecutionMode.
                if (!string.Equals(name, value))
                {
                    name = value;
                }
            }
        }

        [DataMember]
        public ExecutionMode ExecutionMode
        {
            get
            {
                return executionMode;
            }
            set
            {
                if (value != executionMode)
                {
                    executionMode = value;
                }

                // Raised even when the value is unchanged, so bindings refresh on every
                // assignment, including those made by IsManual, IsAutomatic and AuthorizedGroup.
                OnPropertyChanged(@"ExecutionMode");
            }
        }

        public bool IsAuthorized
        {
            get
            {
                // With no current user nobody is authorized; IsAuthorizedFor does the opposite for
                // a null user.
                if (ProjectManager.CurrentUser == null)
                {
                    return false;
                }

                return ProjectManager.CurrentUser.ShareMembership(AuthorizedGroupRefs);
            }
        }

        public bool IsServiceAuthorized
        {
            get
            {
                // A null or empty list gives false here, although AuthorizedGroup treats an empty
                // list as all users.
                if (AuthorizedGroupRefs == null || !AuthorizedGroupRefs.Any())
                {
                    return false;
                }

                return AuthorizedGroupRefs.Contains(Group.ServiceGroup.Id);
            }
        }

        public bool IsServerAuthorized
        {
            get
            {
                if (AuthorizedGroupRefs == null || !AuthorizedGroupRefs.Any())
                {
                    return false;
                }

                return AuthorizedGroupRefs.Contains(Group.ServerGroup.Id);
            }
        }

        /// <summary>
        /// The batches of the owning managed project that the current user holds (checked out to
        /// them), whichever activity they have reached: the desktop checks in and discards those.
        /// </summary>
        public IEnumerable<ManagedBatch> ManagedBatches =>
            (Parent?.Parent as ManagedProject)?.Batches.Where(b => b.Owner != null && b.Owner.Id == ProjectManager.CurrentUser?.Id) ?? Enumerable.Empty<ManagedBatch>();

        public bool IsAuthorizedFor(User user)
        {
            // A null user is granted access, the reverse of IsAuthorized when there is no current
            // user.
            if (user != null)
            {
                return user.ShareMembership(AuthorizedGroupRefs);
            }
            else
            {
                return true;
            }
        }

        public bool IsManual
        {
            get
            {
                // Recomputed from executionMode on every read, which also refreshes the cache the
                // setter compares against.
                isManual = ((executionMode == ExecutionMode.Manual) ? true : false);
                return isManual;
            }
            set
            {
                // -> No changes
                if (isManual == value)
                {
                    return;
                }

                // True selects Manual and false selects Auto; the ExecutionMode setter raises its
                // own notification before IsManual is raised.
                if (value == true)
                {
                    ExecutionMode = ExecutionMode.Manual;
                }
                else
                {
                    ExecutionMode = ExecutionMode.Auto;
                }

                OnPropertyChanged(@"IsManual");
            }
        }

        public bool IsAutomatic
        {
            get
            {
                isAutomatic = ((executionMode == ExecutionMode.Auto) ? true : false);
                return isAutomatic;
            }
            set
            {
                // -> No changes
                if (isAutomatic == value)
                {
                    return;
                }

                // Mirror of IsManual: true selects Auto, false selects Manual.
                if (value == true)
                {
                    ExecutionMode = ExecutionMode.Auto;
                }
                else
                {
                    ExecutionMode = ExecutionMode.Manual;
                }

                OnPropertyChanged(@"IsAutomatic");
            }
        }

        public bool IsCapture
        {
            get
            {
                // Compares the raw name case-insensitively, so a stored name of capture also
                // matches; the name lookups in ActivityCollection are case-sensitive.
                return string.Equals(name, @"Capture", StringComparison.InvariantCultureIgnoreCase);
            }
        }

        public bool IsValidation
        {
            get
            {
                return string.Equals(name, @"Validation", StringComparison.InvariantCultureIgnoreCase);
            }
        }

        public bool IsExportation
        {
            get
            {
                return string.Equals(name, @"Exportation", StringComparison.InvariantCultureIgnoreCase);
            }
        }

        [DataMember]
        public ObservableCollection<Guid> AuthorizedGroupRefs
        {
            get
            {
                return authorizedGroupRefs;
            }
            set
            {
                if (authorizedGroupRefs == value)
                {
                    return;
                }

                // Moves the CollectionChanged handler from the old list to the new one, so
                // in-place edits on whichever list is current raise the AuthorizedGroupRefs
                // notification; null is accepted and leaves no subscription.
                if (authorizedGroupRefs != null)
                {
                    this.authorizedGroupRefs.CollectionChanged -= this.OnAuthorizeGroupRefsCollectionChanged;
                }

                authorizedGroupRefs = value;

                if (authorizedGroupRefs != null)
                {
                    this.authorizedGroupRefs.CollectionChanged += this.OnAuthorizeGroupRefsCollectionChanged;
                }

                OnPropertyChanged(@"AuthorizedGroupRefs");
            }
        }

        public Guid AuthorizedGroup
        {
            get
            {
                // Only the first entry is reported, and an empty list stands for all users.
                if (AuthorizedGroupRefs.Count == 0)
                {
                    return Group.AllUserId;
                }

                // When background processing is unavailable, an Exportation activity whose first
                // entry equals User.ServerUserId reports the all-users id instead.
                if (IsExportation && AuthorizedGroupRefs[0] == User.ServerUserId && !Feature.HasBackgroundProcessing())
                {
                    return Group.AllUserId;
                }

                return AuthorizedGroupRefs[0];

            }
            set
            {
                // Goes through the property setter, so the new list gets the change handler and a
                // notification; the all-users id is stored as an empty list, which the getter maps
                // back to AllUserId.
                AuthorizedGroupRefs = new ObservableCollection<Guid>();
                if (value != Group.AllUserId)
                {
                    this.authorizedGroupRefs.Add(value);
                }

                // Assure the automatic activities have the right execution mode
                if (value == Group.ServerGroupId || value == Group.ServiceGroupId)
                {
                    ExecutionMode = ExecutionMode.Auto;
                }
                else
                {
                    // Any other id forces Manual: setting AllUserId leaves an empty list and
                    // Manual mode, while setting ServiceGroupId stores that id and forces Auto.
                    ExecutionMode = ExecutionMode.Manual;
                }

                OnPropertyChanged(@"AuthorizedGroup");
            }
        }

        private ManagedProject ActivityProject
        {
            get
            {
                // Walks up through any number of ancestors, whereas ManagedBatches expects the
                // project exactly two levels up.
                return this.FindAncestorOfType<ManagedProject>();
            }
        }
        #endregion

        #region Constructors
        public Activity(XmlReader xml, ActivityCollection parent)
        {
            if (xml != null)
            {
                // Read fills id, name, mode and groups from the reader; without XML the activity
                // gets a fresh id, Auto mode, no name and no groups.
                Read(xml);
            }
            else
            {
                id = Guid.NewGuid();
                executionMode = ExecutionMode.Auto;
            }

            // Set after the data is loaded; ActivityCollection keeps no reference to the
            // activities it constructs, so this assignment is the only link the shown code makes
            // to the collection.
            Parent = parent;
            // Taken last so a freshly built activity reports no changes.
            footprint = TakeFootprint();
        }

        public Activity(ActivityCollection parent, Activity other)
        {
            // Keeps the same id, so the copy and its source match each other in Id-based lookups
            // such as NextActivity and GetActivityIndex.
            id = other.id;
            name = other.name;
            executionMode = other.executionMode;
            // Ids are copied one by one into this activity's own list, so later edits to either
            // list leave the other alone.
            foreach (var gId in other.authorizedGroupRefs)
            {
                this.authorizedGroupRefs.Add(gId);
            }

            Parent = parent;
            footprint = TakeFootprint();
        }

        public Activity(ActivityCollection parent, string name, ExecutionMode mode, Guid[] gids)
        {
            id = Guid.NewGuid();
            this.name = name;
            executionMode = mode;
            // A null array leaves no groups, which AuthorizedGroup reports as all users.
            if (gids != null)
            {
                foreach (var gid in gids)
                {
                    this.authorizedGroupRefs.Add(gid);
                }
            }

            Parent = parent;
            footprint = TakeFootprint();
        }

        public Activity(ActivityCollection parent)
            : this(null, parent)
        {
        }
        #endregion

        #region Members

        private string TakeFootprint()
        {
            // Concatenates the id, the mode and each group id in order, leaving out the name;
            // renaming alone never makes HasChanges true, while reordering groups does.
            var hasher = new System.Text.StringBuilder();
            hasher.Append(id);
            hasher.Append(ExecutionMode);
            foreach (var g in AuthorizedGroupRefs)
            {
                hasher.Append(g);
            }
            return hasher.ToString();
        }

        public bool HasChanges()
        {
            if (footprint == null)
            {
                return false;
            }
            // Compares against the snapshot from construction or the last Write.
            return !string.Equals(footprint, TakeFootprint());
        }

        public void Read(XmlReader xml)
        {
            // Each attribute is optional, and an absent or blank one leaves the field as it was; a
            // malformed guid or an unknown mode name makes Guid.Parse or Enum.Parse throw.
            string guid = xml.GetAttribute(@"guid");
            string name = xml.GetAttribute(@"name");
            string mode = xml.GetAttribute(@"mode");
            if (!string.IsNullOrWhiteSpace(guid))
            {
                id = Guid.Parse(guid);
            }
            if (!string.IsNullOrWhiteSpace(name))
            {
                this.name = name;
            }
            if (!string.IsNullOrWhiteSpace(mode))
            {
                executionMode = (ExecutionMode)Enum.Parse(typeof(ExecutionMode), mode);
            }
            // Subscribed before the child loop, so each group id added below raises an
            // AuthorizedGroupRefs notification.
            this.authorizedGroupRefs.CollectionChanged += this.OnAuthorizeGroupRefsCollectionChanged;
            // Starts on the Activity element itself and reads until the reader leaves its subtree,
            // which leaves the reader on the next node at the same or a shallower depth.
            var initial = xml.Depth;
            do
            {
                if (xml.NodeType == XmlNodeType.Element)
                {
                    if (xml.Name.Equals(@"AuthorizedGroup", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string groupRef = xml.GetAttribute(@"groupRef");
                        if (!string.IsNullOrWhiteSpace(groupRef))
                        {
                            Guid gid = Group.AllUserId;
                            // When background processing is unavailable, an Exportation activity
                            // that names the service group is loaded as all users.
                            if (Guid.TryParse(groupRef, out gid) && IsExportation && gid == Group.ServiceGroupId && !Feature.HasBackgroundProcessing())
                            {
                                gid = Group.AllUserId;
                            }
                            this.authorizedGroupRefs.Add(gid);
                        }
                    }
                }
            }
            while (xml.Read() && (xml.Depth > initial));
        }

        internal void Write(XmlWriter xml)
        {
            xml.WriteStartElement(@"Activity");
            xml.WriteAttributeString(@"guid", id.ToString());
            xml.WriteAttributeString(@"name", name);
            // Auto is the mode left unwritten, and Read then keeps the mode field as it already
            // stands.
            if (executionMode != ExecutionMode.Auto)
            {
                xml.WriteAttributeString(@"mode", executionMode.ToString());
            }
            if (authorizedGroupRefs != null)
            {
                foreach (var groupRef in authorizedGroupRefs)
                {
                    xml.WriteStartElement(@"AuthorizedGroup");
                    xml.WriteAttributeString(@"groupRef", groupRef.ToString());
                    xml.WriteEndElement();
                }
            }
            xml.WriteEndElement();
            // Refreshes the snapshot so HasChanges stays false until the next change to id, mode
            // or groups.
            footprint = TakeFootprint();
        }
        #endregion

        private void OnAuthorizeGroupRefsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Every add, remove or reset on the list is reported as a change of the whole
            // AuthorizedGroupRefs property.
            OnPropertyChanged(@"AuthorizedGroupRefs");
        }
        #region Overrides

        public override string ToString()
        {
            // Returns the raw, unlocalized name; LocalizedName gives the localized form.
            return name;
        }

        public override string LocalizedName
        {
            get
            {
                return DisplayName;
            }
        }
        #endregion
    }
}
