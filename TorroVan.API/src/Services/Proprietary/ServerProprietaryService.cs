/*
 * Exposes server-level operations (several kinds of login, logout, password reset, sessions,
 * tickets, server information and time, account-lock checks) by forwarding each call to the
 * same-named static method on API.Server. The Connection captured at construction is passed as the
 * last argument. Arguments and results pass through unchanged, and the class keeps no other state.
 */
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.LowLevel;

namespace TorroVan.Services.Proprietary
{
	internal class ServerProprietaryService : IServerService, IService
	{
		/// <summary>
		/// Connection handed to every API.Server call. It is set once in the constructor and never
		/// replaced, so all calls from one instance share it; a null passed in is stored and
		/// forwarded as is.
		/// </summary>
		private Connection dcc;

		public ServerProprietaryService(Connection dcc) 
		{
			this.dcc = dcc;
		}
		
		
		public void LoginWithFullCredentials(MLogin login_)
		{
			API.Server.LoginWithFullCredentials(login_, dcc);
		}
		
		public void LoginFromTrustee(MLogin login_)
		{
			API.Server.LoginFromTrustee(login_, dcc);
		}
		
		public void LoginWithTicket(MLogin ticket_)
		{
			API.Server.LoginWithTicket(ticket_, dcc);
		}
		
		/// <summary>
		/// Of the login variants, only this one returns a value: the MLogin produced by API.Server.
		/// </summary>
		public MLogin LoginWithToken(MLogin token_)
		{
			return API.Server.LoginWithToken(token_, dcc);
		}
		
		public void LoginAsDatabasesAdministrator(MLogin login_)
		{
			API.Server.LoginAsDatabasesAdministrator(login_, dcc);
		}
		
		public void Logout()
		{
			API.Server.Logout(dcc);
		}
		
		public void ResetAndSendPassword(MPasswordReset reset_)
		{
			API.Server.ResetAndSendPassword(reset_, dcc);
		}
		
		public IList<MSessionInfo> GetSessions()
		{
			return API.Server.GetSessions(dcc);
		}
		
		public MString CreateTicket(MTicketCreateData createDate_)
		{
			return API.Server.CreateTicket(createDate_, dcc);
		}
		
		public void TestLoginWithFullCredentials(MServerLoginData data_)
		{
			API.Server.TestLoginWithFullCredentials(data_, dcc);
		}
		
		public MServerInformation GetServerInformation()
		{
			return API.Server.GetServerInformation(dcc);
		}
		
		public MDate GetServerTime()
		{
			return API.Server.GetServerTime(dcc);
		}
		
		public MBool IsUserAccountLocked(MCode user_)
		{
			return API.Server.IsUserAccountLocked(user_, dcc);
		}
	}
}
