/*
 * Keeps the repository's view of one project in a ManagedProject that raises change notices. It is
 * saved and loaded both as a data contract and as XML through Read and Write.
 * ManagedProjectCollection merges a fresh list into the current one by id, updating each project
 * already there in place so that bound views keep their objects. ManagedProjectTO copies the
 * fields that the project lists show. BatchSnapshot rebuilds each batch's state from file names
 * alone, and UpdateStatistics turns those snapshots into the on-hold and on-error counts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using IPSxCore;

namespace SydaDor
{
    /// <summary>
    /// A project as the repository manages it: its identity, sharing, workflow (activities),
    /// batches, versions and service statistics. Stored as "Projects\&lt;id&gt;.ipmx" in the
    /// repository; the project files themselves are in the folder "Projects\&lt;id&gt;".
    /// </summary>
    [DataContract(IsReference = true)]
    public class ManagedProject : HierarchicalData, IComparable<ManagedProject>
    {
        private string _name = string.Empty;
        private User _owner;
        private ActivityCollection _activities;
        private BatchCollection _batches;
        private VersionCollection _versions;
        /// <summary>
        /// The day TodayCounter last counted. It starts as today so a new project does not reset on
        /// its first Increment, and it is saved as "counterDay".
        /// </summary>
        private DateTime _lastCounterDay = DateTime.Today;

        /// <summary>
        /// Versions stays null until CreateVersions runs, so LastVersion returns null and Write
        /// leaves out the Versions element.
        /// </summary>
        public ManagedProject()
        {
            Id = Guid.NewGuid();
            ModificationDateTime = DateTime.UtcNow;
            Activities = new ActivityCollection(this);
            Batches = new BatchCollection(this);
            Counter = new BatchCounter();
            TodayCounter = new BatchCounter();
        }

        /// <summary>A new managed project for project: same id, name and workflow.</summary>
        public ManagedProject(Project project) : this()
        {
            // An empty Guid on the project means it has no id yet, so the fresh id from this() is
            // kept.
            if (project.Guid != Guid.Empty)
                Id = project.Guid;
            UpdateFromCProject(project);
            // Replaces the UtcNow that this() set with the project's own modification date,
            // falling back to now only when that date is null.
            Touch(project);
        }

        public ManagedProject(XmlReader xml, ManagedProjectCollection parent) : this()
        {
            Read(xml);
            // Parent is set only after Read has filled the fields from the XML.
            Parent = parent;
        }

        /// <summary>
        /// The contract stores Id as its 16 bytes under the name "Id"; the setter rebuilds the
        /// Guid, and an array of any other length makes the Guid constructor throw.
        /// </summary>
        [DataMember(Name = "Id")]
        private byte[] IdBytes { get { return Id.ToByteArray(); } set { Id = new Guid(value); } }

        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                // Skipping equal values avoids change notices when nothing changed; DisplayName is
                // notified too because it reads Name.
                if (_name == value)
                    return;
                _name = value;
                OnPropertyChanged("Name");
                OnPropertyChanged("DisplayName");
            }
        }

        public override string DisplayName
        {
            get { return Name; }
            set { Name = value; }
        }

        /// <summary>
        /// Null when there is no running Application or the resource is not found, since
        /// TryFindResource returns null and the as cast keeps it null.
        /// </summary>
        public override ImageSource Icon => Application.Current?.TryFindResource("ProjectSmallImage") as ImageSource;

        /// <summary>The user holding the project's exclusive lock; null when not locked.</summary>
        [DataMember]
        public User Owner
        {
            get { return _owner; }
            set
            {
                // Raises notices on every assignment, even of the same user, including the copy
                // made by ManagedProjectCollection.Update.
                _owner = value;
                OnPropertyChanged("Owner");
                OnPropertyChanged("IsLocked");
            }
        }

        public bool IsLocked => Owner != null;

        [DataMember] public bool ShareProject { get; set; }
        [DataMember] public bool Invoice { get; set; }
        [DataMember] public DateTime ModificationDateTime { get; set; }
        [DataMember] public string ErrorMessage { get; set; }

        [DataMember]
        public ActivityCollection Activities
        {
            get { return _activities; }
            // The setter also points the collection's Parent back at this project, so collections
            // that are assigned or deserialized stay attached.
            set { _activities = value; if (_activities != null) _activities.Parent = this; }
        }

        [DataMember]
        public BatchCollection Batches
        {
            get { return _batches; }
            set { _batches = value; if (_batches != null) _batches.Parent = this; }
        }

        [DataMember]
        public VersionCollection Versions
        {
            get { return _versions; }
            set { _versions = value; if (_versions != null) _versions.Parent = this; }
        }

        public void CreateVersions()
        {
            Versions = new VersionCollection(this);
        }

        /// <summary>The highest version (major, then minor); null without versions.</summary>
        public Version LastVersion
        {
            get
            {
                if (Versions == null)
                    return null;
                // Orders by Major, then Minor, and takes the last. OrderBy is stable, so among
                // equal versions the one later in the collection wins; an empty collection gives
                // null.
                return Versions.OrderBy(v => v.Major).ThenBy(v => v.Minor).LastOrDefault();
            }
        }

        /// <summary>
        /// A new list is built on each call, and Versions is not one of the children.
        /// </summary>
        public override System.Collections.IList Children => new List<object> { Activities, Batches };

        /// <summary>
        /// These look up the activities by fixed names; they are null when Activities is null.
        /// </summary>
        public Activity Capture => Activities?.GetActivity("Capture");
        public Activity Validation => Activities?.GetActivity("Validation");
        public Activity Exportation => Activities?.GetActivity("Exportation");

        #region Statistics

        [DataMember] public int Ipm { get; set; }
        [DataMember] public int AvgIpm { get; set; }
        [DataMember] public int Ipd { get; set; }
        [DataMember] public int ProcessesPerDay { get; set; }

        /// <summary>Batches counted per status since the project exists.</summary>
        [DataMember] public BatchCounter Counter { get; set; }

        /// <summary>Batches counted per status today; reset at the first count of a new day.</summary>
        [DataMember] public BatchCounter TodayCounter { get; set; }

        public void Increment(BatchStatus status)
        {
            // Compares local dates. For example, if the last count was yesterday, the first call
            // today empties TodayCounter before adding one; Counter is never reset.
            if (_lastCounterDay != DateTime.Today)
            {
                TodayCounter.Reset();
                _lastCounterDay = DateTime.Today;
            }
            Counter[status]++;
            TodayCounter[status]++;
            // Only "Counter" is notified, although TodayCounter changed too.
            OnPropertyChanged("Counter");
        }

        /// <summary>
        /// Recounts the batches on hold (waiting for a manual activity) and on error from the
        /// batch snapshots of the repository.
        /// </summary>
        public void UpdateStatistics(BatchSnapshot[] snapshots)
        {
            if (snapshots == null)
                return;
            // A Failed content state counts whatever the status is, so a Ready batch with Failed
            // content counts both here and in onHold.
            int onError = snapshots.Count(s => s.Status == ActivityStatus.OnError || s.Status == ActivityStatus.Error || s.ContentState == ContentState.Failed);
            int onHold = snapshots.Count(s => s.Status == ActivityStatus.Ready || s.Status == ActivityStatus.NotInProcess || s.Status == ActivityStatus.Paused);
            // The totals replace the stored values rather than adding to them, and the daily
            // counters get the same totals.
            Counter[BatchStatus.OnError] = onError;
            Counter[BatchStatus.OnHold] = onHold;
            TodayCounter[BatchStatus.OnError] = onError;
            TodayCounter[BatchStatus.OnHold] = onHold;
            OnPropertyChanged("Counter");
        }

        #endregion

        /// <summary>Takes the workflow as the service (default: the local one) stores it.</summary>
        public void UpdateActivitiesFromService(IManagedProjectService service = null)
        {
            // With no service passed and no local service, the null-conditional gives null and the
            // activities stay as they are; the notice is raised anyway.
            var activities = (service ?? ManagedProjectServiceFacade.LocalService)?.GetActivityCollection(Id);
            if (activities != null && activities != Activities)
                activities.Clone(this);
            OnPropertyChanged("Activities");
        }

        /// <summary>Takes the batches as the service (default: the local one) stores them.</summary>
        public void UpdateBatchesFromService(IManagedProjectService service = null)
        {
            var batches = (service ?? ManagedProjectServiceFacade.LocalService)?.GetBatchCollection(Id);
            // The delete callback passed to Batches.Update does nothing, and the existing
            // collection object is kept.
            if (batches != null && batches != Batches)
                Batches.Update(batches, b => { });
            OnPropertyChanged("Batches");
        }

        /// <summary>Marks the project as modified now.</summary>
        public void Touch()
        {
            ModificationDateTime = DateTime.UtcNow;
            OnPropertyChanged("ModificationDateTime");
        }

        /// <summary>Takes the modification date of project, so that its saved file counts as current; without one, now.</summary>
        public void Touch(Project project)
        {
            ModificationDateTime = project?.ModificationDateTime ?? DateTime.UtcNow;
            OnPropertyChanged("ModificationDateTime");
        }

        /// <summary>Takes name, invoice flag and workflow over from the project.</summary>
        public void UpdateFromCProject(Project project)
        {
            Name = project.DisplayName;
            Invoice = project.Invoice;
            // The project's workflow wins when it has activities. Otherwise a default is set up
            // only when this project has none and a current user exists; in every other case the
            // present workflow is kept.
            if (project.Activities != null && project.Activities.Count > 0)
                project.Activities.Clone(this);
            else if (Activities.Count == 0 && ProjectManager.CurrentUser != null)
                Activities.Init(ProjectManager.CurrentUser);
        }

        public int CompareTo(ManagedProject other)
        {
            // A null other, or a null name, sorts before any non-null name under string.Compare.
            return string.Compare(DisplayName, other?.DisplayName, StringComparison.CurrentCulture);
        }

        #region Read / Write

        public void Read(XmlReader xml)
        {
            Guid guid;
            // Every attribute is optional, and a missing or unparsable value keeps what the
            // constructor set, except Name, which becomes empty.
            if (Guid.TryParse(xml.GetAttribute("guid"), out guid))
                Id = guid;
            Name = xml.GetAttribute("name") ?? string.Empty;
            bool b;
            if (bool.TryParse(xml.GetAttribute("share"), out b))
                ShareProject = b;
            if (bool.TryParse(xml.GetAttribute("invoice"), out b))
                Invoice = b;
            DateTime date;
            // RoundtripKind keeps the Kind of the "o" text, so a UTC value that was written reads
            // back as UTC.
            if (DateTime.TryParse(xml.GetAttribute("modifiedon"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
                ModificationDateTime = date;
            int i;
            if (int.TryParse(xml.GetAttribute("ipm"), out i)) Ipm = i;
            if (int.TryParse(xml.GetAttribute("avgIpm"), out i)) AvgIpm = i;
            if (int.TryParse(xml.GetAttribute("ipd"), out i)) Ipd = i;
            if (int.TryParse(xml.GetAttribute("ppd"), out i)) ProcessesPerDay = i;
            // The "yyyy-MM-dd" text parses to local midnight, which compares directly with
            // DateTime.Today.
            if (DateTime.TryParse(xml.GetAttribute("counterDay"), CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                _lastCounterDay = date;
            // An empty element has no children and no end tag; reading past it would consume the
            // following siblings.
            if (xml.IsEmptyElement)
                return;
            int depth = xml.Depth;
            // Reads until the reader leaves this element's depth, so it stops at the element's end
            // tag.
            while (xml.Read() && xml.Depth > depth)
            {
                if (xml.NodeType != XmlNodeType.Element)
                    continue;
                if (xml.Name == "Activities")
                {
                    Activities.Clear();
                    Activities.Read(xml);
                }
                else if (xml.Name == "Versions")
                {
                    CreateVersions();
                    VersionCollection.ReadVersion(xml, Versions);
                }
                else if (xml.Name == "Counter")
                    Counter.Read(xml);
                else if (xml.Name == "TodayCounter" && _lastCounterDay == DateTime.Today)
                    TodayCounter.Read(xml);
            }
        }

        public void Write(XmlWriter xml)
        {
            xml.WriteStartElement("ManagedProject");
            xml.WriteAttributeString("guid", Id.ToString());
            xml.WriteAttributeString("name", Name);
            xml.WriteAttributeString("share", ShareProject.ToString());
            xml.WriteAttributeString("invoice", Invoice.ToString());
            // "o" writes a round-trip form that Read parses back with RoundtripKind.
            xml.WriteAttributeString("modifiedon", ModificationDateTime.ToString("o", CultureInfo.InvariantCulture));
            xml.WriteAttributeString("ipm", Ipm.ToString());
            xml.WriteAttributeString("avgIpm", AvgIpm.ToString());
            xml.WriteAttributeString("ipd", Ipd.ToString());
            xml.WriteAttributeString("ppd", ProcessesPerDay.ToString());
            xml.WriteAttributeString("counterDay", _lastCounterDay.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            // The child elements are named as Read expects them: Activities, Versions (only when
            // present), Counter and TodayCounter.
            Activities.Write(xml);
            if (Versions != null)
                Versions.Write(xml);
            Counter.Write(xml, "Counter");
            TodayCounter.Write(xml, "TodayCounter");
            xml.WriteEndElement();
        }

        #endregion
    }

    /// <summary>The managed projects of a repository.</summary>
    [CollectionDataContract(IsReference = true)]
    public class ManagedProjectCollection : HierarchicalDataCollection<ManagedProject>
    {
        public ManagedProjectCollection()
        {
        }

        public ManagedProjectCollection(IHierarchicalData parent)
        {
            Parent = parent;
        }

        public override string DisplayName => WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Projects");

        /// <summary>
        /// Searches a copy of the items; when ids are duplicated, the first match is returned.
        /// </summary>
        public ManagedProject Find(Guid id) => this.ToArray().FirstOrDefault(p => p.Id == id);

        /// <summary>
        /// Brings this collection in line with other by id: projects gone from other are detached
        /// after onDelete, the others take over the state of other (with updateBatches, their
        /// batches are merged in place too).
        /// </summary>
        public void Update(ManagedProjectCollection other, OnDelete onDelete, bool updateBatches = true)
        {
            var mine = ToArray();
            var theirs = other.ToArray();
            // Example: with mine {A, B} and theirs {B, C}, A is passed to onDelete and detached, B
            // is updated in place, and C's object is attached.
            foreach (var project in mine.Where(p => theirs.All(o => o.Id != p.Id)))
            {
                onDelete?.Invoke(project);
                project.Parent = null;
            }
            foreach (var project in theirs)
            {
                var current = mine.FirstOrDefault(p => p.Id == project.Id);
                if (current == null)
                {
                    // The object from other itself is attached by setting its Parent to this; it
                    // is not copied.
                    project.Parent = this;
                    continue;
                }
                current.Name = project.Name;
                current.ShareProject = project.ShareProject;
                current.Invoice = project.Invoice;
                current.ModificationDateTime = project.ModificationDateTime;
                current.Owner = project.Owner;
                current.ErrorMessage = project.ErrorMessage;
                current.Ipm = project.Ipm;
                current.AvgIpm = project.AvgIpm;
                current.Ipd = project.Ipd;
                current.ProcessesPerDay = project.ProcessesPerDay;
                // After this, the counter objects are shared by reference with the project from
                // other.
                current.Counter = project.Counter;
                current.TodayCounter = project.TodayCounter;
                if (updateBatches)
                    current.Batches.Update(project.Batches, onDelete ?? (d => { }));
            }
        }
    }

    /// <summary>
    /// The data of a managed project that the project lists show and that crosses the wire
    /// (GetManagedProjectTable).
    /// </summary>
    [DataContract]
    public class ManagedProjectTO : INotifyPropertyChanged
    {
        private string _name;
        private bool _isRenaming;

        public ManagedProjectTO()
        {
        }

        public ManagedProjectTO(ManagedProject project, ProjectManager manager = null)
        {
            Id = project.Id;
            _name = project.Name;
            ShareProject = project.ShareProject;
            Invoice = project.Invoice;
            ModificationDateTime = project.ModificationDateTime;
            // A project without an owner gives a null OwnerName, and null Batches gives a count of
            // 0.
            OwnerName = project.Owner?.Name;
            BatchCount = project.Batches?.Count ?? 0;
        }

        /// <summary>A template: a project folder that is not managed yet.</summary>
        public ManagedProjectTO(Project project)
        {
            Id = project.Guid;
            _name = project.DisplayName;
            Invoice = project.Invoice;
            ModificationDateTime = project.ModificationDateTime;
            // FilePath and IsTemplate are not data members, so they are set only on the local side
            // and do not cross the wire.
            FilePath = project.FilePath;
            IsTemplate = true;
        }

        [DataMember] public Guid Id { get; set; }

        [DataMember]
        public string Name
        {
            get { return _name; }
            // Notices are raised even when the value is unchanged; DisplayName follows Name.
            set { _name = value; OnPropertyChanged("Name"); OnPropertyChanged("DisplayName"); }
        }

        public string DisplayName => Name;

        [DataMember] public bool ShareProject { get; set; }
        [DataMember] public bool Invoice { get; set; }
        [DataMember] public DateTime ModificationDateTime { get; set; }
        [DataMember] public string OwnerName { get; set; }
        [DataMember] public int BatchCount { get; set; }

        public string FilePath { get; set; }
        public bool IsTemplate { get; set; }

        public bool IsRenaming
        {
            get { return _isRenaming; }
            set { _isRenaming = value; OnPropertyChanged("IsRenaming"); }
        }

        public override string ToString() => Name;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// A light view of a batch read from the repository's signal files
    /// ("&lt;id&gt;.ac.&lt;activity&gt;.&lt;status&gt;.&lt;images&gt;", "&lt;id&gt;.cs.&lt;state&gt;", "&lt;id&gt;.lock"), so the
    /// service can pick work without loading every batch.
    /// </summary>
    [DataContract]
    public class BatchSnapshot
    {
        [DataMember] public Guid Id { get; set; }
        /// <summary>Index of the current activity in the project's activities.</summary>
        [DataMember] public int Activity { get; set; }
        [DataMember] public string ActivityName { get; set; }
        [DataMember] public ActivityStatus Status { get; set; }
        [DataMember] public int Count { get; set; }
        [DataMember] public ContentState ContentState { get; set; }
        [DataMember] public bool Locked { get; set; }
        [DataMember] public long LastMod { get; set; }

        /// <summary>Free for the service to work on: not locked and not in service.</summary>
        public bool Available => !Locked && Status != ActivityStatus.InService;

        /// <summary>
        /// Snapshots of the batches of one project folder of the repository ("Batches\&lt;project id&gt;").
        /// </summary>
        public static BatchSnapshot[] Read(string directory, ManagedProject project)
        {
            // A missing folder gives an empty array instead of an exception.
            if (!Directory.Exists(directory))
                return new BatchSnapshot[0];
            var result = new Dictionary<Guid, BatchSnapshot>();
            // The first file seen for a batch creates its snapshot with ContentState Complete, so
            // a batch without a content-state file counts as complete.
            Func<Guid, BatchSnapshot> get = id =>
            {
                BatchSnapshot s;
                if (!result.TryGetValue(id, out s))
                    result[id] = s = new BatchSnapshot { Id = id, ContentState = ContentState.Complete };
                return s;
            };
            foreach (var file in Directory.GetFiles(directory))
            {
                var name = Path.GetFileName(file);
                // For example, "<id>.ac.Capture.Ready.12" splits into five parts: the id, the
                // suffix, activity Capture, status Ready and count 12.
                var parts = name.Split('.');
                Guid id;
                if (parts.Length < 2 || !Guid.TryParse(parts[0], out id))
                    continue;
                var suffix = parts[1];
                // The last write time of the batch file, in UTC file-time ticks, is the snapshot's
                // modification stamp.
                if (suffix == "ipmx")
                    get(id).LastMod = File.GetLastWriteTimeUtc(file).ToFileTimeUtc();
                else if (suffix == "lock")
                    get(id).Locked = true;
                else if ("." + suffix == ManagedBatch.ActivityFilter && parts.Length >= 5)
                {
                    var s = get(id);
                    s.ActivityName = parts[2];
                    // An unknown activity name, which gives a negative index, is clamped to 0;
                    // without a project or activities the index is also 0.
                    s.Activity = project?.Activities == null ? 0 : Math.Max(0, project.Activities.GetActivityIndex(parts[2]));
                    ActivityStatus status;
                    // Parses case-insensitively; a status that does not parse leaves the default
                    // value.
                    if (Enum.TryParse(parts[3], true, out status))
                        s.Status = status;
                    int count;
                    if (int.TryParse(parts[4], out count))
                        s.Count = count;
                }
                else if ("." + suffix == ManagedBatch.ContentStateFilter && parts.Length >= 3)
                {
                    ContentState state;
                    if (Enum.TryParse(parts[2], true, out state))
                        get(id).ContentState = state;
                }
            }
            // The order of the snapshots follows the dictionary's values, not the order of the
            // files on disk.
            return result.Values.ToArray();
        }
    }
}
