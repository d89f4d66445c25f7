using TorroVan.LowLevel;
using TorroVan.Security;

namespace TorroVan.Services.Cache
{
    /// <summary>
    /// Security proxy implementation with cache service.
    /// </summary>
    public class PresentationSecurityService : BaseSecurityServiceImpl
    {
        /// <summary>
        /// Constructs a new <see cref="PresentationSecurityService"/> being the actual proxy implementation with the cache service.
        /// </summary>
        /// <param name="dcc">The database connection context</param>
        /// <param name="accessControlListService">The access control list service implementation to delegate to</param>
        /// <param name="userGroupService">The user group service implementation to delegate to</param>
        /// <param name="userService">The back-office user service implementation to delegate to</param>
        /// <param name="objectTypeService">The dc object type service implementation to delegate to</param>
        public PresentationSecurityService(Connection dcc, IAccessControlListService accessControlListService, IUserGroupService userGroupService, IUserService userService, IDCObjectTypeService objectTypeService)
            : base(dcc, new PresentationAccessControlListService(accessControlListService), new PresentationUserGroupService(userGroupService), new PresentationUserService(userService), new PresentationDCObjectTypeService(objectTypeService)){}
        }
}
