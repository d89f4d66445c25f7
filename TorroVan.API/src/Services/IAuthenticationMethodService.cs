/*
 * Contract for authentication methods: one main configuration, loaded and saved as a whole, and
 * methods listed by code. Each method loads as a list of configurations and is updated or deleted
 * by that code.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services
{
	/// <summary>
	/// Authentication methods and their configuration.
	/// </summary>
	public interface IAuthenticationMethodService : IService
	{
		TorroVan.Messages.MAuthenticationMethodConfigurationMain LoadMainConfiguration();
		void SaveMainConfiguration(TorroVan.Messages.MAuthenticationMethodConfigurationMain configuration);
		IList<TorroVan.Messages.MCode> Search();
		/// <summary>
		/// Load returns a list, while Update takes a single configuration for the method.
		/// </summary>
		IList<TorroVan.Messages.MAuthenticationMethodConfigurationBase> Load(TorroVan.Messages.MCode method);
		void Update(TorroVan.Messages.MCode method, TorroVan.Messages.MAuthenticationMethodConfigurationBase authenticationMethod);
		void Delete(TorroVan.Messages.MCode method);
	}
}
