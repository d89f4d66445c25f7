using System.Collections.Generic;

using TorroVan.Messages;

using log4net;


namespace TorroVan.Services.Cache
{
    /// <summary>
    /// Server proxy implementation with cache service.
    /// </summary>
    public class PresentationServerService : IServerService
    {
        /// <summary>
        /// The server service.
        /// </summary>
        private IServerService serverService;
        
        
        /// <summary>
        /// Constructs a new <see cref="PresentationServerService"/> being the actual proxy implementation with the cache service.
        /// </summary>
        public PresentationServerService(IServerService serverService)
        {
            // There is no cache here. Every method passes straight through to the back-end server
            // service.
            this.serverService = serverService;
        }
        
        /// <remarks>
        /// This method is deprecated. Use <code>loginAsDatabasesAdministrator</code> instead.
        /// </remarks>
        public void LoginWithFullCredentials(MLogin tmpparamlogin)
        {
            // This forwards to the back end's LoginAsDatabasesAdministrator, not to a back-end
            // method of the same name.
            this.serverService.LoginAsDatabasesAdministrator(tmpparamlogin);
        }
        
        /// <remarks>
        /// This method is deprecated. Use <code>loginWithTicket</code> and pass it a ticket.
        /// </remarks>
        public void LoginFromTrustee(MLogin tmpparamlogin)
        {
            // LoginFromTrustee is forwarded unchanged to the back end.
            this.serverService.LoginFromTrustee(tmpparamlogin);
        }
        
        /// <remarks>
        /// Authentifies the current user via the provided ticket. Note that a ticket can be used only once.
        /// </remarks>
        public void LoginWithTicket(MLogin tmpparamticket)
        {
            // A ticket can be used only once, so a second login with the same ticket is expected
            // to fail.
            this.serverService.LoginWithTicket(tmpparamticket);
        }
        
        /// <remarks>
        /// Authenticates the current user by using and database credentials.
        /// </remarks>
        public void LoginAsDatabasesAdministrator(MLogin tmpparamlogin)
        {
            this.serverService.LoginAsDatabasesAdministrator(tmpparamlogin);
        }
        /// <remarks>
        /// Closes the current user session.
        /// </remarks>
        public void Logout()
        {
            // Logout ends the current session on the back end.
            this.serverService.Logout();
        }
        
        /// <remarks>
        /// Resets the password and sends an email with a temporary password to the user.
        /// </remarks>
        public void ResetAndSendPassword(MPasswordReset tmpparamreset)
        {
            // The reset and the email both happen on the back end. Nothing is kept here.
            this.serverService.ResetAndSendPassword(tmpparamreset);
        }
        
        /// <remarks>
        /// Gets list of user in session for IRIS Next
        /// </remarks>
        public IList<MSessionInfo> GetSessions()
        {
            return this.serverService.GetSessions();
        }
        
        /// <remarks>
        /// Create a ticket
        /// </remarks>
        public MString CreateTicket(MTicketCreateData tmpparamcreateDate)
        {
            // The returned string is the ticket to pass to LoginWithTicket.
            return this.serverService.CreateTicket(tmpparamcreateDate);
        }
        
        /// <remarks>
        /// Test access to database with database credentials.
        /// </remarks>
        public void TestLoginWithFullCredentials(MServerLoginData data)
        {
            // TestLoginWithFullCredentials only checks database access with the given data. It
            // takes a different data type from the login methods.
            this.serverService.TestLoginWithFullCredentials(data);
        }
        
        /// <remarks>
        /// Returns the server information such as version, build number or build date.
        /// </remarks>
        public MServerInformation GetServerInformation()
        {
            return this.serverService.GetServerInformation();
        }
        
        /// <remarks>
        /// Is user account locked
        /// </remarks>
        public MBool IsUserAccountLocked(MCode tmpparamuser)
        {
            return this.serverService.IsUserAccountLocked(tmpparamuser);
        }
        
        /// <remarks>
        /// Returns the server timestamp
        /// </remarks>
        public MDate GetServerTime()
        {
            // The time comes from the server, not from the local clock.
            return this.serverService.GetServerTime();
        }
        
        /// <remarks>
        /// Login with token.
        /// </remarks>
        public MLogin LoginWithToken(MLogin token_)
        {
            // LoginWithToken returns the back end's login result to the caller.
            return this.serverService.LoginWithToken(token_);
        }
    }
}
