// ReSharper disable once CheckNamespace
namespace SydaDor
{
    /// <summary>
    /// Serves the user, group and permission collections by passing each call straight to the
    /// inherited client and returning its result without caching or checking it.
    /// </summary>
    public class ProjectManagerRemoteService : ManagedProjectRemoteService, IProjectManagerRemoteService
    {
        public ProjectManagerRemoteService(ManagedProjectServer server) : base(server)
        {
        }

        public UserCollection GetUserCollection()
        {
            return client.GetUserCollection();
        }

        public GroupCollection GetGroupCollection()
        {
            return client.GetGroupCollection();
        }

        public PermissionCollection GetPermissionCollection()
        {
            return client.GetPermissionCollection();
        }
    }
}
