using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Odbc;
using System.Linq;
using IPSxCore;
using RenvaVel;
using WPFLocalizeExtension.Engine;

namespace SydaDor
{
    /// <summary>
    /// User, group and permission management of the repository, and the batch lists the project
    /// manager views show (used by the project manager, the desktop program and the service).
    /// </summary>
    public partial class ProjectManager
    {
        private IEnumerable<Group> _groupsAll;
        private Dashboard _dashboard;

        #region Users and groups

        public User AddUser(string name, string password, UserStatus status, ObservableCollection<Guid> memberships)
        {
            return new User(name, password, status, memberships, Users);
        }

        public Group AddGroup(string name, string description, ObservableCollection<Guid> permissions)
        {
            var group = new Group(name, description, permissions, Groups);
            GroupsAll = null;
            return group;
        }

        public void AddGroupMembershipToUser(User user, Group group)
        {
            if (!user.Memberships.Contains(group.Id))
                user.Memberships.Add(group.Id);
            group.RefreshMembers();
        }

        public void AddGroupMembershipsToUser(Guid userId, IEnumerable<Guid> groupIds)
        {
            var user = FindUser(userId);
            if (user == null)
                return;
            foreach (var group in FindGroups(groupIds))
                AddGroupMembershipToUser(user, group);
        }

        public void AddUserToGroup(Group group, User user)
        {
            AddGroupMembershipToUser(user, group);
        }

        public void AddUsersToGroup(Guid groupId, IEnumerable<Guid> userIds)
        {
            var group = FindGroup(groupId);
            if (group == null)
                return;
            foreach (var user in FindUsers(userIds))
                AddGroupMembershipToUser(user, group);
        }

        /// <summary>The groups of the repository with the built-in ones (all users, server, service); set null to rebuild.</summary>
        public IEnumerable<Group> GroupsAll
        {
            get
            {
                if (_groupsAll == null)
                {
                    var all = new List<Group> { Group.AllUserGroup, Group.ServerGroup, Group.ServiceGroup };
                    if (Groups != null)
                        all.AddRange(Groups.ToArray().Where(g => all.All(a => a.Id != g.Id)));
                    _groupsAll = all;
                }
                return _groupsAll;
            }
            set { _groupsAll = value; }
        }

        public Group FindGroup(Guid groupId) => GroupsAll.FirstOrDefault(g => g.Id == groupId);

        public IEnumerable<Group> FindGroups(IEnumerable<Guid> groupIds) => GroupsAll.Where(g => groupIds.Contains(g.Id)).ToArray();

        public IEnumerable<User> FindUsers(IEnumerable<Guid> userIds) => userIds.Select(FindUser).Where(u => u != null).ToArray();

        public Permission FindPermission(Guid permissionId) => Permissions?.ToArray().FirstOrDefault(p => p.Id == permissionId);

        public IEnumerable<Permission> FindPermissions(IEnumerable<Guid> permissionIds) =>
            Permissions == null ? new Permission[0] : Permissions.ToArray().Where(p => permissionIds.Contains(p.Id)).ToArray();

        /// <summary>The ids of the repository's groups the user is not a member of.</summary>
        public IEnumerable<Guid> FindGroupsThatUserIsNotMember(User user)
        {
            return Groups == null ? new Guid[0] : Groups.ToArray().Select(g => g.Id).Where(id => !user.Memberships.Contains(id)).ToArray();
        }

        /// <summary>The ids of the users not in the group.</summary>
        public IEnumerable<Guid> FindNonMembersOfGroup(Guid groupId)
        {
            return Users == null ? new Guid[0] : Users.ToArray().Where(u => u.Memberships == null || !u.Memberships.Contains(groupId)).Select(u => u.Id).ToArray();
        }

        /// <summary>The ids of the groups the activity of the project does not authorize.</summary>
        public IEnumerable<Guid> FindUnauthorizedGroups(Guid activityId, Guid projectId)
        {
            var activity = FindActivity(activityId, projectId);
            if (activity == null)
                return new Guid[0];
            return GroupsAll.Select(g => g.Id).Where(id => activity.AuthorizedGroupRefs == null || !activity.AuthorizedGroupRefs.Contains(id)).ToArray();
        }

