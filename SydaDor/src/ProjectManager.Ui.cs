using System.Linq;

namespace SydaDor
{
    /// <summary>Members the project-manager UI (NorbeTo) calls on the repository model.</summary>
    public partial class ProjectManager
    {
        public void SaveGroups(string folder) => AccessControl.SaveGroups(folder);

        public void SavePermissions(string folder) => AccessControl.SavePermissions(folder);

        public void SaveUsers(string folder) => AccessControl.SaveUsers(folder);

        /// <summary>The dashboard's batch list in line with the batches of managedProjects.</summary>
        public void UpdateAllBatches(ManagedProjectCollection managedProjects) => Dashboard.UpdateAllBatches(managedProjects);

        /// <summary>Reads the dashboard counters again; true when one of them changed.</summary>
        public bool UpdateCounters(ManagedProjectCollection managedProjects) => Dashboard.UpdateCounters();
    }

    public static class ProjectManagerUiExtensions
    {
        /// <summary>A managed project has changes when one of its activities (authorised groups) has.</summary>
        public static bool HasChanges(this ManagedProject project) =>
            project.Activities != null && project.Activities.ToArray().Any(a => a.HasChanges());

        /// <summary>Whether a project of that name is listed.</summary>
        public static bool Contains(this ProjectCollection projects, string name) => projects.Find(name) != null;

        /// <summary>
        /// Names the group after name, with an increasing number added until no other group of
        /// its collection has that name ("Group", "Group1", "Group2").
        /// </summary>
        public static void GenerateName(this Group group, string name)
        {
            var groups = group.Parent as GroupCollection;
            var result = name;
            var count = 0;
            while (groups != null && groups.ToArray().Any(g => g != group && g.Name == result))
                result = name + (++count);
            group.Name = result;
        }
    }
}
