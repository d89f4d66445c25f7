/*
 * Exposes a context's ID, service factory and session to SDK code.
 */
using TorroVan.API;
using TorroVan.Services; 

namespace TorroVan.SDK
{
    public interface IContext
    { 
        string ID { get; }
        IServiceFactory ServiceFactory { get; }
        Session Session { get; } 
    }
}