        /// <summary>Drops from every activity the groups that no longer exist.</summary>
        public void ResetAuthorizeGroups()
        {
            GroupsAll = null;
            var ids = GroupsAll.Select(g => g.Id).ToList();
            foreach (var project in ManagedProjects.ToArray())
            {
                foreach (var activity in project.Activities.ToArray())
                {
                    if (activity.AuthorizedGroupRefs == null)
                        continue;
                    foreach (var id in activity.AuthorizedGroupRefs.Where(g => !ids.Contains(g)).ToArray())
                        activity.AuthorizedGroupRefs.Remove(id);
                }
            }
        }

        /// <summary>Passwords stored in an old form are waiting to be rehashed.</summary>
        public bool CanDoMigration() => Users != null && Users.NeedMigration;

        /// <summary>Rehashes the passwords stored in an old form and saves the users.</summary>
        public void DoMigration()
        {
            if (Users == null)
                return;
            foreach (var user in Users.ToArray())
                user.MigrateUser();
            AccessControl.SaveUsers(RepositoryPath);
            Users.NeedMigration = false;
        }

        #endregion

        #region Projects, activities, versions

        public Activity FindActivity(Guid activityId, Guid projectId) =>
            FindProject(projectId)?.Activities.ToArray().FirstOrDefault(a => a.Id == activityId);

        public Version FindVersion(Guid versionId, Guid projectId) =>
            FindProject(projectId)?.Versions?.ToArray().FirstOrDefault(v => v.Id == versionId);

        /// <summary>The batch counters shown for the repository.</summary>
        public Dashboard Dashboard => _dashboard ?? (_dashboard = new Dashboard(this));

        /// <summary>The batches of the open managed project as the batch list shows them.</summary>
        public ObservableCollectionEx<ManagedBatch> ProjectBatches { get; } = new ObservableCollectionEx<ManagedBatch>();

        /// <summary>
        /// Brings target in line with source by id: gone batches leave, known ones take the new
        /// state, new ones join (sorted by name when sort).
        /// </summary>
        public void SyncManagedBatches(IEnumerable<ManagedBatch> source, ObservableCollectionEx<ManagedBatch> target, bool sort = true)
        {
            if (source == null || target == null)
                return;
            var incoming = source.ToArray();
            foreach (var batch in target.ToArray().Where(t => incoming.All(i => i.Id != t.Id)))
                target.Remove(batch);
            foreach (var batch in incoming)
            {
                var existing = target.ToArray().FirstOrDefault(t => t.Id == batch.Id);
                if (existing == null)
                    target.Add(batch);
                else if (existing != batch)
                    existing.Update(batch);
            }
            if (!sort)
                return;
            var sorted = target.ToArray().OrderBy(b => b).ToArray();
            for (int i = 0; i < sorted.Length; i++)
            {
                int index = target.IndexOf(sorted[i]);
                if (index != i)
                    target.Move(index, i);
            }
        }

        /// <summary>Takes the state of the projects of source (read again from the repository) and refreshes the dashboard.</summary>
        public void SyncAll(ManagedProjectCollection source)
        {
            if (source != null && source != ManagedProjects)
                ManagedProjects.Update(source, null);
            Dashboard.UpdateAllBatches(ManagedProjects);
            Dashboard.UpdateCounters();
        }

        #endregion

        /// <summary>Tries the repository database's connection and tells the user the outcome.</summary>
        public void UiTestOdbc()
        {
            try
            {
                using (var connection = new OdbcConnection(ConnectionString))
                    connection.Open();
                CMessageBox.Show(LocalizeDictionary.GetString("OdbcConnectionSuccess"), LocalizeDictionary.GetString("Information"), eMessageBoxButton.OK, eMessageBoxImage.Information, eMessageBoxResult.None);
            }
            catch (Exception ex)
            {
                CMessageBox.Show(ex.Message, LocalizeDictionary.GetString("Error"), eMessageBoxButton.OK, eMessageBoxImage.Error, eMessageBoxResult.None);
            }
        }
    }
}
