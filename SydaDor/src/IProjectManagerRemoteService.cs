/*
 * Adds user, group and permission collection reads, none taking a token argument, to the login,
 * token-source and managed-project interfaces.
 */
using System.ServiceModel;
using IPSxCore;

namespace SydaDor {
	public interface IProjectManagerRemoteService: IManagedProjectService, ILoginService, IIdentificationTokenSource {
		UserCollection GetUserCollection();

		GroupCollection GetGroupCollection();

		PermissionCollection GetPermissionCollection();
	}
}
