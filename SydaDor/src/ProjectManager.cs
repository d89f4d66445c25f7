using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Xml;
using IPSxCore;
using WPFLocalizeExtension.Engine;

namespace SydaDor
{
    /// <summary>
    /// One project repository (a folder, optionally with an ODBC database for batches): the
    /// managed projects ("Projects\&lt;id&gt;.ipmx"), their batches ("Batches\&lt;project id&gt;\&lt;id&gt;.ipmx"),
    /// and the users, groups and permissions (AccessControl, "*.ipmx" at the root).
    /// The static part holds the signed-in user and the local repository's place.
    /// </summary>
    public partial class ProjectManager : HierarchicalData
    {
        #region Static

        private static string _localRepositoryPath;

        /// <summary>The signed-in user of this process.</summary>
        public static User CurrentUser { get; set; }

        /// <summary>The local repository: "LocalProjects" under the default repository folder.</summary>
        public static string LocalRepositoryPath
        {
            get { return _localRepositoryPath ?? Path.Combine(SystemVariables.DefaultRepositoryPath, "LocalProjects"); }
            set { _localRepositoryPath = value; }
        }

        /// <summary>Opens the repository at repositoryPath with its access control.</summary>
        public static ProjectManager Load(string repositoryPath, AccessControl accessControl, bool loadProjects)
        {
            var manager = new ProjectManager(repositoryPath);
            if (accessControl != null)
                accessControl.Attach(manager);
            if (loadProjects)
                manager.LoadManagedProjects(true);
            return manager;
        }

        /// <summary>
        /// The configuration of a remote repository: its managed projects as the server lists them,
        /// cached under the local repository's "Server" folder.
        /// </summary>
        public static ProjectManager Download(IProjectManagerRemoteService service)
        {
            var manager = new ProjectManager(Path.Combine(LocalRepositoryPath, "Server")) { IsRemote = true };
            foreach (var to in service.GetManagedProjectTable())
            {
                var project = service.GetManagedProject(to.Id, false);
                if (project != null)
                    project.Parent = manager.ManagedProjects;
            }
            return manager;
        }

        /// <summary>A stored comment is a resource key where one exists; otherwise it is kept as written.</summary>
        public static string TranslateErrorMessage(string message)
        {
            string text;
            if (!string.IsNullOrEmpty(message) && LocalizeDictionary.TryGetString(message, out text) && !string.IsNullOrEmpty(text))
                return text;
            return message;
        }

        #endregion

        private AccessControl _accessControl;

        internal DateTime lastUsersWriteTime = DateTime.MinValue;
        internal DateTime lastGroupsWriteTime = DateTime.MinValue;
        internal DateTime lastPermissionsWriteTime = DateTime.MinValue;

        public ProjectManager(string repositoryPath)
        {
            RepositoryPath = repositoryPath;
            ManagedProjects = new ManagedProjectCollection(this);
        }

        public string RepositoryPath { get; private set; }

        /// <summary>Downloaded from a server: nothing is written back to files here.</summary>
        public bool IsRemote { get; private set; }

        public bool IsReadOnly { get; private set; }

        /// <summary>ODBC connection of the repository database; batches and locks go there when set.</summary>
        public string ConnectionString { get; set; }

        public bool UseDb => !string.IsNullOrEmpty(ConnectionString);

        /// <summary>The trace level of processes working for this repository (the service settings' level).</summary>
        public LogLevel LogLevel => ManagedProjectServiceSettings.Settings.ServiceLogLevel;

        public ManagedProjectCollection ManagedProjects { get; private set; }

        public AccessControl AccessControl
        {
            get { return _accessControl; }
            set { _accessControl = value; OnPropertyChanged("AccessControl"); }
        }

        public UserCollection Users => AccessControl?.Users;
        public GroupCollection Groups => AccessControl?.Groups;
        public PermissionCollection Permissions => AccessControl?.Permissions;

        public override string DisplayName => RepositoryPath;

        /// <summary>What the project manager's tree shows: dashboard, projects, groups, users, permissions, log.</summary>
        public override IList Children => new object[] { _dashboard, ManagedProjects, Groups, Users, Permissions, Logs }.Where(c => c != null).ToList();

        /// <summary>Access control taken from a server: kept, never saved over.</summary>
        public void SetReadOnly()
        {
            IsReadOnly = true;
        }

        #region Users and permissions

