/*
 * Maps IAuthenticationMethodService onto the static API.AuthenticationMethod calls, adding the
 * stored connection as the final argument. The main configuration is loaded and saved as a whole.
 * Individual methods are listed as codes by Search and are read, updated or deleted by code.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static AuthenticationMethod calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class AuthenticationMethodProprietaryService : IAuthenticationMethodService
	{
		/// <summary>
		/// Bound once in the constructor, and all six methods read it.
		/// </summary>
		private Connection dcc;

		public AuthenticationMethodProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public TorroVan.Messages.MAuthenticationMethodConfigurationMain LoadMainConfiguration()
		{
			return API.AuthenticationMethod.LoadMainConfiguration(dcc);
		}

		public void SaveMainConfiguration(TorroVan.Messages.MAuthenticationMethodConfigurationMain configuration)
		{
			API.AuthenticationMethod.SaveMainConfiguration(configuration, dcc);
		}

		public IList<TorroVan.Messages.MCode> Search()
		{
			return API.AuthenticationMethod.Search(dcc);
		}

		/// <summary>
		/// Returns a list of configuration bases for one method code, not a single object.
		/// </summary>
		public IList<TorroVan.Messages.MAuthenticationMethodConfigurationBase> Load(TorroVan.Messages.MCode method)
		{
			return API.AuthenticationMethod.Load(method, dcc);
		}

		public void Update(TorroVan.Messages.MCode method, TorroVan.Messages.MAuthenticationMethodConfigurationBase authenticationMethod)
		{
			API.AuthenticationMethod.Update(method, authenticationMethod, dcc);
		}

		public void Delete(TorroVan.Messages.MCode method)
		{
			API.AuthenticationMethod.Delete(method, dcc);
		}
	}
}
