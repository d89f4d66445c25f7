/*
 * Models one batch of a project: its identity, name, owner, content state, completion counters and
 * an ordered history log whose last entry gives the current activity and status. A batch is loaded
 * either from an XML element or from an ODBC batch row plus its rows in the logs table. It is
 * saved either to a per-batch .ipmx file, guarded by a named machine-wide mutex, or to the
 * database in one transaction. Most read-only properties are derived from the last history entry
 * and the project's activity list, so Log and Update raise change notifications for them. After a
 * file save, marker files next to the .ipmx encode the activity, status, image count and content
 * state in their names. The static filter flags set by SetFilter are shared by every instance's
 * IsFiltered.
 */
using System;
using System.ComponentModel;
using System.ServiceModel;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Data.Odbc;
using System.Xml.Serialization;
using IPSxCore;
using System.Security.AccessControl;
using System.Globalization;
using System.Windows;
using System.Threading;
using System.Security.Principal;
using System.Windows.Input;
using System.Windows.Media;
using WPFLocalizeExtension.Engine;
using System.Runtime.Serialization;
using System.Security.Policy;

namespace SydaDor
{
    /// <summary>
    /// IsReference keeps object identity when a batch graph is serialized, so a batch reached from
    /// several places is written once and restored as one object.
    /// </summary>
    [DataContract(IsReference = true)]
    [KnownType(typeof(BatchCollection))]
    [KnownType(typeof(UserCollection))]
    public class ManagedBatch : HierarchicalData, IComparable<ManagedBatch>
    {
        /// <summary>
        /// The culture name comes from the XML batchCulture attribute or from the owner's language.
        /// When neither has set it, "en" is used. GetCultureInfo throws CultureNotFoundException
        /// for an unknown name.
        /// </summary>
        public CultureInfo BatchCulture
        {
            get { return CultureInfo.GetCultureInfo (_batchCulture ?? "en"); }
        }

        /// <summary>
        /// Holds the .ipmx file's last-write time as a UTC file time once a file save has run.
        /// Constructors reset it to 0, and outside code sets it only through SetLastMod.
        /// </summary>
        public long LastMod
        {
            get;
            private set;
        }

        public void SetLastMod(long lastMod)
        {
            LastMod = lastMod;
        }

        public override string DisplayName
        {
            get { return Name; }
            set { Name = value; }
        }

        public override bool IsMovable
        {
            get { return false; }
        }

        public override System.Windows.Media.ImageSource Icon
        {
            // TryFindResource yields null when the resource is missing, so the icon is then null.
            // Application.Current must exist when this getter is read.
            get { return System.Windows.Application.Current.TryFindResource("BatchSmallImage") as System.Windows.Media.ImageSource; }
        }

        /// <summary>
        /// Orders batches by DisplayName using the current culture's string comparison. A null
        /// DisplayName on this batch, or a null other, throws NullReferenceException.
        /// </summary>
        public int CompareTo (ManagedBatch other)
        {
            return DisplayName.CompareTo (other.DisplayName);
        }

        [DataMember]
        public int CompletionValue { get; set; }

        /// <summary>
        /// Exposes the completion counters as doubles for consumers that need floating-point
        /// ranges.
        /// </summary>
        public double CompletionValueDouble
        {
            get { return CompletionValue; }
        }

        /// <summary>
        /// Written only inside the class, by the constructors, Update and SetCompletion.
        /// </summary>
        [DataMember]
        public int CompletionMax
        {
            get;
            private set;
        }

        public double CompletionMaxDouble
        {
            get { return CompletionMax;  }
        }

        [DataMember]
        public long Size { get; set; }

        [DataMember]
        public int ImageCount { get; set; }

        /// <summary>
        /// Checked-out state depends only on Owner. CheckedIn is always its exact opposite.
        /// </summary>
        public bool CheckedOut
        {
            get { return Owner != null; }
        }

        public bool CheckedIn
        {
            get { return Owner == null; }
        }

        public bool Available
        {
            get
            {
                // A batch is unavailable while in service, or while its activity is
                // service-authorized and not in error. Otherwise it is available only when nobody
                // owns it. A batch with no current activity is judged by its owner alone.
                if (CurrentActivityStatus == ActivityStatus.InService  ||
                   (CurrentActivity != null && CurrentActivity.IsServiceAuthorized && !IsOnError))
                    return false;
                else
                    return (Owner == null);
            }
        }


        public override Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Empty until an XML attribute, a database column or Update supplies a substitute.
        /// </summary>
        private Guid _substituteId = Guid.Empty;
        private Guid _id;
        private bool _autoCheckout;
        private string _batchCulture;
        /// <summary>
        /// A new batch is shared unless the XML share attribute or Update says otherwise.
        /// </summary>
        private bool _share = true;
        /// <summary>
        /// Stays Complete unless a constructor argument, Update, ReadContentState or a direct
        /// assignment changes it.
        /// </summary>
        private ContentState _contentState = ContentState.Complete;
        private string _name;
        private string _description;
        private User _owner;

        /// <summary>
        /// The data contract stores Id as its 16-byte array under the member name "Id". The setter
        /// rebuilds the Guid, and new Guid(byte[]) throws when the array is not 16 bytes long.
        /// </summary>
        [DataMember(Name = "Id")]
        private byte[] IdBytes
        {
            get{ return Id.ToByteArray(); }
            set{ Id = new Guid (value); }
        }