        public User FindUser(Guid id)
        {
            if (id == User.AutomaticUserId) return User.AutomaticUser;
            if (id == User.ServerUserId) return User.ServerUser;
            if (id == User.AutoSyncUserId) return User.AutoSyncUser;
            return Users?.ToArray().FirstOrDefault(u => u.Id == id);
        }

        public User FindUser(string name, string domain)
        {
            return Users?.ToArray().FirstOrDefault(u =>
                string.Equals(u.Name, name, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(u.Domain ?? string.Empty, domain ?? string.Empty, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>The names of the permissions the user has through its groups.</summary>
        public List<string> GetUserPermissions(User user)
        {
            var result = new List<string>();
            if (user == null || Groups == null || Permissions == null || user.Memberships == null)
                return result;
            foreach (var group in Groups.ToArray().Where(g => user.Memberships.Contains(g.Id)))
            {
                if (group.Permissions == null)
                    continue;
                foreach (var permission in Permissions.ToArray().Where(p => group.Permissions.Contains(p.Id)))
                {
                    if (!result.Contains(permission.Name))
                        result.Add(permission.Name);
                }
            }
            return result;
        }

        /// <summary>The ids of the permissions the user has through its groups.</summary>
        public IEnumerable<Guid> FindUserPermissions(Guid userId)
        {
            var user = FindUser(userId);
            if (user == null || user.Memberships == null || Groups == null)
                return new Guid[0];
            return Groups.ToArray().Where(g => user.Memberships.Contains(g.Id) && g.Permissions != null)
                .SelectMany(g => g.Permissions).Distinct().ToArray();
        }

        private List<string> _currentPermissions;
        private User _permissionsUser;

        /// <summary>
        /// The permissions of the signed-in user, kept until the user changes or null is set
        /// (after the access rules changed).
        /// </summary>
        public List<string> CurrentPermissions
        {
            get
            {
                if (_currentPermissions == null || _permissionsUser != CurrentUser)
                {
                    _permissionsUser = CurrentUser;
                    _currentPermissions = GetUserPermissions(CurrentUser);
                }
                return _currentPermissions;
            }
            set { _currentPermissions = value; }
        }

        /// <summary>The activities of the project the signed-in user may do, as roles.</summary>
        public List<Role> GetRoles(Guid projectId)
        {
            var result = new List<Role>();
            var project = FindProject(projectId);
            if (project == null || CurrentUser == null)
                return result;
            foreach (var activity in project.Activities.ToArray())
            {
                Role role;
                if (activity.IsAuthorizedFor(CurrentUser) && Enum.TryParse(activity.Name, out role) && !result.Contains(role))
                    result.Add(role);
            }
            return result;
        }

        public IEnumerable<Guid> FindGroupMembers(Guid groupId)
        {
            if (Users == null)
                return new Guid[0];
            return Users.ToArray().Where(u => u.Memberships != null && u.Memberships.Contains(groupId)).Select(u => u.Id).ToArray();
        }

        public void SetGroupMembers(Guid groupId, IEnumerable<Guid> members)
        {
            if (Users == null)
                return;
            var set = new HashSet<Guid>(members ?? new Guid[0]);
            foreach (var user in Users.ToArray())
            {
                if (user.Memberships == null)
                    continue;
                bool isMember = user.Memberships.Contains(groupId);
                if (set.Contains(user.Id) && !isMember)
                    user.Memberships.Add(groupId);
                else if (!set.Contains(user.Id) && isMember)
                    user.Memberships.Remove(groupId);
            }
        }

        #endregion

        #region Paths

        private string ProjectsDir => Path.Combine(RepositoryPath, "Projects");

        private string GetProjectFile(Guid projectId) => Path.Combine(ProjectsDir, projectId + ".ipmx");

        private string GetBatchesDir(Guid projectId) => Path.Combine(RepositoryPath, "Batches", projectId.ToString());

        #endregion

        #region Managed projects

        public ManagedProject FindProject(Guid projectId)
        {
            return ManagedProjects.Find(projectId);
        }

        /// <summary>Every managed project as the project lists show them.</summary>
        public IEnumerable<ManagedProjectTO> AllProjects => ManagedProjects.ToArray().Select(p => new ManagedProjectTO(p, this)).ToArray();

        public void AddProject(ManagedProject project)
        {
            var existing = FindProject(project.Id);
            if (existing != null && existing != project)
                existing.Parent = null;
            project.Parent = ManagedProjects;
            Directory.CreateDirectory(Path.Combine(ProjectsDir, project.Id.ToString()));
            Directory.CreateDirectory(GetBatchesDir(project.Id));
        }

        /// <summary>Writes the project's ".ipmx" file.</summary>
        public void SaveProject(ManagedProject project)
        {
            if (project == null || IsRemote)
                return;
            var path = GetProjectFile(project.Id);
            MutexHelper.DoAction(@"Global\" + project.Id.ToString().ToLower(), () =>
            {
                FileIO.PrepareWrite(path, CopyFlags.CreatePath | CopyFlags.Overwrite, 0);
                using (var xml = XmlWriter.Create(path, IPSxCore.Extensions.Xml.Settings))
                    project.Write(xml);
            });
        }

        /// <summary>Saves the access control (unless taken from a server) and the project.</summary>
        public void SaveConfiguration(ManagedProject project)
        {
            if (AccessControl != null && !IsReadOnly && !IsRemote)
            {
                AccessControl.SavePermissions(RepositoryPath);
                AccessControl.SaveGroups(RepositoryPath);
                AccessControl.SaveUsers(RepositoryPath);
            }
            SaveProject(project);
        }

        /// <summary>Reads one project's ".ipmx" file; null when it is missing or unreadable.</summary>
        private ManagedProject ReadProject(string path)
        {
            if (!File.Exists(path))
                return null;
            try
            {
                ManagedProject project = null;
                MutexHelper.DoAction(@"Global\" + Path.GetFileNameWithoutExtension(path).ToLower(), () =>
                {
                    using (var xml = XmlReader.Create(path))
                    {
                        xml.MoveToContent();
                        project = new ManagedProject(xml, null);
                    }
                });
                return project;
            }
            catch (Exception ex)
            {
                Log.TraceException(ex, "ReadProject " + path);
                return null;
            }
        }

        /// <summary>
        /// Reads the repository's project list again: new projects join, gone ones leave, known ones
        /// take the stored state. With loadBatches the batches of each project are read too.
        /// </summary>
        public void LoadManagedProjects(bool loadBatches)
        {
            if (IsRemote || !Directory.Exists(ProjectsDir))
                return;
            var loaded = new ManagedProjectCollection();
            foreach (var file in Directory.GetFiles(ProjectsDir, "*.ipmx"))
            {
                if (_isCancelled)
                    return;
                var project = ReadProject(file);
                if (project != null)
                    project.Parent = loaded;
            }
            ManagedProjects.Update(loaded, d => { }, false);
            if (!loadBatches)
                return;
            foreach (var project in ManagedProjects.ToArray())
            {
                if (_isCancelled)
                    return;
                LoadBatches(project);
            }
        }

        private volatile bool _isCancelled;

        /// <summary>Lets the project list be read again after Cancel.</summary>
        public void InitCancel() => _isCancelled = false;

        /// <summary>Stops a reading of the project list in progress (LoadManagedProjects).</summary>
        public void Cancel() => _isCancelled = true;

        /// <summary>Reads one project (and its batches) again into collection.</summary>
        public ManagedProject LoadProject(Guid projectId, ManagedProjectCollection collection)
        {
            var fresh = ReadProject(GetProjectFile(projectId));
            var project = collection.Find(projectId);
            if (fresh == null)
                return project;
            if (project == null)
            {
                fresh.Parent = collection;
                project = fresh;
            }
            else
            {
                project.Name = fresh.Name;
                project.ShareProject = fresh.ShareProject;
                project.Invoice = fresh.Invoice;
                project.ModificationDateTime = fresh.ModificationDateTime;
                fresh.Activities.Clone(project);
                project.Versions = fresh.Versions;
            }
            LoadBatches(project);
            return project;
        }

        public void UnzipManagedProjects(string zipFilePath, string targetPath)
        {
            var target = Path.IsPathRooted(targetPath) ? targetPath : Path.Combine(RepositoryPath, targetPath ?? string.Empty);
            var zip = ZipStorer.Open(zipFilePath, FileAccess.Read);
            try
            {
                foreach (var entry in zip.ReadCentralDir())
                {
                    var path = Path.GetFullPath(Path.Combine(target, entry.FilenameInZip));
                    if (!path.StartsWith(Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
                        continue;
                    zip.ExtractFile(entry, path);
                }
            }
            finally
            {
                zip.Close();
            }
            LoadManagedProjects(true);
        }

        /// <summary>Writes the project's statistics (kept in its ".ipmx").</summary>
        public void CommitProjectStats(Guid projectId)
        {
            SaveProject(FindProject(projectId));
        }

        /// <summary>Counts of every project's batches per status; today's only when today.</summary>
        public BatchCounter GetBatchCounter(bool today)
        {
            var result = new BatchCounter();
            foreach (var project in ManagedProjects.ToArray())
                result.Append(today ? project.TodayCounter : project.Counter);
            return result;
        }

        #endregion

        #region Activities, versions and batches

        public ActivityCollection LoadActivities(Guid projectId)
        {
            return LoadProject(projectId, ManagedProjects)?.Activities;
        }

        public VersionCollection LoadVersions(Guid projectId)
        {
            var project = LoadProject(projectId, ManagedProjects);
            if (project == null)
                return null;
            if (project.Versions == null)
                project.CreateVersions();
            return project.Versions;
        }

        public Guid[] GetBatchIds(Guid projectId)
        {
            var dir = GetBatchesDir(projectId);
            if (!Directory.Exists(dir))
                return new Guid[0];
            var ids = new List<Guid>();
            foreach (var file in Directory.GetFiles(dir, "*.ipmx"))
            {
                Guid id;
                if (Guid.TryParse(Path.GetFileNameWithoutExtension(file), out id))
                    ids.Add(id);
            }
            return ids.ToArray();
        }

        public BatchSnapshot[] GetBatchSnapshots(Guid projectId)
        {
            return BatchSnapshot.Read(GetBatchesDir(projectId), FindProject(projectId));
        }

        public BatchCollection LoadBatches(Guid projectId)
        {
            var project = FindProject(projectId);
            if (project == null)
                return null;
            LoadBatches(project);
            return project.Batches;
        }

        /// <summary>
        /// Brings the project's batches in line with the repository: changed files are read again,
        /// batches whose file is gone leave the collection.
        /// </summary>
        private void LoadBatches(ManagedProject project)
        {
            if (UseDb)
            {
                var read = new BatchCollection();
                using (var connection = new OdbcConnection(ConnectionString))
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = "select guid, name, description, substitute_guid, version_guid, autocheckout from batches where project_guid=?";
                    command.Parameters.Add("@project_guid", OdbcType.Char, 36).Value = project.Id.ToString();
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                            new ManagedBatch(ConnectionString, reader, read, project);
                    }
                }
                foreach (var batch in read.LockedToArray())
                    batch.Owner = ReadOwner(project.Id, batch.Id);
                project.Batches.Update(read, b => { });
                return;
            }
            var ids = GetBatchIds(project.Id);
            foreach (var batch in project.Batches.LockedToArray())
            {
                if (!ids.Contains(batch.Id))
                    batch.Parent = null;
            }
            foreach (var id in ids)
                LoadBatch(project, id);
        }

        public ManagedBatch LoadBatch(Guid projectId, Guid batchId)
        {
            var project = FindProject(projectId);
            return project == null ? null : LoadBatch(project, batchId);
        }

        private ManagedBatch LoadBatch(ManagedProject project, Guid batchId)
        {
            var file = Path.Combine(GetBatchesDir(project.Id), batchId + ".ipmx");
            try
            {
                ManagedBatch batch = null;
                MutexHelper.DoAction(@"Global\" + batchId.ToString().ToLower(), () => { batch = project.Batches.ReadBatch(file, batchId, project); if (batch != null) batch.Owner = ReadOwner(project.Id, batchId); });
                batch?.ReadContentState(this);
                return batch;
            }
            catch (Exception ex)
            {
                Log.TraceException(ex, "LoadBatch " + file);
                return null;
            }
        }

        /// <summary>The user the batch's lock names as its holder (LockDirectory writes the holder's token, its user id); null when none holds it.</summary>
        private User ReadOwner(Guid projectId, Guid batchId)
        {
            var lockData = new LockData();
            lockData.Read(Path.Combine(GetBatchesDir(projectId), batchId + ".lock"), this);
            return lockData.IsOwned ? FindUser(lockData.Owner) : null;
        }

        public void SaveManagedBatchState(ManagedBatch batch)
        {
            batch.WriteContentState(this);
        }

        #endregion
    }
}
