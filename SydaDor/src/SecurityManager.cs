/*
 * Static authorization helpers that check Windows administrator membership for the current
 * process, wrap login and logout on a supplied login service, and test permissions and roles
 * against the project manager service's current configuration. The permission and role checks both
 * require a logged-in current user and return false without one.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;

// ReSharper disable once CheckNamespace
namespace SydaDor
{
    public class SecurityManager
    {
        public static bool AdministratorOnly = false;

        public static bool IsUserAdministrator()
        {
            // Any failure while reading the Windows identity is treated as "not an administrator".
            try
            {
                var identity = WindowsIdentity.GetCurrent();
                var principal = new WindowsPrincipal(identity);
                // The SYSTEM account is rejected even when it belongs to the Administrators role.
                return !identity.IsSystem && principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        public static bool Login(ILoginService loginService, string username, string password)
        {
            // A null service makes the login fail; the true flag is passed through unchanged.
            return loginService != null && loginService.Login(username, password, true);
        }

        public static void Logout(ILoginService loginService)
        {
            loginService?.Logout();
        }

        public static bool HasPermissions(params string[] permissions)
        {
            var currentUser = ProjectManager.CurrentUser;
            if (currentUser == null)
                return false;
#pragma warning disable 618
            // All over an empty array is true, so HasPermissions() with no arguments passes for
            // any logged-in user.
            return permissions.All(permission => ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.CurrentPermissions.Contains(permission));
#pragma warning restore 618
        }

        public static bool HasRoles(params Role[] roles)
        {
            var currentUser = ProjectManager.CurrentUser;
            if (currentUser == null)
                return false;

            var currentProject = ManagedProjectServiceFacade.ManagedProject;
            if (currentProject != null)
            {
#pragma warning disable 618
                // The role list for the project is fetched again for each requested role, and an
                // empty role array passes.
                return roles.All(role => ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.GetRoles(currentProject.Id).Contains(role));
#pragma warning restore 618
            }

            // With no managed project open, every logged-in user passes the role check.
            return true;
        }

        public static bool SecurityEnabled => true;
    }
}
