/*
 * Creates a web connection, logs it in when the credentials are complete, and hands out service
 * objects bound to that connection. GetService builds at most one proprietary service per
 * interface, deriving the class name from the interface name. GetCacheService keeps a separate
 * set, in which a Presentation class from the cache namespace wraps a new proprietary instance
 * when such a class exists. Session and Connection are exposed only while IsConnected is true.
 */
using System;
using System.Collections.Generic;
using System.Web;
using log4net;

using TorroVan.LowLevel;
using TorroVan.Services.Cache;
using TorroVan.Services.Proprietary;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Service factory for http (web) connections
	/// </summary>
	internal class HttpServiceFactory : IServiceFactory
	{
		/// <summary>
		/// Services from GetService, keyed by the interface's simple Name; once added, an entry is
		/// returned on every later request.
		/// </summary>
		private IDictionary<string,object> instances;
		/// <summary>
		/// Services from GetCacheService under the same keys but kept apart from instances, so the
		/// two methods yield different objects for one interface; only this dictionary is emptied
		/// by the Clear methods.
		/// </summary>
		private IDictionary<string,object> instancesCache;

		private Connection connection;

		public bool IsConnected {
			get;
			private set;
		}

		public SessionInformation Session {
			get {
				if(!IsConnected)
					return null;

				return connection.GetSessionInformation();
			}
		}

		public Connection Connection {
			get {
				if(!IsConnected)
					return null;

				return connection;
			}
		}




		/// <summary>
		/// Logs in only if Login, Password, DataBase and Language are all non-null; OnBehalfOf is
		/// passed through as is. sso is checked before Trusted, so a request with both uses
		/// LoginFromTicket. With incomplete credentials the connection is still created, but
		/// IsConnected stays false.
		/// </summary>
		public HttpServiceFactory(ConnectionInformations informations, bool sso) {
			this.instances = new Dictionary<string,object>();
			this.instancesCache = new Dictionary<string,object>();

			this.connection = HttpServiceFactory.CreateConnection(informations, sso);

			if(informations.Login != null && informations.Password != null && informations.DataBase != null && informations.Language != null) {
				if(sso)
					this.connection.LoginFromTicket(informations.DataBase, informations.Login, informations.Password, informations.OnBehalfOf, informations.Language);
				else if (informations.Trusted)
					this.connection.LoginFromTrustee(informations.DataBase, informations.Login, informations.Password, informations.OnBehalfOf, informations.Language);
				else
					this.connection.LoginWithFullCredentials(informations.DataBase, informations.Login, informations.Password, informations.OnBehalfOf, informations.Language);

				this.IsConnected = true;
			}
			else
				this.IsConnected = false;
		}

		public HttpServiceFactory(ConnectionInformations informations, int timeout, bool sso) {
			this.instances = new Dictionary<string,object>();
			this.instancesCache = new Dictionary<string,object>();

			this.connection = HttpServiceFactory.CreateConnection(informations, timeout, sso);

			if(informations.Login != null && informations.Password != null && informations.DataBase != null && informations.Language != null) {
				if(sso)
					this.connection.LoginFromTicket(informations.DataBase, informations.Login, informations.Password, informations.OnBehalfOf, informations.Language);
				else if (informations.Trusted)
					this.connection.LoginFromTrustee(informations.DataBase, informations.Login, informations.Password, informations.OnBehalfOf, informations.Language);
				else
					this.connection.LoginWithFullCredentials(informations.DataBase, informations.Login, informations.Password, informations.OnBehalfOf, informations.Language);

				this.IsConnected = true;
			}
			else
				this.IsConnected = false;
		}

		/// <summary>
		/// IsConnected is cleared first, so Session and Connection return null from here on.
		/// GetService reads the field nulled here, so services first created after this receive a
		/// null connection.
		/// </summary>
		public void Disconnect() {
			this.IsConnected = false;
			this.connection.Close();
			this.connection = null;
			ClearAllCacheService();
		}

		public S GetService<S>() where S : IService {
			Type interfaceType = typeof(S);

			if(instances.ContainsKey(interfaceType.Name))
				return (S) instances[interfaceType.Name];

			// ISecurityService is built by hand over four services fetched through GetService,
			// which creates and stores those as well; every other interface goes through
			// reflection with the connection as its single constructor argument.
			object instance;

			// service instantiation
			if(interfaceType.Name == "ISecurityService")
				instance = new PresentationSecurityService(connection,this.GetService<IAccessControlListService>(),this.GetService<IUserGroupService>(),this.GetService<IUserService>(),this.GetService<IDCObjectTypeService>());
			else
				instance = Activator.CreateInstance(HttpServiceFactory.GetImplementationFromInterface(interfaceType), new object[]{connection});


			instances.Add(interfaceType.Name, instance);

			return (S)instance;
		}

		public S GetCacheService<S>() where S : IService {
			Type interfaceType = typeof(S);

			if (instancesCache.ContainsKey(interfaceType.Name))
				return (S)instancesCache[interfaceType.Name];

			object instance;

			// service instantiation
			if (interfaceType.Name == "ISecurityService")
				instance = new PresentationSecurityService(connection, this.GetService<IAccessControlListService>(), this.GetService<IUserGroupService>(), this.GetService<IUserService>(), this.GetService<IDCObjectTypeService>());
			else {
				// service instantiation
				Type classType = HttpServiceFactory.GetPresentationImplementationFromInterface(interfaceType);
				// classType is null when no Presentation class exists; the bare proprietary
				// service is then stored, otherwise the wrapper receives a new proprietary service
				// as its one constructor argument.
				if(classType == null)
					instance = Activator.CreateInstance(HttpServiceFactory.GetImplementationFromInterface(interfaceType), new object[] { connection });
				else
					instance = Activator.CreateInstance(classType, new object[] { Activator.CreateInstance(HttpServiceFactory.GetImplementationFromInterface(interfaceType), new object[] { connection }) });
			}


			instancesCache.Add(interfaceType.Name, instance);

			return (S)instance;
		}




		private static Connection CreateConnection(ConnectionInformations informations, int timeout, bool sso) {
			return new ConnectionWeb(informations, timeout, sso);
		}

		private static Connection CreateConnection(ConnectionInformations informations, int timeout) {
			return new ConnectionWeb(informations, timeout);
		}

		private static Connection CreateConnection(ConnectionInformations informations, bool sso) {
			return new ConnectionWeb(informations, sso);
		}

		private static Connection CreateConnection(ConnectionInformations informations) {
			return new ConnectionWeb(informations);
		}

		/// <summary>
		/// For IFullTextService (16 characters), Substring(1) gives FullTextService and Remove(16 -
		/// 8 = 8) keeps FullText, giving TorroVan.Services.Proprietary.FullTextProprietaryService.
		/// Type.GetType returns null when no such type exists.
		/// </summary>
		private static Type GetImplementationFromInterface(Type iface) {
			// extract interface name from interface full name
			string name = iface.Name.Substring(1).Remove(iface.Name.Length - 8);

			// construct the implementation type name and retrieve the type.
			return Type.GetType("TorroVan.Services.Proprietary."+ name +"ProprietaryService");
		}

		private static Type GetPresentationImplementationFromInterface(Type iface) {
			// extract interface name from interface full name
			string name = iface.Name.Substring(1).Remove(iface.Name.Length - 8);

			// construct the implementation type name and retrieve the type.
			return Type.GetType("TorroVan.Services.Cache.Presentation" + name + "Service");
		}

		/// <summary>
		/// Removing an absent key does nothing; the service is then rebuilt, so the caller gets a
		/// fresh instance.
		/// </summary>
		public S ClearCacheService<S>() where S : IService {
			Type interfaceType = typeof(S);
			instancesCache.Remove(interfaceType.Name);
			return GetCacheService<S>();
		}

		public void ClearAllCacheService() {
			instancesCache.Clear();
		}
	}
}
