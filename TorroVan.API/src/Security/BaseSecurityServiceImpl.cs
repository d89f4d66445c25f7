using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Services;

namespace TorroVan.Security
{
    /// <summary>
    /// Security service built on the access control list, user group, user and object type
    /// services of one connection.
    /// </summary>
    public class BaseSecurityServiceImpl : ISecurityService
    {
        protected readonly Connection dcc;
        protected readonly IAccessControlListService accessControlListService;
        protected readonly IUserGroupService userGroupService;
        protected readonly IUserService userService;
        protected readonly IDCObjectTypeService objectTypeService;

        public BaseSecurityServiceImpl(Connection dcc, IAccessControlListService accessControlListService, IUserGroupService userGroupService, IUserService userService, IDCObjectTypeService objectTypeService)
        {
            this.dcc = dcc;
            this.accessControlListService = accessControlListService;
            this.userGroupService = userGroupService;
            this.userService = userService;
            this.objectTypeService = objectTypeService;
        }

        /// <summary>
        /// The connected user has read-only rights when his licence type is the read-only one.
        /// </summary>
        public bool HasReadOnlyRights()
        {
            MUserInfo user = this.userService.LoadCurrentUser();
            return user != null && user.LicenseType == MUserCreateData.LICENSETYPE_READONLY;
        }
    }
}