        [DataMember]
        public Guid SubstituteId
        {
            get { return _substituteId; }
            set { _substituteId = value; }
        }

        [DataMember]
        public string Name
        {
            get { return _name; }
            // An unchanged value returns early, so no event fires. A real change raises
            // "DisplayName", because DisplayName reads and writes this name.
            set
            {
                if (_name == value)
                    return;

                _name = value;
                OnPropertyChanged ("DisplayName");
            }
        }

        [DataMember]
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description == value)
                    return;

                _description = value;
                OnPropertyChanged ("Description");
            }
        }

        [DataMember]
        public Guid VersionRef
        {
            get;
            set;
        }

        [DataMember]
        public User Owner
        {
            get { return _owner; }

            // A non-null owner with a non-empty language also replaces the batch culture. Clearing
            // the owner leaves the last culture in place. Only "Available" is raised, because that
            // property depends on Owner.
            set
            {
                if (_owner == value)
                    return;

                _owner = value;
                if (_owner != null && !string.IsNullOrEmpty(_owner.Language))
                {
                    _batchCulture = _owner.Language;
                }
                OnPropertyChanged ("Available");
            }
        }

        public string OwnerName
        {
            get
            {
                if (Owner != null)
                    return Owner.Name;
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// The setter raises no change notification. The XML reader fills the backing field
        /// directly.
        /// </summary>
        [DataMember]
        public bool AutoCheckout
        {
            get { return _autoCheckout; }
            set
            {
                _autoCheckout = value;
            }
        }

        [DataMember]
        public bool Share
        {
            get { return _share; }
            set
            {
                _share = value;
            }
        }

        /// <summary>
        /// The setter raises no change notification, although IsComplete, IsEmpty, IsRequested and
        /// IsFailed derive from this value.
        /// </summary>
        [DataMember]
        public ContentState ContentState
        {
            get { return _contentState; }
            set
            {
                _contentState = value;
            }
        }

        public string PercentCompletion
        {
            get
            {
                // A zero maximum returns an empty string instead of dividing by zero.
                // SetCompletion is the usual way this maximum becomes non-zero.
                if (CompletionMax == 0)
                    return string.Empty;

                // explicit truncation of completion percentage to watch over ridiculous values
                int percent = (int)Math.Round(((double)CompletionValue * 100) / CompletionMax);

                return string.Format("{0} %", percent);
            }
        }

        public Visibility PercentCompletionVisibility
        {
            // The percentage is shown only while the current history status is InService.
            // Otherwise it is Hidden, which still keeps its layout space.
            get
            {
                if (CurrentActivityStatus == ActivityStatus.InService)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        /// <summary>
        /// The XML constructor leaves ProjectRef null. SetProjectRef must therefore run before any
        /// member that reaches ProjectActivities, the repository paths or the database project
        /// column.
        /// </summary>
        public void SetProjectRef (ManagedProject project)
        {
            ProjectRef = project;
        }

        [DataMember]
        public ManagedProject ProjectRef
        {
            get;
            private set;
        }

        public string ProjectDisplayName
        {
            get
            {
                if (ProjectRef == null)
                    return string.Empty;
                return ProjectRef.DisplayName;
            }
        }

        public string BatchActivityStatus
        {
            // The activity name and the status name are joined with no separator. With an empty
            // log this gives "" plus "None", which is "None".
            get { return CurrentActivityName + CurrentActivityStatusName; }
        }

        public bool IsNew
        {
            // True only when the log holds exactly one entry, the state the creating constructor
            // leaves behind. It throws NullReferenceException if HistoryLog was never assigned.
            get { return HistoryLog.Count == 1;  }
        }

        public ActivityCollection ProjectActivities
        {
            get { return ProjectRef.Activities; }
        }

        /// <summary>
        /// The order of entries matters: the last entry defines the current state, and the database
        /// save matches entries to stored rows by position. The members of this class only ever
        /// append to it.
        /// </summary>
        [DataMember]
        public List<HistoryLogEntry> HistoryLog { get; set; }

        public IEnumerable<HistoryLogEntry> HistoryLogEnumerator
        {
            // Returns a copy, so a consumer enumerating it is not disturbed by later appends. Log
            // raises "HistoryLogEntry" changes under this property's name.
            get { return new List<HistoryLogEntry> (HistoryLog); }
        }

        public Activity CurrentActivity
        {
            // Does a linear search of the project's activities for the id held in the last log
            // entry. It returns null when the log is empty or when no activity in the project has
            // that id.
            get
            {
                HistoryLogEntry last = HistoryLog.LastOrDefault ();
                if (last == null)
                    return null;

                Guid activityId = last.ActivityRef;
                foreach (Activity activity in ProjectActivities)
                {
                    if (activity.Id.Equals (activityId))
                    {
                        return activity;
                    }
                }

                return null;
            }
        }

        public int CurrentActivityIndex
        {
            // Uses the same lookup as CurrentActivity but returns a position. It returns -1 when
            // the log is empty or the id is not found in the project.
            get
            {
                HistoryLogEntry last = HistoryLog.LastOrDefault ();
                if (last == null)
                    return -1;

                Guid activityId = last.ActivityRef;
                for (int i = 0; i < ProjectActivities.Count; ++i)
                {
                    if (ProjectActivities [i].Id == activityId)
                        return i;
                }

                return -1;
            }
        }

        public string CurrentActivityName
        {
            get
            {
                Activity activity = CurrentActivity;
                if (activity == null)
                    return string.Empty;
                else
                    return activity.Name;
            }
        }

        public string NextActivityName
        {
            get
            {
                Activity activity = NextActivity;
                if (activity == null)
                    return string.Empty;
                else
                    return activity.Name;
            }
        }

        public string CurrentActivityLocalizedName
        {
            get
            {
                // The resource key is "Activity" followed by the activity's Name. A failed lookup
                // returns an empty string, not the raw name. Each read of CurrentActivity repeats
                // the linear search.
                string res = string.Empty;

                if (CurrentActivity == null)
                {
                    return string.Empty;
                }

                // XAML localization engine already provides fallback on invariant culture strings if needed
                if (LocalizeDictionary.TryGetString("Activity" + CurrentActivity.Name, out res))
                {
                    return res;
                }

                return string.Empty;
            }
        }

        public DateTime CurrentActivityStart
        {
            get
            {
                // DateTime.MinValue marks a batch with no history.
                HistoryLogEntry last = HistoryLog.LastOrDefault ();
                if (last == null)
                    return DateTime.MinValue;
                else
                    return last.Start;
            }
        }

        public ActivityStatus CurrentActivityStatus
        {
            get
            {
                // An empty log yields ActivityStatus.None. Available, IsReady, IsOnError and the
                // visibility properties all build on this value.
                HistoryLogEntry last = HistoryLog.LastOrDefault ();
                if (last == null)
                    return ActivityStatus.None;
                else
                    return last.Status;
            }
        }

        public string CurrentActivityStatusName
        {
            get { return CurrentActivityStatus.ToString (); }
        }


        public string CurrentActivityStatusDisplayName
        {
            get
            {
                // The key is "ActivityStatus" followed by the enum name, for example
                // "ActivityStatusError". A failed lookup returns an empty string.
                string res = string.Empty;

                // XAML localization engine already provides fallback on invariant culture strings if needed
                if (LocalizeDictionary.TryGetString("ActivityStatus" + CurrentActivityStatusName, out res))
                {
                    return res;
                }

                return string.Empty;
            }
        }

        public Visibility CurrentActivityCommentIsVisible
        {
            get
            {
                // Collapsed, unlike Hidden in PercentCompletionVisibility, removes the comment
                // from the layout entirely when the status is not Error.
                if (CurrentActivityStatus == ActivityStatus.Error)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public string CurrentActivityStatusUserName
        {
            get
            {
                HistoryLogEntry last = HistoryLog.LastOrDefault ();
                if (last == null)
                    return string.Empty;
                else
                    return last.UserName;
            }
        }

        public string CurrentActivityStatusComment
        {
            get
            {
                // Returns the last comment whatever the status is. CurrentActivityStatusError
                // returns it only when the status is Error.
                HistoryLogEntry last = HistoryLog.LastOrDefault ();
                if (last == null)
                    return string.Empty;
                else
                    return last.Comment;
            }
        }

        public string CurrentActivityStatusError
        {
            get
            {
                HistoryLogEntry last = HistoryLog.LastOrDefault ();
                if (last == null || !IsOnError)
                    return string.Empty;
                else
                    return last.Comment;
            }
        }

        public bool IsComplete
        {
            get { return ContentState == SydaDor.ContentState.Complete; }
        }
        public bool IsEmpty
        {
            get { return ContentState == SydaDor.ContentState.Empty; }
        }
        public bool IsRequested
        {
            get { return ContentState == SydaDor.ContentState.Requested; }
        }
        public bool IsFailed
        {
            get { return ContentState == SydaDor.ContentState.Failed; }
        }

        /// <summary>
        /// This flag is not a data member and is not written by any save path, so it lives only in
        /// memory. Only a real change raises "IsDeleted".
        /// </summary>
        public bool IsDeleted
        {
            get { return isDeleted; }
            set
            {
                if (isDeleted == value)
                    return;
                isDeleted = value;
                OnPropertyChanged("IsDeleted");
            }
        }

        /// <summary>
        /// The reader must be positioned on the batch element, because Read takes the attributes
        /// from the current node first. ProjectRef stays null here, and the parent argument is not
        /// stored.
        /// </summary>
        public ManagedBatch (XmlReader xml, BatchCollection parent, ManagedProject project)
        {
            Owner = null;
            ProjectRef = null;
            CompletionMax = 0;
            CompletionValue = 0;
            LastMod = 0;
            Read (xml, project);
        }

        /// <summary>
        /// The batch row is read from the reader's current row, then Read opens its own connection
        /// to load the log rows. Parent and ProjectRef are assigned only after Read, because the
        /// log entries receive the project through the argument.
        /// </summary>
        public ManagedBatch (string connectionString, OdbcDataReader reader, BatchCollection parent, ManagedProject project)
        {
            Owner = null;
            CompletionMax = 0;
            CompletionValue = 0;
            LastMod = 0;
            Read (connectionString, reader, project);

            Parent = parent;
            ProjectRef = project;
        }

        /// <summary>
        /// Refreshes this instance from a newly loaded copy while keeping the same object,
        /// ProjectRef and LastMod. Name and Description raise their own change events through their
        /// setters.
        /// </summary>
        public void Update (ManagedBatch other)
        {
            Id = other.Id;
            SubstituteId = other.SubstituteId;
            Name = other.Name;
            Description = other.Description;
            VersionRef = other.VersionRef;
            AutoCheckout = other.AutoCheckout;
            ContentState = other.ContentState;
            Share = other.Share;
            Size = other.Size;
            ImageCount = other.ImageCount;

            // The history logs are merged by position, on the assumption that both logs share the
            // same prefix. Only entries of other past this log's old length are appended. For
            // example, 3 local entries and 5 in other appends other's 4th and 5th. If other has
            // fewer entries, nothing is removed.
            int oldHistoryLogCount = HistoryLog.Count;
            int index = 0;
            bool currentActivityChanged = false;
            HistoryLogEntry currentLogEntry = HistoryLog.LastOrDefault();
            foreach (HistoryLogEntry otherLogEntry in other.HistoryLog)
            {
                ++index;
                if (index > oldHistoryLogCount)
                {
                    HistoryLog.Add (otherLogEntry);
                }
            }

            // A change is detected by comparing the new last entry with the previous last entry
            // through IsEqualSimple. Going from an empty log to any entry counts as a change, and
            // a log that is still empty counts as unchanged.
            HistoryLogEntry lastLogEntry = HistoryLog.LastOrDefault();
            if (lastLogEntry != null) 
            {
                if (currentLogEntry == null)
                    currentActivityChanged = true;
                else
                    currentActivityChanged = !lastLogEntry.IsEqualSimple(currentLogEntry);
            }

            // These notifications cover the properties derived from the last history entry, so
            // bound views refresh only when the current state moved.
            if (currentActivityChanged)
            {
                OnPropertyChanged("CurrentActivityLocalizedName");
                OnPropertyChanged("CurrentActivityStatusDisplayName");
                OnPropertyChanged("CurrentActivityStart");
                OnPropertyChanged("CurrentActivityStatusUserName");
                OnPropertyChanged("CurrentActivityStatusError");
                OnPropertyChanged("BatchActivityStatus");
                OnPropertyChanged("Available");
                OnPropertyChanged("IsOnError");
            }

            // The owner is assigned last, through its setter, so it can raise "Available" and
            // adopt the owner's language. The completion counters are copied without
            // notifications.
            Owner = other.Owner;
            CompletionMax = other.CompletionMax;
            CompletionValue = other.CompletionValue;
        }

        /// <summary>
        /// Creates a brand-new batch and saves it at once. The project must have at least one
        /// activity, because entry 0 becomes the first Ready history entry.
        /// ProjectManager.CurrentUser must be non-null, because its Id is recorded.
        /// </summary>
        public ManagedBatch (string name, string description, Guid id, Guid versionRef,
                             ManagedProject project, ProjectManager config, ContentState contentState = ContentState.Complete)
        {
            Owner = null;
            CompletionMax = 0;
            CompletionValue = 0;
            LastMod = 0;

            Id = id;
            Name = name;
            Description = description;
            VersionRef = versionRef;
            SubstituteId = Guid.Empty;
            AutoCheckout = false;
            ContentState = contentState;
            Share = true;
            Size = 0;
            ImageCount = 0;
            Parent = project.Batches;
            ProjectRef = project;

            HistoryLog = new List<HistoryLogEntry> ()
            {
                new HistoryLogEntry (project.Activities [0], ProjectManager.CurrentUser.Id, DateTime.Now, ActivityStatus.Ready, "ActivityStatusReady")
            };
            // This save must come after ProjectRef and HistoryLog are set, because both storage
            // paths read them.
            Write (config);
        }

        public void Write (ProjectManager config)
        {
            // UseDb selects the store. The file branch writes XML and marker files, and the
            // database branch writes the batch row and its log rows.
            if (!config.UseDb)
            {
                // The file lives at RepositoryPath\Batches\<project id>\<batch id>.ipmx. The mutex
                // is named after the batch id in the Global namespace, so processes in other
                // sessions contend for the same lock.
                string filename = Id.ToString () + ".ipmx";
                string path = Path.Combine (config.RepositoryPath, "Batches", ProjectRef.Id.ToString (), filename);
                string mutexName = Id.ToString ().ToLower ();
                string mutexString = "Global\\" + mutexName;

                // World full control lets processes running under other accounts open the same
                // named mutex.
                MutexAccessRule allowEveryoneRule = new MutexAccessRule (new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
                MutexSecurity mSec = new MutexSecurity ();
                mSec.AddAccessRule (allowEveryoneRule);

                bool mutexCreated = false;
                using (Mutex mtx = new Mutex (false, mutexString, out mutexCreated, mSec))
                {
                    bool hasLock = false;
                    try
                    {
                        try
                        {
                            // Waits up to 30 seconds. On timeout, hasLock stays false, the
                            // exception propagates and the outer finally skips ReleaseMutex.
                            hasLock = mtx.WaitOne (30000, false);
                            if (hasLock == false)
                                throw new TimeoutException ("Timeout waiting exclusive mutex");
                        }
                        catch (AbandonedMutexException)
                        {
                            // An AbandonedMutexException means an earlier holder ended without
                            // releasing the mutex. The wait still grants ownership, so the mutex
                            // must be released like a normal acquisition.
                            hasLock = true;
                        }

                        XmlWriter xml = null;
                        try
                        {
                            FileIO.PrepareWrite(path, CopyFlags.CreatePath | CopyFlags.Overwrite, 0);

                            xml = XmlWriter.Create (path, IPSxCore.Extensions.Xml.Settings);

                            Write (xml);
                        }
                        finally
                        {
                            // This block runs whenever the writer was created, even if Write(xml)
                            // threw. In that case the partly written file still receives the
                            // access rule, the LastMod update and the marker files.
                            if (xml != null)
                            {
                                xml.Close ();

                                FileSecurity fSec = new FileSecurity();
                                SecurityIdentifier everyone =
                                    new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                                fSec.AddAccessRule(new FileSystemAccessRule(
                                                       everyone, FileSystemRights.FullControl, AccessControlType.Allow));
                                // Windows ACLs only: Mono has none to set.
                                try { File.SetAccessControl(path, fSec); } catch (PlatformNotSupportedException) { }

                                // a caller may need the actual last modified (as the local file system records it for us)
                                LastMod = File.GetLastWriteTimeUtc(path).ToFileTimeUtc ();

                                WriteSignal(config);
                            }
                        }
                    }
                    finally
                    {
                        // The mutex is released only when it was acquired, since ReleaseMutex
                        // throws for a thread that does not own it.
                        if (hasLock)
                            mtx.ReleaseMutex ();
                    }
                }
            }
            else // WriteDb
            {
                using (OdbcConnection conn = new OdbcConnection (config.ConnectionString))
                {
                    conn.Open ();

                    // One command object is reused for every statement, with its parameters
                    // cleared in between. ODBC binds the ? placeholders by position, so the order
                    // of the Parameters.Add calls must match the column order in each statement,
                    // and the "@" names are ignored.
                    OdbcCommand cmd = conn.CreateCommand ();
                    cmd.Transaction = conn.BeginTransaction ();

                    // The batch row is deleted and then reinserted rather than updated, so the row
                    // is absent between these two statements. They run in one transaction.
                    cmd.CommandText = "delete from batches where guid=?";
                    cmd.Parameters.Add ("@guid", OdbcType.Char, 36).Value = Id.ToString ();
                    cmd.ExecuteNonQuery ();

                    long logCount = HistoryLog.Count;
                    long writtenCount = 0;
                    cmd.Parameters.Clear ();
                    cmd.CommandText = "select count(*) from logs where batch_guid=?";
                    cmd.Parameters.Add ("@batch_guid", OdbcType.Char, 36).Value = Id.ToString ();
                    object count = cmd.ExecuteScalar ();
                    // Some ODBC drivers return count(*) as a type other than long, so it is
                    // converted.
                    if (count != null)
                        writtenCount = Convert.ToInt64 (count);
                    // Log rows are treated as append-only and are never deleted here. With 4
                    // entries in memory and 2 rows stored, entries at positions 2 and 3 are
                    // inserted. If the table holds as many rows or more, nothing is inserted.
                    if (logCount > writtenCount)
                    {
                        for (long i = writtenCount; i < logCount; ++i)
                        {
                            HistoryLogEntry logEntry = HistoryLog [(int)i];
                            cmd.Parameters.Clear ();
                            cmd.CommandText = "insert into logs (batch_guid, activity_guid, user_guid, user_name, start_date, status, comment_text) values(?, ?, ?, ?, ?, ?, ?)";
                            cmd.Parameters.Add ("@batch_guid", OdbcType.Char, 36).Value = Id.ToString ();
                            cmd.Parameters.Add ("@activity_guid", OdbcType.Char, 36).Value = logEntry.ActivityRef.ToString ();
                            cmd.Parameters.Add ("@user_guid", OdbcType.Char, 36).Value = logEntry.UserRef.ToString ();
                            cmd.Parameters.Add ("@user_name", OdbcType.VarChar, 100).Value = logEntry.UserName;
                            cmd.Parameters.Add ("@start_date", OdbcType.DateTime).Value = logEntry.Start;
                            cmd.Parameters.Add ("@status", OdbcType.VarChar, 100).Value = logEntry.Status.ToString ();
                            cmd.Parameters.Add ("@comment_text", OdbcType.VarChar, 1000).Value = logEntry.Comment;
                            cmd.ExecuteNonQuery ();
                        }
                    }

                    cmd.Parameters.Clear ();
                    // Only these seven columns are stored. Size, image count, share, content state
                    // and culture are not kept in the database. AutoCheckout is stored as 'T' or
                    // 'F', which the database Read maps back to true only for 'T'.
                    cmd.CommandText = "insert into batches (guid, project_guid, substitute_guid, version_guid, name, description, autocheckout) values (?, ?, ?, ?, ?, ?, ?)";
                    cmd.Parameters.Add ("@guid", OdbcType.Char, 36).Value = Id.ToString ();
                    cmd.Parameters.Add ("@project_guid", OdbcType.Char, 36).Value = ProjectRef.Id.ToString ();
                    cmd.Parameters.Add ("@substitute_guid", OdbcType.Char, 36).Value = SubstituteId.ToString ();
                    cmd.Parameters.Add ("@version_guid", OdbcType.Char, 36).Value = VersionRef.ToString ();
                    cmd.Parameters.Add ("@name", OdbcType.VarChar, 100).Value = Name;
                    cmd.Parameters.Add ("@description", OdbcType.VarChar, 1000).Value = Description;
                    cmd.Parameters.Add ("@autocheckout", OdbcType.Char, 1).Value = AutoCheckout ? 'T' : 'F';
                    cmd.ExecuteNonQuery ();
                    // Commit is reached only when every statement above succeeded. An exception
                    // leaves the transaction uncommitted.
                    cmd.Transaction.Commit ();
                }
            }
        }

        /// <summary>
        /// Columns are read by name without null checks, so every column is expected to hold a
        /// value. Guid.Parse throws on a malformed guid.
        /// </summary>
        public void Read (string connectionString, OdbcDataReader batchReader, ManagedProject project)
        {
            Id = System.Guid.Parse (batchReader.GetString (batchReader.GetOrdinal ("guid")));
            Name = batchReader.GetString (batchReader.GetOrdinal ("name"));
            Description = batchReader.GetString (batchReader.GetOrdinal ("description"));
            SubstituteId = Guid.Parse(batchReader.GetString(batchReader.GetOrdinal ("substitute_guid")));
            VersionRef = Guid.Parse(batchReader.GetString(batchReader.GetOrdinal ("version_guid")));
            AutoCheckout = batchReader.GetChar(batchReader.GetOrdinal ("autocheckout")) == 'T';

            // The log is reset before loading, and then rebuilt in the order the driver returns
            // the rows. An empty result leaves an empty log.
            HistoryLog = new List<HistoryLogEntry> ();
            using (OdbcConnection conn = new OdbcConnection (connectionString))
            {
                conn.Open ();

                OdbcCommand cmd = conn.CreateCommand ();
                cmd.CommandText = "select activity_guid, user_guid, user_name, start_date, status, comment_text from logs where batch_guid=?";
                cmd.Parameters.Add ("@batch_guid", OdbcType.Char, 36).Value = Id.ToString ();

                using (OdbcDataReader logReader = cmd.ExecuteReader ())
                {
                    if (!logReader.HasRows)
                        return;
                    while (logReader.Read ())
                    {
                        HistoryLog.Add (new HistoryLogEntry (logReader, project));
                    }
                }
            }
        }

        /// <summary>
        /// Each attribute that is missing or blank keeps the value the instance already holds.
        /// Guid.Parse throws on malformed ids, while TryParse silently ignores a bad size or image
        /// count.
        /// </summary>
        public void Read (XmlReader xml, ManagedProject project)
        {
            string attrGuid = xml.GetAttribute ("guid");
            string attrSubstituteId = xml.GetAttribute ("substituteId");
            string attrName = xml.GetAttribute ("name");
            string attrVersionRef = xml.GetAttribute("versionRef");
            string attrSize = xml.GetAttribute ("size");
            string attrImageCount = xml.GetAttribute ("imageCount");
            string attrBatchCulture = xml.GetAttribute ("batchCulture");

            if (!string.IsNullOrWhiteSpace (attrGuid))
                Id = System.Guid.Parse (attrGuid);
            if (!string.IsNullOrWhiteSpace (attrSubstituteId))
                SubstituteId = Guid.Parse(attrSubstituteId);
            if (!string.IsNullOrWhiteSpace (attrName))
                Name = attrName;
            if (!string.IsNullOrWhiteSpace (attrVersionRef))
                VersionRef = Guid.Parse(attrVersionRef);
            long size;
            if (long.TryParse(attrSize, out size))
                Size = size;
            if (!string.IsNullOrEmpty(attrBatchCulture))
                _batchCulture = attrBatchCulture;
            int ivalue;
            if (int.TryParse(attrImageCount, out ivalue))
                ImageCount = ivalue;

            // These calls fill the backing fields directly with false and true as defaults, so no
            // setter logic runs.
            SerializeHelpers.Attribute (xml, "autoCheckout", out _autoCheckout, false);
            SerializeHelpers.Attribute (xml, "share", out _share, true);

            HistoryLog = new List<HistoryLogEntry> ();
            // Walks from the batch element through all of its descendants until the reader returns
            // to the starting depth or the input ends. A continue in a do-while jumps to the
            // condition, so the reader still advances. History entries are matched at any depth,
            // including inside the HistoryLog wrapper.
            int depth = xml.Depth;
            do
            {
                if (xml.NodeType != XmlNodeType.Element)
                    continue;
                else if (xml.Name.Equals ("Description", StringComparison.InvariantCultureIgnoreCase))
                    Description = xml.ReadElementContentAsString ();
                else if (xml.Name.Equals ("HistoryLogEntry", StringComparison.InvariantCultureIgnoreCase))
                    HistoryLog.Add (new HistoryLogEntry (xml, project));
            } while (xml.Read () && xml.Depth > depth);
        }

        /// <summary>
        /// Produces the layout the XML Read expects: attributes, an optional Description element,
        /// then the HistoryLog wrapper. Owner, content state, completion and LastMod are not
        /// written. A null culture is written as an empty attribute, which Read ignores, so the
        /// culture falls back to "en" after reload.
        /// </summary>
        internal void Write (XmlWriter xml)
        {
            xml.WriteStartElement ("Batch");
            xml.WriteAttributeString ("guid", Id.ToString ());
            xml.WriteAttributeString ("substituteId", SubstituteId.ToString ());
            xml.WriteAttributeString ("name", Name);
            xml.WriteAttributeString("versionRef", VersionRef.ToString ());
            xml.WriteAttributeString ("autoCheckout", AutoCheckout.ToString ());
            xml.WriteAttributeString ("share", Share.ToString ());
            xml.WriteAttributeString ("size", Size.ToString ());
            xml.WriteAttributeString ("imageCount", ImageCount.ToString ());
            xml.WriteAttributeString ("batchCulture", _batchCulture);

            if (Description != null)
                xml.WriteElementString ("Description", Description);

            xml.WriteStartElement ("HistoryLog");
            foreach (HistoryLogEntry entry in HistoryLog)
            {
                entry.Write (xml);
            }
            xml.WriteEndElement ();

            xml.WriteEndElement (); // Batch
        }

        /// <summary>
        /// A null activity is ignored. An entry equal, by IsEqualSimple, to the current last entry
        /// is dropped to avoid duplicates. The entry uses local time, and nothing is saved until
        /// Write runs.
        /// </summary>
        public void Log (Activity activity, ActivityStatus status, Guid userId, string comment)
        {
            if (activity == null)
                return;

            HistoryLogEntry newEntry = new HistoryLogEntry (activity, userId, DateTime.Now, status, comment);
            var currEntry = HistoryLog.LastOrDefault ();
            if (currEntry != null && newEntry.IsEqualSimple (currEntry))
            {
                return;
            }

            HistoryLog.Add (newEntry);

            OnPropertyChanged ("HistoryLogEnumerator");
            OnPropertyChanged ("CurrentActivityStart");
            OnPropertyChanged ("CurrentActivityLocalizedName");
            OnPropertyChanged ("CurrentActivityStatusDisplayName");
            OnPropertyChanged ("CurrentActivityStatusUserName");
            OnPropertyChanged ("CurrentActivityStatusError");
            OnPropertyChanged ("BatchActivityStatus");
        }

        /// <summary>
        /// Accepts text of the form "value/max". For example, "12/40" sets 12 and 40. Input such as
        /// "12/40/1", "abc/40" or an empty string changes nothing. Both counters are assigned only
        /// after both parts parse, and no change notification is raised.
        /// </summary>
        public void SetCompletion (string line)
        {
            if (String.IsNullOrEmpty (line))
                return;

            string[] parts = line.Split ('/');
            if (parts.Length != 2)
                return;

            int value;
            if (Int32.TryParse (parts [0], out value) == false)
                return;

            int max;
            if (Int32.TryParse (parts [1], out max) == false)
                return;

            CompletionValue = value;
            CompletionMax = max;
        }

        public Activity NextActivity
        {
            // Delegates to the project's activity collection with the current activity, which may
            // be null.
            get { return ProjectActivities.NextActivity (CurrentActivity); }
        }

        /// <summary>
        /// Picks the step the batch would move to: the next step after a capture, or after a
        /// completed step that is not an export. Otherwise it is the current step. A validation
        /// step there must be manual and authorized, and it is then skipped. The step reached must
        /// be a manual, authorized export. If a current Project exists, it must also allow export
        /// and have at least one output type.
        /// </summary>
        public bool CanExport ()
        {
            Activity activity = CurrentActivity;
            if (activity == null)
                return false;

            if (CurrentActivity.IsCapture)
            {
                // Example: capture, then a manual authorized validation, then a manual authorized
                // export returns true. If that validation were automatic, the result would be
                // false.
                activity = NextActivity;
            }
            else if (CurrentActivityStatus == ActivityStatus.Completed && !CurrentActivity.IsExportation)
            {
                activity = NextActivity;
            }

            if (activity == null)
                return false;

            if (activity.IsValidation)
            {
                if (activity.IsAutomatic)
                    return false;
                if (!activity.IsAuthorized)
                    return false;
                activity = ProjectActivities.NextActivity (activity);
            }

            if (activity.IsExportation)
            {
                if (activity.IsAutomatic)
                    return false;
                if (!activity.IsAuthorized)
                    return false;
                if (Project.Current != null && ! Project.Current.CanExport)
                    return false;
                if (Project.Current != null)
                {
                    if ((Project.Current.OutputTypes == null) || (Project.Current.OutputTypes.Count < 1))
                        return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Mirrors CanExport but returns true where that method bails out: when the validation or
        /// export step ahead is automatic or not authorized. Unlike CanExport, a completed export
        /// step also moves on to the next step. Any other case returns false.
        /// </summary>
        public bool CanSubmit ()
        {
            Activity activity = CurrentActivity;
            if (activity == null)
                return false;

            if (CurrentActivity.IsCapture)
            {
                activity = NextActivity;
            }
            else if (CurrentActivityStatus == ActivityStatus.Completed)
            {
                activity = NextActivity;
            }
            

            if (activity == null)
                return false;

            if (activity.IsValidation)
            {
                if (activity.IsAutomatic)
                    return true;
                if (!activity.IsAuthorized)
                    return true;
                activity = ProjectActivities.NextActivity (activity);
            }

            if (activity.IsExportation)
            {
                if (activity.IsAutomatic)
                    return true;
                if (!activity.IsAuthorized)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A batch can be discarded unless it has no current activity, is in capture, or has
        /// already completed its export.
        /// </summary>
        public bool CanDiscard ()
        {
            if (CurrentActivity == null)
                return false;

            if (CurrentActivity.IsCapture)
                return false;

            if (CurrentActivity.IsExportation && CurrentActivityStatus == ActivityStatus.Completed)
                return false;

            return true;
        }

        // XAMLized properties
        static public void SetFilter (bool manualOnly = false, bool authorizedOnly = false, bool checkedInOnly = false)
        {
            filterAuthorizedOnly = authorizedOnly;
            filterManualOnly = manualOnly;
            filterCheckedInOnly = checkedInOnly;
        }

        static bool filterManualOnly = false;
        static bool filterCheckedInOnly = false;
        static bool filterAuthorizedOnly = false;

        /// <summary>
        /// True means the batch is hidden. The filters are combined with OR, and any single active
        /// filter that matches hides the batch.
        /// </summary>
        public bool IsFiltered
        {
            get
            {
                // A batch with no current activity is not filtered by activity.
                if (filterManualOnly && CurrentActivity != null && CurrentActivity.IsAutomatic)
                    return true;

                if (filterAuthorizedOnly && CurrentActivity != null && !CurrentActivity.IsAuthorized)
                    return true;

                if (filterCheckedInOnly && ! CheckedIn)
                    return true;

                return false;
            }
        }

        public Visibility FilterVisibility
        {
            get
            {
                if (!IsFiltered)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public bool IsReady
        {
            get { return CurrentActivityStatus == ActivityStatus.Ready; }
        }

        public bool IsOnError
        {
            get { return CurrentActivityStatus == ActivityStatus.Error; }
        }

        public const string ContentStateFilter = ".cs";                 // .nnn is concatenated at the end
        public const string ActivityFilter = ".ac";                     // .nnn.activity.state.count is concatenated at the end

        public ContentState ReadContentState (ProjectManager config)
        {
            // Looks for files named "<batch id>.cs.*" in the project's batch folder.
            String filter = Id.ToString () + ManagedBatch.ContentStateFilter+".*";
            String directory = Path.Combine (config.RepositoryPath, "Batches", ProjectRef.Id.ToString ());

            if (!Directory.Exists (directory))
                return ContentState;

            String[] files = Directory.GetFiles (directory, filter, System.IO.SearchOption.TopDirectoryOnly);
            // The marker is trusted only when exactly one matches. With no folder, no marker or
            // several markers, the current value is returned unchanged.
            if (files.Length != 1)
                return ContentState;
            ContentState contentState;
            // GetExtension returns the text after the last dot, so "<id>.cs.Failed" yields
            // ".Failed", which is parsed case-insensitively to Failed. An unparsable name keeps
            // the current value.
            if (Enum.TryParse<ContentState> (Path.GetExtension(files[0]).Replace(".",""), true, out contentState))
                ContentState = contentState;
            return ContentState;
        }

        /// <summary>
        /// Keeps exactly one activity marker and one content marker per batch. The first match is
        /// renamed to the new name, any others are deleted, and a marker is created when none
        /// exists. Nothing happens when the project folder does not exist.
        /// </summary>
        public void WriteSignal (ProjectManager config)
        {
            String directory = Path.Combine(config.RepositoryPath, "Batches", ProjectRef.Id.ToString ());
            if (!Directory.Exists (directory))
                return;

            // Determine the batch state indicator
            var name = Id + ManagedBatch.ActivityFilter;
            var files = Directory.GetFiles (directory, name + ".*", System.IO.SearchOption.TopDirectoryOnly);
            // For example, a batch with an empty log and no images gives "<id>.ac..None.0",
            // because the activity name is empty and the status is None.
            var path = Path.Combine (directory, String.Format ("{0}.{1}.{2}.{3}", name, CurrentActivityName, CurrentActivityStatus, ImageCount));

            if (files.Length > 0)
            {
                if (files.Length > 1)
                {
                    for (int i = 1; i < files.Length; ++i)
                        FileIO.Delete (files [i], true);
                }
                FileIO.TryRename (files [0], path);
            }
            else
            {
                FileIO.Touch (path);
            }

            // Determine the content state indicator  COMPLETE, FAILED, EMPTY or REQUESTED
            name = Id + ManagedBatch.ContentStateFilter;
            files = Directory.GetFiles (directory, name + ".*", System.IO.SearchOption.TopDirectoryOnly);

            // The content marker is named after the enum value, for example "<id>.cs.Complete",
            // which is the form ReadContentState parses back.
            path = Path.Combine (directory, String.Format ("{0}.{1}", name, ContentState));

            if (files.Length > 0)
            {
                if (files.Length > 1)
                {
                    for (int i = 1; i < files.Length; ++i)
                        FileIO.Delete (files [i], true);
                }
                FileIO.TryRename (files [0], path);
            }
            else
            {
                FileIO.Touch (path);
            }

            // Updates the .ipmx write time to now. File.SetLastWriteTimeUtc throws
            // FileNotFoundException if that file is absent.
            File.SetLastWriteTimeUtc (Path.Combine (directory, string.Format ("{0}.ipmx", Id)), DateTime.UtcNow);
        }

        /// <summary>
        /// Unlike WriteSignal, this method deletes every existing content marker and then creates a
        /// fresh one, and it leaves the activity marker alone. Nothing happens when the project
        /// folder does not exist.
        /// </summary>
        public void WriteContentState (ProjectManager config)
        {
            // First, we need to remove the old content state file
            String filter = Id.ToString () + ManagedBatch.ContentStateFilter + ".*";
            String directory = Path.Combine (config.RepositoryPath, "Batches", ProjectRef.Id.ToString ());

            if (!Directory.Exists (directory))
                return;

            String[] files = Directory.GetFiles (directory, filter, System.IO.SearchOption.TopDirectoryOnly);
            foreach (String file in files)
                FileIO.Delete (file, true);

            // then write the new one
            String filename = Id.ToString () + ManagedBatch.ContentStateFilter + "." + ContentState;
            FileIO.Touch (Path.Combine (directory, filename));

            //  and modify IPMX date to allow synchronization
            System.IO.File.SetLastWriteTimeUtc (Path.ChangeExtension (Path.Combine (directory, Id.ToString()), ".ipmx"), DateTime.UtcNow);
        }

        /// <summary>
        /// Backing field for IsDeleted. It is not a data member and is never persisted.
        /// </summary>
        private bool isDeleted;
    }
}
