using TorroVan.LowLevel;
using TorroVan.Services.Proprietary;

namespace TorroVan.Services
{
    /// <summary>
    /// Creates the service factory of a connection: it connects, and logs in when the
    /// informations hold a login, password, database and language.
    /// </summary>
    public static class APIFactory
    {
        public static IServiceFactory CreateFactoryFactory(ConnectionInformations informations, bool sso)
        {
            return new HttpServiceFactory(informations, sso);
        }

        public static IServiceFactory CreateFactoryFactory(ConnectionInformations informations, int timeout, bool sso)
        {
            return new HttpServiceFactory(informations, timeout, sso);
        }
    }
}
